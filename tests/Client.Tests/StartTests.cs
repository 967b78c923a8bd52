/*
 * Tests the start of the client: whether the server reports a newer version, whether the site
 * answers, that the main form opens on the sign-in panel alone, and that after sign-in each tab
 * page holds its controls inside its area.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using elritor;
using ServerStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Client.Tests
{
	/// <summary>
	/// The start: the version question, the alive check and the sign-in panel
	/// </summary>
	public class StartTests
	{
		[Fact]
		public void NewerVersionOnlyWhenTheServerHasOne()
		{
			// A server reporting a higher version makes NewerVersionExists true, and the server
			// answering marks the connection alive.
			using (StandInServer server = Serve.Start("--version", "99.0.0"))
			{
				Assert.True(SymphonyConnection.NewerVersionExists());
				Assert.True(SymphonyConnection.ConnectionAlive);
			}
			using (StandInServer server = Serve.Start("--version", SymphonyConnection.myVersion))
			{
				Assert.False(SymphonyConnection.NewerVersionExists());
				Assert.True(SymphonyConnection.ConnectionAlive);
			}
		}

		[Fact]
		public void NotAliveWithNoServer()
		{
			// Port 0 picks a free port, which is closed again so nothing listens on it.
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			SymphonyConnection.Website = "http://127.0.0.1:" + port + "/";
			Assert.False(SymphonyConnection.NewerVersionExists());
			Assert.False(SymphonyConnection.ConnectionAlive);
		}

		[Fact]
		public void MainFormOpensOnTheSignInPanelOnly()
		{
			MainForm form = SymphonyMain.MainForm;
			form.Show();
			Application.DoEvents();
			Assert.True(form.Controls.OfType<SignInPanel>().Single().Visible);
			Assert.False(form.mainTabControl.Visible);
			Assert.Null(form.Menu);
		}

		[Fact]
		public void EveryTabPageHoldsItsChildrenAfterSignIn()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				MainForm form = Ui.SignIn();
				// The message names the page, the child and its bounds when a child spills outside
				// the page.
				foreach (TabPage page in form.mainTabControl.TabPages)
					foreach (Control child in page.Controls)
						Assert.True(page.ClientRectangle.Contains(child.Bounds), page.Text + ": " + child.Name + " " + child.Bounds);
				Ui.SignOut();
			}
		}
	}
}
