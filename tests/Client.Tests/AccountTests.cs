using System.Linq;
using System.Windows.Forms;
using elritor;
using ServerStandIn;
using Xunit;

namespace Client.Tests
{
	/// <summary>
	/// Sign-in and account jobs against the server stand-in
	/// </summary>
	public class AccountTests
	{
		static MenuItem FindMenu(Menu menu, string text)
		{
			foreach (MenuItem item in menu.MenuItems)
			{
				if (item.Text == text)
					return item;
				MenuItem found = FindMenu(item, text);
				if (found != null)
					return found;
			}
			return null;
		}

		[Fact]
		public void SignInOpensTheMainWindowAndSignOutEndsTheSession()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				MainForm form = SymphonyMain.MainForm;
				form.Show();
				SymphonyMain.SignIn("ann", "secret");
				Assert.True(form.mainTabControl.Visible);
				Assert.Equal(new System.Drawing.Size(750, 500), form.Size);
				Assert.Contains(SymphonyMain.Connection.fullUsername, form.Text);
				SymphonyConnection old = new SymphonyConnection();
				old.sid = SymphonyMain.Connection.sid;

				FindMenu(form.Menu, "Sign out").PerformClick();
				Assert.Equal(ConnectionStatusTypes.StatusLoggedOut, old.GetPref(new Pref()).Status);
				Assert.True(form.Controls.OfType<SignInPanel>().Single().Visible);
				Assert.Null(SymphonyMain.Connection.sid);
			}
		}

		[Fact]
		public void WrongPasswordIsRefused()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				ConnectionStatus stat = new SymphonyConnection().SignIn("ann", "wrong", null, null);
				Assert.Equal(ConnectionStatusTypes.StatusBadUserPassword, stat.Status);
				Assert.Equal("Bad username or password", stat.Message);
			}
		}

		[Fact]
		public void HumanCheckAfterThreeFailures()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				SymphonyConnection con = new SymphonyConnection();
				for (int i = 0; i < 3; i++)
					con.SignIn("ann", "wrong", null, null);
				ConnectionStatus stat = con.SignIn("ann", "secret", null, null);
				Assert.Equal(ConnectionStatusTypes.StatusHumanOTAMissing, stat.Status);
				string[] ota = (string[])stat.Tag;

				stat = con.SignIn("ann", "secret", ota[0], "not-it");
				Assert.Equal(ConnectionStatusTypes.StatusHumanOTAError, stat.Status);
				ota = (string[])stat.Tag;
				Assert.NotNull(SymphonyConnection.HttpGETRequest(ota[1]));

				stat = con.SignIn("ann", "wrong", ota[0], server.HumanCheckText(ota[0]));
				Assert.Equal(ConnectionStatusTypes.StatusHumanOTAMissing, stat.Status);
				ota = (string[])stat.Tag;

				stat = con.SignIn("ann", "secret", ota[0], server.HumanCheckText(ota[0]));
				Assert.Equal(ConnectionStatusTypes.StatusOK, stat.Status);
				Assert.NotNull(con.sid);
			}
		}

		[Fact]
		public void SessionLimitThenSignOutAll()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret", "--max-sessions", "1"))
			{
				SymphonyConnection first = new SymphonyConnection();
				Assert.Equal(ConnectionStatusTypes.StatusOK, first.SignIn("ann", "secret", null, null).Status);
				SymphonyConnection con = new SymphonyConnection();
				ConnectionStatus stat = con.SignIn("ann", "secret", null, null);
				Assert.Equal(ConnectionStatusTypes.StatusMaxLogins, stat.Status);
				Assert.Equal(ConnectionStatusTypes.StatusOK, con.SignOutAll(stat).Status);
				Assert.Equal(ConnectionStatusTypes.StatusLoggedOut, first.GetPref(new Pref()).Status);
				Assert.Equal(ConnectionStatusTypes.StatusOK, con.SignIn("ann", "secret", null, null).Status);
			}
		}

		[Fact]
		public void RegisterThenSignIn()
		{
			using (StandInServer server = Serve.Start("--accounts-per-address", "1"))
			{
				SymphonyConnection con = new SymphonyConnection();
				Assert.Equal(ConnectionStatusTypes.StatusOK, con.Register("bob", "pw", "pw", "Bob", "Brown").Status);
				Assert.Equal(ConnectionStatusTypes.StatusOK, con.SignIn("bob", "pw", null, null).Status);
				Assert.Equal("Bob Brown", con.fullUsername);

				ConnectionStatus taken = con.Register("bob", "pw", "pw", "B", "B");
				Assert.Equal(ConnectionStatusTypes.StatusFailure, taken.Status);
				Assert.NotEqual("TooManyAccounts", taken.Message);
				Assert.Equal("TooManyAccounts", con.Register("carl", "pw", "pw", "C", "C").Message);
			}
		}

		[Fact]
		public void PreferencesComeBackAtTheNextSignIn()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				SymphonyConnection con = new SymphonyConnection();
				con.SignIn("ann", "secret", null, null);
				Pref pref = new Pref();
				pref.SetString(PrefStrings.DefaultTab, "Album");
				pref.SetInt(PrefStrings.XSize, 900);
				Assert.Equal(ConnectionStatusTypes.StatusOK, con.SetPref(pref).Status);
				con.SignOut();

				con.SignIn("ann", "secret", null, null);
				Pref read = new Pref();
				read.Clear();
				read.SetInt(PrefStrings.YSize, 321);
				con.GetPref(read);
				Assert.Equal("Album", read.GetString(PrefStrings.DefaultTab));
				Assert.Equal(900, read.GetInt(PrefStrings.XSize));
				Assert.Equal(500, read.GetInt(PrefStrings.YSize));
			}
		}

		[Fact]
		public void AddressChangeNeedsThePasswordAgain()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				SymphonyConnection con = new SymphonyConnection();
				con.SignIn("ann", "secret", null, null);
				server.RebindSession(con.sid, "192.0.2.7");
				Assert.Equal(ConnectionStatusTypes.StatusIPChanged, con.GetPref(new Pref()).Status);
				Assert.Equal(ConnectionStatusTypes.StatusBadUserPassword, con.ReSendPassword("wrong").Status);
				Assert.Equal(ConnectionStatusTypes.StatusOK, con.ReSendPassword("secret").Status);
				Assert.Equal(ConnectionStatusTypes.StatusOK, con.GetPref(new Pref()).Status);
			}
		}

		[Fact]
		public void ExitAfterAnAddressChangeEndsTheSession()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				MainForm form = SymphonyMain.MainForm;
				form.Show();
				SymphonyMain.SignIn("ann", "secret");
				SymphonyConnection old = new SymphonyConnection();
				old.sid = SymphonyMain.Connection.sid;
				server.RebindSession(old.sid, "192.0.2.7");
				// the window is kept for the other tests: its closing is refused after the sign-out
				System.ComponentModel.CancelEventHandler keep = (s, e) => e.Cancel = true;
				form.Closing += keep;
				try
				{
					// the Exit answer of the address-change dialog
					typeof(MainForm).GetMethod("ExitSignedOut", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(form, null);
					Assert.Null(SymphonyMain.Connection.sid);
					Assert.Equal(ConnectionStatusTypes.StatusLoggedOut, old.GetPref(new Pref()).Status);
				}
				finally
				{
					form.Closing -= keep;
					FindMenu(form.Menu, "Sign out").PerformClick();
				}
			}
		}

		[Fact]
		public void UpdateDownloadsTheInstaller()
		{
			string installer = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllBytes(installer, new byte[] { 1, 2, 3, 4, 5 });
			using (StandInServer server = Serve.Start("--version", "99.0.0", "--installer", installer))
			{
				SymphonyDownloadInfo info = SymphonyConnection.DownloadSymphony();
				Assert.Equal(5, info.FileSize);
				System.IO.MemoryStream copy = new System.IO.MemoryStream();
				info.DownloadStream.CopyTo(copy);
				Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, copy.ToArray());
			}
			System.IO.File.Delete(installer);
		}
	}
}
