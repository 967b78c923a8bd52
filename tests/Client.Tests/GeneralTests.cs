/*
 * Drives the signed-in main form against a locally started test server and checks what the user
 * would see. Link buttons, menu items and the Inbox link open site pages in the embedded browser,
 * or in separate browser windows when the new-window preference is on. Mail posted by a second
 * user reaches the General tab counters, the tray text and icon, and the popup only when the
 * refresh timer ticks, and it clears once its folder is opened. Other tests hide and restore the
 * window through the tray, check the X11 stacking order after each restore, and feed MonitorInfo
 * hand-built timer XML to pin its counting rules. SymphonyMain's connection, preferences and
 * monitor are shared statics, so each test signs out and puts back any preference it changed in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using elritor;
using ServerStandIn;
using Xunit;

namespace Client.Tests
{
	/// <summary>
	/// General tab, mail monitoring and tray jobs against the server stand-in, and the rules of
	/// MonitorInfo they rest on
	/// </summary>
	public class GeneralTests
	{
		/// <summary>
		/// Fetches the form's NotifyIcon member of the given name through Ui.Field; the default is
		/// the icon shown in the tray, while "mailIcon" and "nomailIcon" hold the images compared
		/// against its Icon.
		/// </summary>
		static NotifyIcon Tray(MainForm form, string name = "notifyIcon")
		{
			return Ui.Field<NotifyIcon>(form, name);
		}

		/// <summary>The address a browser (the embedded one or a window) shows</summary>
		static string Address(Control browser)
		{
			// The address box is taken to be the browser's single-line TextBox, so the first
			// TextBox that is not multiline is read.
			return Ui.Find<TextBox>(browser, t => !t.Multiline).Text;
		}

		static string Browser(MainForm form)
		{
			// The form's embedded AxWebBrowser, as opposed to the separate windows opened when
			// links go to a new window.
			return Address(Ui.Find<AxSHDocVw.AxWebBrowser>(form));
		}

		/// <summary>One tick of the UI refresh timer, which applies what MonitorThread fetched</summary>
		static void Tick(MainForm form)
		{
			// Calling the handler directly applies the fetched state at once, so a test never
			// waits for the real timer interval.
			Ui.Call(form, "TimerRefreshTick", form, EventArgs.Empty);
		}

		/// <summary>Bob sends ann a message, as the compose page's form does</summary>
		static void MailToAnn(StandInServer server)
		{
			// The sender signs in on a connection of its own, so the form's
			// SymphonyMain.Connection session is left untouched.
			SymphonyConnection bob = new SymphonyConnection();
			bob.SignIn("bob", "pw", null, null);
			// The session id follows the '?' as in every site URL; posting this form body leaves
			// one unread message in the recipient's inbox.
			new WebClient().UploadString(bob.website + "sendmail?" + bob.sid, "To=ann&Subject=Hi&Body=Hello");
		}

		[Fact]
		public void SitePagesOpenInTheBrowserOrInANewWindow()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				MainForm form = Ui.SignIn();
				// Every expected address below is the site address w followed by a page query
				// carrying this session id.
				string w = SymphonyMain.Connection.website, sid = SymphonyMain.Connection.sid;
				LinksPanel links = Ui.Find<LinksPanel>(form);
				// Keys are the link button texts and values the relative URL each must open.
				Dictionary<string, string> pages = new Dictionary<string, string>
				{
					{ "Compose new mail", "sendmail?" + sid }, { "Address Book", "listbook?" + sid + "&.TopLevel" },
					{ "Mail folders", "folders?Show&" + sid }, { "Jotter (Quick notes)", "jotter?" + sid },
					{ "Calendar", "calendar?SID=" + sid + "&op=start" }, { "Message Board", "bullfavlist?Show&" + sid },
					{ "Upgrade your account", "upgradeForm?" + sid + "&start" },
					{ "User Information", "userinfo?ShowUpdate&" + sid },
					{ "Account preferences", "usersetup?ShowSetup&" + sid + "&index.html" }
				};
				foreach (KeyValuePair<string, string> page in pages)
				{
					Ui.Find<Button>(links, b => b.Text == page.Key).PerformClick();
					Assert.Equal(w + page.Value, Browser(form));
				}
				Ui.FindMenu(form.Menu, "User information").PerformClick();
				Assert.Equal(w + "userinfo?ShowUpdate&" + sid, Browser(form));
				// The link is clicked by calling OnLinkClicked with a null link, which is enough
				// for the handler under test.
				Ui.Call(Ui.Find<LinkLabel>(form, l => l.Text == "Inbox"), "OnLinkClicked", new LinkLabelLinkClickedEventArgs(null));
				Assert.Equal(w + "foldersmailbox?FirstMail&" + sid + "&inbox", Browser(form));

				SymphonyMain.Prefs.SetBool(PrefStrings.LinksInNewWindow, true);
				// Forms already open are captured first so that only the windows opened by the
				// clicks below are collected.
				List<Form> before = Application.OpenForms.Cast<Form>().ToList();
				try
				{
					Ui.FindMenu(form.Menu, "Upgrade your account").PerformClick();
					Ui.Call(Ui.Find<LinkLabel>(SymphonyMain.AboutForm), "OnLinkClicked", new LinkLabelLinkClickedEventArgs(null));
					Ui.FindMenu(form.Menu, "Online Help").PerformClick();
					// The windows appear in click order: the upgrade page, the About form's link
					// that composes mail to the support address, and the help page, which lies
					// outside the site.
					SHDocVw.InternetExplorer[] windows = Application.OpenForms.OfType<SHDocVw.InternetExplorer>().Where(x => !before.Contains(x)).ToArray();
					Assert.Equal(new string[] { w + "upgradeForm?" + sid + "&start", w + "sendmail?SendTo&" + sid + "&support@mailbox.example",
						"http://www.vendor.example/site/help/Symphony/Symphony-FAQ.html" }, windows.Select(Address));
					// Opening in new windows leaves the embedded browser on the inbox page it
					// showed before.
					Assert.Equal(w + "foldersmailbox?FirstMail&" + sid + "&inbox", Browser(form));
					foreach (Form x in windows)
						x.Dispose();
				}
				finally
				{
					// Preferences outlive the test, so the default is restored even when an
					// assertion fails.
					SymphonyMain.Prefs.SetBool(PrefStrings.LinksInNewWindow, false);
					Ui.SignOut();
				}
			}
		}

		[Fact]
		public void NewMailShowsInTheGeneralTabTrayAndPopupUntilItsFolderIsOpened()
		{
			// "--timer 7" makes the server report a TimerInterval of 7, which the first tick
			// stores as IntervalSecs.
			using (StandInServer server = Serve.Start("--user", "ann:secret", "--user", "bob:pw", "--timer", "7"))
			{
				// The mail is sent before signing in, so the first answer applied by Tick already
				// holds it.
				MailToAnn(server);
				MainForm form = Ui.SignIn();
				Tick(form);
				Assert.Equal(7, SymphonyMain.Monitor.IntervalSecs);
				// One message gives 1 in each of the inbox, total and total-new counters.
				Assert.Equal(new string[] { "1", "1", "1" }, new string[] { "lbInboxCount", "lbTotalMessagesCount", "lbTotalNewMessagesCount" }
					.Select(n => Ui.Find<Label>(form, l => l.Name == n).Text));
				Assert.Equal("Symphony (ann) - 1 new mail message(s)", Tray(form).Text);
				Assert.Same(Tray(form, "mailIcon").Icon, Tray(form).Icon);
				Assert.True(SymphonyMain.PopupForm.Visible);

				// the next answer's links replace the shown ones, which are disposed
				LinkLabel link = Ui.Find<LinkLabel>(Ui.Find<NewMailLinksPanel>(form));
				// Monitor() fetches a fresh answer without waiting for MonitorThread, and Tick
				// then rebuilds the links panel from it.
				SymphonyMain.Connection.Monitor();
				Tick(form);
				Assert.True(link.IsDisposed);
				link = Ui.Find<LinkLabel>(Ui.Find<NewMailLinksPanel>(form));
				Assert.Equal("Inbox - 1 new mail message(s)", link.Text);
				// Clicking the link disposes it, opens the folder, sets the tray back to its
				// no-mail text and icon and hides the popup, even though the server still counts
				// the message as unread.
				Ui.Call(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(null));
				Assert.True(link.IsDisposed);
				string folder = SymphonyMain.Connection.URLBuild_MailFolder("inbox").url;
				Assert.Equal(folder, Browser(form));
				Assert.Equal("Symphony (ann) - double click to restore", Tray(form).Text);
				Assert.Same(Tray(form, "nomailIcon").Icon, Tray(form).Icon);
				Assert.False(SymphonyMain.PopupForm.Visible);

				// The browser stand-in renders nothing: the page is fetched here as a browser would.
				SymphonyMain.Connection.Monitor();
				Tick(form);
				// Another poll still reports 1 new message, because only fetching the folder page
				// marks it read on the server.
				Assert.Equal("1", Ui.Find<Label>(form, l => l.Name == "lbTotalNewMessagesCount").Text);
				// After the GET the server answers 0 new messages and no folder links, so no links
				// are left.
				SymphonyConnection.HttpGETRequest(folder).Close();
				SymphonyMain.Connection.Monitor();
				Tick(form);
				Assert.Equal("0", Ui.Find<Label>(form, l => l.Name == "lbTotalNewMessagesCount").Text);
				Assert.Equal(0, SymphonyMain.Monitor.CountLinks());
				Ui.SignOut();
			}
		}

		[Fact]
		public void TrayHidesTheWindowAndItsMenuOrDoubleClickBringsItBack()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret", "--user", "bob:pw"))
			{
				MailToAnn(server);
				// With popups off, no popup form appears during tray handling; the finally block
				// sets it back to "always".
				SymphonyMain.Prefs.SetString(PrefStrings.PopupOnNewMail, "never");
				try
				{
					MainForm form = Ui.SignIn();
					Tick(form);
					// The toolbar is recognised by its fourth button's tooltip, and that same
					// button is clicked to hide the window.
					ToolBar bar = Ui.Find<ToolBar>(form, t => t.Buttons.Count > 0 && t.Buttons[3].ToolTipText == "Minimize to tray");
					// Each hide must make the form invisible and the tray icon visible with an
					// icon set.
					Action toTray = () =>
					{
						Ui.Call(bar, "OnButtonClick", new ToolBarButtonClickEventArgs(bar.Buttons[3]));
						Assert.False(form.Visible);
						Assert.True(Tray(form).Visible);
						Assert.NotNull(Tray(form).Icon);
					};
					toTray();
					// Restore from the tray menu shows the form again and hides the tray icon.
					Ui.FindMenu(Tray(form).ContextMenu, "Restore").PerformClick();
					Assert.True(form.Visible);
					Assert.False(Tray(form).Visible);
					toTray();
					Ui.Call(Tray(form), "OnDoubleClick", EventArgs.Empty);
					Assert.True(form.Visible);
					toTray();
					// "Read new mail" both restores the window and opens the inbox folder in the
					// embedded browser.
					Ui.FindMenu(Tray(form).ContextMenu, "Read new mail").PerformClick();
					Assert.True(form.Visible);
					Assert.Equal(SymphonyMain.Connection.URLBuild_MailFolder("inbox").url, Browser(form));
					Ui.SignOut();
				}
				finally
				{
					SymphonyMain.Prefs.SetString(PrefStrings.PopupOnNewMail, "always");
				}
			}
		}

		/// <summary>
		/// These X11 calls work only when the forms run on an X server.
		/// </summary>
		[DllImport("libX11")]
		static extern IntPtr XOpenDisplay(IntPtr name);

		[DllImport("libX11")]
		static extern int XQueryTree(IntPtr display, IntPtr window, out IntPtr root, out IntPtr parent, out IntPtr children, out int count);

		/// <summary>How high a control's window lies among its siblings' on the screen (Mono puts its Handle in an outer window)</summary>
		static int Level(IntPtr display, Control control)
		{
			// Mono wraps a control's Handle in an outer window, so the sibling order that counts
			// is that of the outer window.
			IntPtr root, outer, parent, children;
			int count;
			// The first query yields the parent of the handle, which is the outer window; the
			// second yields the outer window's parent; the third lists that parent's children.
			XQueryTree(display, control.Handle, out root, out outer, out children, out count);
			XQueryTree(display, outer, out root, out parent, out children, out count);
			XQueryTree(display, parent, out root, out parent, out children, out count);
			// XQueryTree lists children bottom to top, so a higher index means the window lies
			// higher; the children buffer holds window ids of pointer size, and First throws if
			// outer is not among them.
			return Enumerable.Range(0, count).First(i => Marshal.ReadIntPtr(children, i * IntPtr.Size) == outer);
		}

		[Fact]
		public void TheToolbarLiesOverTheTabsAfterEveryTrayRestore()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				MainForm form = Ui.SignIn();
				ToolBar bar = Ui.Find<ToolBar>(form, t => t.Buttons.Count > 0 && t.Buttons[3].ToolTipText == "Minimize to tray");
				IntPtr display = XOpenDisplay(IntPtr.Zero);
				// Three rounds check that the toolbar stays above the tab control after every
				// restore, not just the first.
				for (int i = 0; i < 3; i++)
				{
					Ui.Call(bar, "OnButtonClick", new ToolBarButtonClickEventArgs(bar.Buttons[3]));
					Ui.FindMenu(Tray(form).ContextMenu, "Restore").PerformClick();
					Assert.True(Level(display, bar) > Level(display, form.mainTabControl));
				}
				Ui.SignOut();
			}
		}

		[Fact]
		public void HelpShowsTheLicenceAgreement()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				MainForm form = Ui.SignIn();
				string shown = null;
				// The callback given to Ui.Answer receives the dialog that opens, records its rich
				// text and closes it with OK.
				Ui.Answer(f =>
				{
					shown = Ui.Find<RichTextBox>(f).Text;
					f.DialogResult = DialogResult.OK;
				});
				try
				{
					Ui.FindMenu(form.Menu, "Read end user license agreement").PerformClick();
					Assert.Contains("License Agreement", shown);
				}
				finally
				{
					Ui.SignOut();
				}
			}
		}

		/// <summary>Hands mon one timer answer: counts, MailInCount (hex) and new-mail folders</summary>
		static void Feed(MonitorInfo mon, int mailIn, int totalNew, params string[] folders)
		{
			// TotalNewMessages is written in decimal and MailInCount in hexadecimal, so 26 becomes
			// "1A".
			string recs = String.Format("<TimerRec><Key>TotalNewMessages</Key><Value>{0}</Value></TimerRec>" +
				"<TimerRec><Key>MailInCount</Key><Value>{1:X}</Value></TimerRec>", totalNew, mailIn);
			// Folders come as pairs of id and count, each id also used as the name; a trailing
			// unpaired item is ignored.
			for (int i = 0; i + 1 < folders.Length; i += 2)
			{
				recs += String.Format("<TimerRec><Key>NewMailData</Key><Value><FolderID>{0}</FolderID><FolderName>{0}</FolderName>" +
					"<NewMailsCount>{1}</NewMailsCount></Value></TimerRec>", folders[i], folders[i + 1]);
			}
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<Response>" + recs + "</Response>");
			// Setting the root marks the monitor as changed, and UpdateFromXml reads it.
			mon.MonitorXmlRoot = doc.DocumentElement;
			mon.UpdateFromXml();
		}

		[Fact]
		public void MonitorReadsTheTimerRecordsAndCountsClickedLinksAsRead()
		{
			MonitorInfo mon = new MonitorInfo();
			int updates = 0;
			// Counts the Updated events: one per UpdateFromXml and one per LinkClicked, four in
			// this test.
			mon.Updated += (s, e) => updates++;
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<Response><TimerRec><Key>TimerInterval</Key><Value>30</Value></TimerRec>" +
				"<TimerRec><Key>InboxTotalMessages</Key><Value>4</Value></TimerRec><TimerRec><Key>TotalMessages</Key><Value>9</Value></TimerRec>" +
				"<TimerRec><Key>QuotaInfo</Key><Value><freeQuota>3 MB</freeQuota><percentageUsedQuota>70</percentageUsedQuota></Value></TimerRec></Response>");
			mon.MonitorXmlRoot = doc.DocumentElement;
			Assert.True(mon.Changed);
			mon.UpdateFromXml();
			Assert.False(mon.Changed);
			Assert.Equal(30, mon.IntervalSecs);
			Assert.Equal("4", mon.InboxTotalMessages);
			Assert.Equal("9", mon.TotalMessages);
			// Quota records go to the shared SymphonyMain.Quota, not to the monitor.
			Assert.Equal("3 MB", SymphonyMain.Quota.FreeQuota);
			Assert.Equal(70, SymphonyMain.Quota.PercentageUsed);

			// Counter 26 (sent as "1A"), 3 new, inbox with 2 and junk with 1.
			Feed(mon, 26, 3, "inbox", "2", "junk", "1");
			Assert.Equal("3", mon.TotalNewMessages);
			Assert.Equal(new string[] { "inbox:inbox:2", "junk:junk:1" },
				Enumerable.Range(0, mon.CountLinks()).Select(i => mon.GetLink(i)).Select(l => l.FolderID + ":" + l.FolderName + ":" + l.MsgCount));
			// An index past the last link gives null rather than throwing.
			Assert.Null(mon.GetLink(2));
			// Clicking the inbox link takes its 2 from the total of 3, leaving 1, and removes the
			// link.
			mon.LinkClicked(mon.GetLink(0));
			Assert.Equal("1", mon.TotalNewMessages);
			// A link the monitor does not hold still subtracts its count, but 1 - 5 shows as 0 and
			// no link is removed.
			mon.LinkClicked(new NewMailLink { FolderID = "x", MsgCount = 5 });
			Assert.Equal("0", mon.TotalNewMessages);
			Assert.Equal(1, mon.CountLinks());
			Assert.Equal(4, updates);
		}

		[Fact]
		public void NewMailOnlyWhenTheReceivedCounterRisesAndSomethingIsUnread()
		{
			MonitorInfo mon = new MonitorInfo();
			// The received counter rises from its start to 1 with one unread message, so this is
			// new mail.
			Feed(mon, 1, 1, "inbox", "1");
			Assert.True(mon.HasNewMail());
			// The same counter again means nothing new arrived.
			Feed(mon, 1, 1, "inbox", "1");
			Assert.False(mon.HasNewMail());
			// The counter rises to 2, but with nothing unread there is no new mail.
			Feed(mon, 2, 0);
			Assert.False(mon.HasNewMail());
		}

		[Fact]
		public void JunkAloneBringsNoPopupUnlessThePreferenceAsksForIt()
		{
			MonitorInfo mon = new MonitorInfo();
			// The only new message is in junk, which is ignored by default.
			Feed(mon, 1, 1, "junk", "1");
			Assert.False(mon.HasNewMail());
			mon.IgnoreJunk = false;
			// The same data counts as new mail once junk is not ignored.
			Assert.True(mon.HasNewMail());
			mon.IgnoreJunk = true;
			// The counter rises from 1 to 3 with 1 new in the inbox, so this is new mail.
			Feed(mon, 3, 3, "inbox", "1", "junk", "2");
			Assert.True(mon.HasNewMail());
			// The counter rises again, but the inbox still holds 1 and only junk grew from 2 to 3,
			// so this is not new mail.
			Feed(mon, 4, 4, "inbox", "1", "junk", "3");
			Assert.False(mon.HasNewMail());

			// the new junk is read, then one message arrives in the inbox
			mon = new MonitorInfo();
			Feed(mon, 1, 1, "junk", "1");
			Feed(mon, 1, 0);
			// Junk was read, and then the counter rises with 1 new in the inbox, so the rise is
			// taken as inbox mail.
			Feed(mon, 2, 1, "inbox", "1");
			Assert.True(mon.HasNewMail());
		}
	}
}
