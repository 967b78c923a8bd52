using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using elritor;
using ServerStandIn;
using Xunit;

namespace Client.Tests
{
	/// <summary>
	/// Sign-in and account jobs through the sign-in panel, SymphonyMain.SignIn and the account
	/// dialogs, against the server stand-in
	/// </summary>
	public class AccountTests
	{
		static SignInPanel Panel(MainForm form)
		{
			// Single throws unless the main form holds exactly one SignInPanel, so finding none or
			// two fails the calling test here.
			return form.Controls.OfType<SignInPanel>().Single();
		}

		[Fact]
		public void SignInOpensTheMainWindowAndSignOutEndsTheSession()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				MainForm form = Ui.SignIn();
				// The signed-in window is expected at 750 by 500, with the full user name in its
				// title.
				Assert.Equal(new System.Drawing.Size(750, 500), form.Size);
				Assert.Contains(SymphonyMain.Connection.fullUsername, form.Text);
				// The probe shares only the sid. After sign-out, its GetPref status being
				// StatusLoggedOut shows that the server dropped the session and the client did not
				// merely forget the sid.
				SymphonyConnection old = new SymphonyConnection();
				old.sid = SymphonyMain.Connection.sid;

				Ui.SignOut();
				Assert.Equal(ConnectionStatusTypes.StatusLoggedOut, old.GetPref(new Pref()).Status);
				Assert.True(Panel(form).Visible);
				Assert.Null(SymphonyMain.Connection.sid);
			}
		}

		[Fact]
		public void ExitSignsOutAndEndsTheMessageLoop()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				MainForm form = Ui.SignIn();
				SymphonyConnection old = new SymphonyConnection();
				old.sid = SymphonyMain.Connection.sid;
				// Exit ends the message loop of its thread and closes that thread's windows, even one
				// that cancels its closing as the reused windows do.
				Assert.True(Ui.InOwnLoop(() => Ui.FindMenu(form.Menu, "Exit").PerformClick()));
				Assert.Equal(ConnectionStatusTypes.StatusLoggedOut, old.GetPref(new Pref()).Status);
				// Exit leaves the shared form closed, so it is put back into sign-in mode through
				// ChangeFormMode, called by name, before the server is disposed.
				Ui.Call(form, "ChangeFormMode", MainFormMode.ModeSignIn);
			}
		}

		[Fact]
		public void AfterThreeFailuresTheHumanCheckIsAskedThenPassed()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				// Three wrong passwords from this address (each answered by a message box).
				for (int i = 0; i < 3; i++)
					new SymphonyConnection().SignIn("ann", "wrong", null, null);
				// The fourth attempt goes through the panel so that the human-check answer reaches
				// the UI: the tabs stay hidden and the check picture shows with an image.
				MainForm form = SymphonyMain.MainForm;
				form.Show();
				SignInPanel panel = Panel(form);
				Ui.Find<TextBox>(panel, "txUsername").Text = "ann";
				Ui.Find<TextBox>(panel, "txPassword").Text = "wrong";
				panel.btSignIn.PerformClick();
				Assert.False(form.mainTabControl.Visible);
				PictureBox picture = Ui.Find<PictureBox>(panel);
				Assert.True(picture.Visible);
				Assert.NotNull(picture.Image);

				Ui.Find<TextBox>(panel, "txPassword").Text = "secret";
				Ui.Find<TextBox>(panel, "txTypeText").Text = server.HumanCheckText(Ui.Field<string>(panel, "otaId"));
				panel.btSignIn.PerformClick();
				Assert.True(form.mainTabControl.Visible);
				Assert.False(picture.Visible);
				Ui.SignOut();
			}
		}

		[Fact]
		public void SessionLimitThenSignOutAll()
		{
			// With a cap of one session and the first taken by elsewhere, the main connection's
			// sign-in is answered with StatusMaxLogins.
			using (StandInServer server = Serve.Start("--user", "ann:secret", "--max-sessions", "1"))
			{
				SymphonyConnection elsewhere = new SymphonyConnection();
				elsewhere.SignIn("ann", "secret", null, null);
				// SymphonyMain.SignIn gets this answer and asks whether to sign out of all
				// sessions; below its Yes:
				ConnectionStatus stat = SymphonyMain.Connection.SignIn("ann", "secret", null, null);
				Assert.Equal(ConnectionStatusTypes.StatusMaxLogins, stat.Status);
				// SignOutAll is given the refused status. Afterwards the other session reads as
				// logged out, and an ordinary sign-in succeeds.
				SymphonyMain.Connection.SignOutAll(stat);
				Assert.Equal(ConnectionStatusTypes.StatusLoggedOut, elsewhere.GetPref(new Pref()).Status);
				Ui.SignIn();
				Ui.SignOut();
			}
		}

		[Fact]
		public void RegisterThenSignIn()
		{
			// No --user option, so the only account is the one registered below.
			using (StandInServer server = Serve.Start())
			{
				MainForm form = SymphonyMain.MainForm;
				form.Show();
				// Sign Up opens the agreement, whose Next opens the registration dialog; below it:
				RegistForm regist = SymphonyMain.RegistForm;
				regist.Show();
				Ui.Find<TextBox>(regist, "txtEmail").Text = "bob";
				Ui.Find<TextBox>(regist, "txtPassword").Text = "pw";
				Ui.Find<TextBox>(regist, "txtRetypePassword").Text = "pw";
				Ui.Find<TextBox>(regist, "txtFirstName").Text = "Bob";
				Ui.Find<TextBox>(regist, "txtLastName").Text = "Brown";
				Button register = Ui.Find<Button>(regist, "btRegister");
				register.PerformClick();
				// After a successful registration the button reads OK. After the second click, the
				// panel's user name box holds the new name.
				Assert.Equal("OK", register.Text);
				register.PerformClick();

				SignInPanel panel = Panel(form);
				Assert.Equal("bob", Ui.Find<TextBox>(panel, "txUsername").Text);
				Ui.Find<TextBox>(panel, "txPassword").Text = "pw";
				panel.btSignIn.PerformClick();
				Assert.True(form.mainTabControl.Visible);
				// The first and last names entered at registration appear in the window title
				// after sign-in.
				Assert.Contains("Bob Brown", form.Text);
				Ui.SignOut();
			}
		}

		[Fact]
		public void PreferencesComeBackAtTheNextSignIn()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				MainForm form = Ui.SignIn();
				// Symphony preferences opens this dialog; below it, its OK:
				PrefForm prefs = SymphonyMain.PrefForm;
				prefs.Show();
				// The third default-tab entry is chosen. After signing out and in again, the tab
				// control opening on index 2 shows that the choice outlived the session.
				Ui.Find<ComboBox>(prefs, "cmbDefaultTab").SelectedIndex = 2;
				Ui.Find<Button>(prefs, "btOK").PerformClick();
				Ui.SignOut();

				Ui.SignIn();
				Assert.Equal(2, form.mainTabControl.SelectedIndex);
				Ui.SignOut();
			}
		}

		[Fact]
		public void PreferencesCancelPutsBackTheSavedFoldersAfterTwoChoices()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				SymphonyConnection other = new SymphonyConnection();
				other.SignIn("ann", "secret", null, null);
				// Both folders are made at the briefcase root, id "0", through another session of
				// the same account, so the folder picker lists them under its first node.
				other.BC_CreateNewFolder("Docs", "0");
				other.BC_CreateNewFolder("Mail", "0");
				MainForm form = Ui.SignIn(tab: 1);
				PrefForm prefs = SymphonyMain.PrefForm;
				prefs.Show();
				TextBox upload = Ui.Find<TextBox>(prefs, "txtUploadFolder"), download = Ui.Find<TextBox>(prefs, "txtDownloadFolder");
				// The box texts before any choice are what Cancel must restore.
				string[] saved = { upload.Text, download.Text };
				// This pref is global, so its value is kept here and put back in the finally
				// block.
				string path = SymphonyMain.Prefs.GetString(PrefStrings.DefaultDownloadFolderPath);
				string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
				try
				{
					// each folder is chosen twice; the download dialog opens on the folder set here
					foreach (string name in new[] { "Docs", "Mail" })
					{
						Ui.Answer(f =>
						{
							TreeView tree = Ui.Find<TreeView>(f);
							tree.SelectedNode = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == name);
							Ui.Find<Button>(f, "btOK").PerformClick();
						});
						Ui.Find<Button>(prefs, "BtUploadFolder").PerformClick();
						// Each folder is created under a random temp root, so every run gets fresh
						// Docs and Mail folders that the finally block removes together.
						SymphonyMain.Prefs.SetString(PrefStrings.DefaultDownloadFolderPath, Directory.CreateDirectory(Path.Combine(root, name)).FullName);
						Ui.Answer(f => Ui.Find<Button>(f, b => b.Text == "OK").PerformClick());
						Ui.Find<Button>(prefs, "btDownloadFolder").PerformClick();
						// After each round both boxes show the name just chosen. Doing two rounds
						// checks that Cancel undoes more than a single choice.
						Assert.Equal(new[] { name, name }, new[] { upload.Text, download.Text });
					}
					Ui.Find<Button>(prefs, "btCancel").PerformClick();
					Assert.Equal(saved, new[] { upload.Text, download.Text });
				}
				finally
				{
					// This runs even when an assertion fails, so the pref, the temp folders and
					// the shared session never leak into the next test.
					SymphonyMain.Prefs.SetString(PrefStrings.DefaultDownloadFolderPath, path);
					Directory.Delete(root, true);
					Ui.SignOut();
				}
			}
		}

		[Fact]
		public void RegisterWithPasswordsThatDifferSaysSo()
		{
			using (StandInServer server = Serve.Start())
			{
				// a form of its own: another test closes the program's one, shown without ShowDialog
				RegistForm regist = new RegistForm();
				regist.Show();
				Ui.Find<TextBox>(regist, "txtEmail").Text = "carl";
				Ui.Find<TextBox>(regist, "txtPassword").Text = "pw";
				Ui.Find<TextBox>(regist, "txtRetypePassword").Text = "pq";
				string title = null;
				// The handler records the message box's title and closes it with OK. The button
				// keeping its Register text shows that the registration did not go through.
				Ui.Answer(f =>
				{
					title = f.Text;
					f.DialogResult = DialogResult.OK;
				});
				Ui.Find<Button>(regist, "btRegister").PerformClick();
				Assert.Equal("Error at Registration", title);
				Assert.Equal("Register", Ui.Find<Button>(regist, "btRegister").Text);
				regist.Dispose();
			}
		}

		[Fact]
		public void AddressChangeNeedsThePasswordAgain()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				MainForm form = Ui.SignIn();
				// The session is moved to another address on the server side only, so the client
				// finds out on its next call.
				server.RebindSession(SymphonyMain.Connection.sid, "192.0.2.7");
				// The mail check's worker thread meets the change and raises the flag that the
				// timer answers with IPChanged, which asks for the password.
				Assert.False(form.ContinueFunc(SymphonyMain.Connection.Monitor()));
				Assert.True(SymphonyMain.TransferThreads.IPChangedFlag.GetValue());
				// The password dialog is answered ahead of time. After IPChanged and Ui.Idle, the
				// form is enabled again, the flag is cleared and Monitor reports StatusOK.
				Ui.Answer(f =>
				{
					Ui.Find<TextBox>(f, "txtPassword").Text = "secret";
					Ui.Find<Button>(f, "btCont").PerformClick();
				});
				form.IPChanged();
				Ui.Idle();
				Assert.True(form.Enabled);
				Assert.False(SymphonyMain.TransferThreads.IPChangedFlag.GetValue());
				Assert.Equal(ConnectionStatusTypes.StatusOK, SymphonyMain.Connection.Monitor().Status);
				Ui.SignOut();
			}
		}

		[Fact]
		public void ExitAfterAnAddressChangeEndsTheSession()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				MainForm form = Ui.SignIn();
				SymphonyConnection old = new SymphonyConnection();
				old.sid = SymphonyMain.Connection.sid;
				server.RebindSession(old.sid, "192.0.2.7");
				// Here the address-change dialog is answered with its Exit button. The client's
				// sid becomes null and the probe shows that the server ended the session.
				Assert.True(Ui.InOwnLoop(() =>
				{
					Ui.Answer(f => Ui.Find<Button>(f, "btExit").PerformClick());
					form.IPChanged();
				}));
				Assert.Null(SymphonyMain.Connection.sid);
				Assert.Equal(ConnectionStatusTypes.StatusLoggedOut, old.GetPref(new Pref()).Status);
				Ui.Idle();
				Ui.Call(form, "ChangeFormMode", MainFormMode.ModeSignIn);
			}
		}

		[Fact]
		public void UpdateDownloadsTheInstaller()
		{
			string installer = Path.GetTempFileName();
			File.WriteAllBytes(installer, new byte[] { 1, 2, 3, 4, 5 });
			string saved = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			using (StandInServer server = Serve.Start("--version", "99.0.0", "--installer", installer))
			{
				// where to save it, then No to running it
				Ui.Answer(f =>
				{
					// The save dialog is found by its default name, symphony.exe, and given the
					// random path. The nested Answer readies No for the box that follows the save.
					Ui.Find<ComboBox>(f, c => c.Text == "symphony.exe").Text = saved;
					Ui.Find<Button>(f, b => b.Text == "Save").PerformClick();
					Ui.Answer(g => g.DialogResult = DialogResult.No);
				});
				Assert.True(SymphonyMain.DownloadNewVersion());
				Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, File.ReadAllBytes(saved));
			}
			// The temp files are deleted after the server is disposed. If an assertion fails
			// first, they stay behind.
			File.Delete(installer);
			File.Delete(saved);
		}
	}
}
