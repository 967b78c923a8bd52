/*
 * Drives the client's briefcase features end to end against a server started by Serve.Start with
 * the single user ann. Most tests first seed that server through a second connection from Other(),
 * then work MainForm through the Ui helpers: menus, toolbar buttons, drag-and-drop events, and
 * dialogs answered in advance with Ui.Answer. They check both what the window shows and what the
 * server holds, which Tree reads back as path-keyed tables. Every signed-in test signs out in a
 * finally block, so sign-out also runs when an assertion fails.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using elritor;
using ServerStandIn;
using Xunit;

namespace Client.Tests
{
	/// <summary>
	/// Briefcase jobs against the server stand-in: browse, change, upload, download, transfers,
	/// send as attachment, folder preferences; then the rules they rest on
	/// </summary>
	public class BriefcaseTests
	{
		/// <summary>
		/// Each call makes a new directory under the system temp path, named "bc" plus a random
		/// name, so tests never share local files; nothing here deletes it afterwards.
		/// </summary>
		static string TempDir()
		{
			string dir = Path.Combine(Path.GetTempPath(), "bc" + LocalItem.GetRandomName());
			Directory.CreateDirectory(dir);
			return dir;
		}

		/// <summary>
		/// Creates any missing parent directories first, so names with slashes such as
		/// "fold/deep/d.txt" build a nested tree in one call; the full path is returned for use as
		/// an upload source.
		/// </summary>
		static string Write(string dir, string name, string text)
		{
			string path = Path.Combine(dir, name);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, text);
			return path;
		}

		/// <summary>
		/// A connection of its own, signed in as ann apart from the window's session; tests use it
		/// to put items on the server before the window reads the briefcase, and to read the
		/// server's state afterwards.
		/// </summary>
		static SymphonyConnection Other()
		{
			SymphonyConnection con = new SymphonyConnection();
			con.SignIn("ann", "secret", null, null);
			return con;
		}

		/// <summary>
		/// Sends a whole file read into memory as a single-file briefcase transfer (the fifth
		/// argument is false here, true for the folder uploads below). overwrite is set on the
		/// details before BC_Upload opens the stream. The closed stream is returned so callers can
		/// read its Status, for example the new item's id.
		/// </summary>
		static ConnectionOutputStream Upload(SymphonyConnection con, string path, string dest, bool overwrite)
		{
			byte[] data = File.ReadAllBytes(path);
			TransferDetails t = new TransferDetails(path, Path.GetFileName(path), dest, data.Length, false, TransferType.Briefcase);
			t.overwrite = overwrite;
			ConnectionOutputStream os = null;
			// BC_Upload hands back the output stream through the ref argument; the bytes are
			// written only after it returns, and Close ends the upload.
			con.BC_Upload(t, ref os);
			os.Write(data, 0, data.Length);
			os.Close();
			return os;
		}

		/// <summary>The briefcase as the server holds it: folder ids by path, file items by path.</summary>
		static Hashtable Tree(SymphonyConnection con, Hashtable files)
		{
			// BC_BuildTree fills an empty root with the server's current briefcase; asserting
			// StatusOK makes a failed read fail the test at this point rather than at a later
			// missing key.
			TreeFolder root = new TreeFolder();
			Assert.Equal(ConnectionStatusTypes.StatusOK, con.BC_BuildTree(root, new Hashtable()).Status);
			Hashtable folders = new Hashtable();
			// Walk keys the root as "" and each folder by its slash path, so the returned table
			// always counts the root: Assert.Single on it means no folders are left besides the
			// root.
			Walk(root, "", folders, files);
			return folders;
		}

		/// <summary>
		/// Recurses depth first through folder rows. With files null, only folders are collected;
		/// otherwise file rows go in keyed by full path, e.g. "/Docs/Dest/f.txt".
		/// </summary>
		static void Walk(TreeFolder folder, string path, Hashtable folders, Hashtable files)
		{
			folders[path] = folder;
			foreach (BCItem item in folder._BCItems)
			{
				if (item._itemType == BCItemType.BCFolderType)
					Walk(item.ThisFolder, path + "/" + item._name, folders, files);
				else if (files != null)
					files[path + "/" + item._name] = item;
			}
		}

		static void ProcessUpdates(MainForm form)
		{
			// Runs the form's refresh timer handler at once, so queued server changes reach the
			// list and tree without waiting for the timer; tests that stop timerRefresh rely on
			// this as the only refresh.
			Ui.Call(form, "TimerRefreshTick", null, EventArgs.Empty);
		}

		static string[] Names(ListView list)
		{
			// Row texts in display order, so equality checks on it also check the sort order.
			return list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
		}

		/// <summary>Selects the one local row of this name, as a click on it does, and presses the local toolbar's Upload</summary>
		static void UploadByToolbar(MainForm form, string name)
		{
			ListView local = Ui.Find<ListView>(form, "localListView");
			foreach (ListViewItem item in local.Items)
				item.Selected = item.Text == name;
			// The list is entered before the toolbar button is pressed, in the order a real click
			// on the list would produce.
			Ui.Call(local, "OnEnter", EventArgs.Empty);
			Ui.Call(Ui.Find<ToolBar>(form, "localToolBar"), "OnButtonClick", new ToolBarButtonClickEventArgs(Ui.Field<ToolBarButton>(form, "localToolBarUpload")));
		}

		[Fact]
		public void BrowseShowsTreeAndListAndSortsDetailsByColumn()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				SymphonyConnection other = Other();
				// The new folder's id comes back in Message; "0" is the root's id, as the check on
				// currentFolder below shows.
				string docs = other.BC_CreateNewFolder("Docs", "0").Message;
				other.BC_CreateNewFolder("Sub", docs);
				string dir = TempDir();
				Upload(other, Write(dir, "big.txt", "twenty bytes of text"), docs, false);
				Upload(other, Write(dir, "small.txt", "five!"), docs, false);
				MainForm form = Ui.SignIn(tab: 1);
				try
				{
					ListView list = Ui.Find<ListView>(form, "remoteListView");
					Assert.Equal("0", form.currentFolder._id);
					Assert.Equal(new[] { "Docs" }, Names(list));
					// Opening Docs from the tree lists its subfolder before its files.
					form.remoteTreeView.SelectedNode = form.remoteTreeView.Nodes[0].Nodes[0];
					Assert.Equal(new[] { "Sub", "big.txt", "small.txt" }, Names(list));

					Ui.FindMenu(form.Menu, "Remote Briefcase", "Details").PerformClick();
					Assert.Equal(View.Details, list.View);
					// Column 1 holds the size: the first click sorts ascending with the folder
					// first (Sub, then small.txt at 5 bytes, then big.txt at 20 bytes); the second
					// click reverses the whole order, so the folder ends up last.
					Ui.Call(list, "OnColumnClick", new ColumnClickEventArgs(1));
					Assert.Equal(new[] { "Sub", "small.txt", "big.txt" }, Names(list));
					Ui.Call(list, "OnColumnClick", new ColumnClickEventArgs(1));
					Assert.Equal(new[] { "big.txt", "small.txt", "Sub" }, Names(list));
					// Sizes are shown as text such as "5 Bytes" for the five-character file.
					Assert.Equal("5 Bytes", list.Items[1].SubItems[1].Text);

					// Made after the window read the briefcase, so Later can only appear after
					// Refresh; Up first returns to the root so that Refresh shows the root's rows.
					other.BC_CreateNewFolder("Later", "0");
					Ui.FindMenu(list.ContextMenu, "Up").PerformClick();
					Assert.Equal("0", form.currentFolder._id);
					Ui.FindMenu(list.ContextMenu, "Refresh").PerformClick();
					Assert.Contains("Later", Names(list));
				}
				finally
				{
					// Puts the sorter and the Icons view back, so a failure above still leaves the
					// list as other tests expect to find it.
					Ui.Find<ListView>(form, "remoteListView").ListViewItemSorter = null;
					Ui.FindMenu(form.Menu, "Remote Briefcase", "Icons").PerformClick();
					Ui.SignOut();
				}
			}
		}

		[Fact]
		public void NewFolderIsMadeByItsLabelEdit()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				MainForm form = Ui.SignIn(tab: 1);
				try
				{
					ListView list = Ui.Find<ListView>(form, "remoteListView");
					// New Folder adds a row waiting for its label; the name typed into that edit
					// is what the server stores, seen both in the tree and at "/Reports".
					Ui.FindMenu(list.ContextMenu, "New Folder").PerformClick();
					Ui.EditLabel(list, "Reports");
					Assert.Equal(new[] { "Reports" }, Names(list));
					Assert.Equal("Reports", form.remoteTreeView.Nodes[0].Nodes[0].Text);
					Assert.True(Tree(Other(), null).ContainsKey("/Reports"));
				}
				finally
				{
					Ui.SignOut();
				}
			}
		}

		[Fact]
		public void TreeFolderRenameEditDescriptionAndDeleteThroughTheContextMenu()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				SymphonyConnection other = Other();
				string docs = other.BC_CreateNewFolder("Docs", "0").Message;
				MainForm form = Ui.SignIn(tab: 1);
				try
				{
					ListView list = Ui.Find<ListView>(form, "remoteListView");
					form.remoteTreeView.SelectedNode = form.remoteTreeView.Nodes[0].Nodes[0];
					// The tree is entered as focus would enter it, before its context menu is used
					// on the selected Docs node.
					Ui.Call(form.remoteTreeView, "OnEnter", EventArgs.Empty);
					// The answer is queued before the menu click that opens the InputForm, and it
					// runs when that dialog appears.
					Ui.Answer(f => { ((InputForm)f).txtDescription.Text = "Papers"; Ui.Find<Button>(f, "btOK").PerformClick(); });
					Ui.FindMenu(form.remoteTreeView.ContextMenu, "Rename").PerformClick();
					Assert.Equal("Papers", form.remoteTreeView.Nodes[0].Nodes[0].Text);
					Ui.Answer(f => { ((InputForm)f).txtDescription.Text = "old mail"; Ui.Find<Button>(f, "btOK").PerformClick(); });
					Ui.FindMenu(form.remoteTreeView.ContextMenu, "Edit description").PerformClick();
					// The root's row for the renamed folder must carry the new name and
					// description too, and the server's folder must hold the description.
					BCItem row = (BCItem)((TreeFolder)form.remoteTreeView.Nodes[0])._BCItems[0];
					Assert.Equal(new[] { "Papers", "old mail" }, new[] { row._name, row._description });
					Assert.Equal("old mail", ((TreeFolder)Tree(other, null)["/Papers"])._description);
					// Answering Yes to the delete question removes the node from the tree and the
					// folder from the server.
					Ui.Answer(f => f.DialogResult = DialogResult.Yes);
					Ui.FindMenu(form.remoteTreeView.ContextMenu, "Delete").PerformClick();
					Assert.Empty(form.remoteTreeView.Nodes[0].Nodes);
					Assert.False(Tree(other, null).ContainsKey("/Papers"));
				}
				finally
				{
					Ui.SignOut();
				}
			}
		}

		[Fact]
		public void ChangeMovesItemsAndFoldersByDragging()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				SymphonyConnection other = Other();
				string docs = other.BC_CreateNewFolder("Docs", "0").Message;
				other.BC_CreateNewFolder("Dest", docs);
				other.BC_CreateNewFolder("Moving", docs);
				Upload(other, Write(TempDir(), "f.txt", "file"), docs, false);
				MainForm form = Ui.SignIn(tab: 1);
				try
				{
					ListView list = Ui.Find<ListView>(form, "remoteListView");
					TreeNode docsNode = form.remoteTreeView.Nodes[0].Nodes[0];
					form.remoteTreeView.SelectedNode = docsNode;
					BCItem file = list.Items.Cast<BCItem>().Single(i => i._name == "f.txt");
					BCItem dest = list.Items.Cast<BCItem>().Single(i => i._name == "Dest");
					// DragEventArgs carries screen coordinates, so the centre of the Dest row is
					// converted from list coordinates to screen coordinates before the drop.
					Rectangle at = dest.Bounds;
					Point drop = list.PointToScreen(new Point(at.X + at.Width / 2, at.Y + at.Height / 2));
					// The data format is the BCItem array's type name, the form in which list rows
					// travel in a drag.
					Ui.Call(list, "OnDragDrop", new DragEventArgs(new DataObject(typeof(BCItem[]).ToString(), new BCItem[] { file }),
						0, drop.X, drop.Y, DragDropEffects.All, DragDropEffects.Move));
					Assert.DoesNotContain("f.txt", Names(list));

					TreeFolder moving = (TreeFolder)docsNode.Nodes.Cast<TreeNode>().Single(n => n.Text == "Moving");
					// The folder is dropped a couple of pixels inside the root node's bounds, so
					// the root becomes the drop target and Moving moves out of Docs.
					Rectangle target = docsNode.Parent.Bounds;
					drop = form.remoteTreeView.PointToScreen(new Point(target.X + 2, target.Y + target.Height / 2));
					Ui.Call(form.remoteTreeView, "OnDragDrop", new DragEventArgs(new DataObject(typeof(TreeFolder).ToString(), moving),
						0, drop.X, drop.Y, DragDropEffects.All, DragDropEffects.Move));
					Assert.Same(docsNode.Parent, moving.Parent);

					// Both moves must reach the server: the file now sits inside Dest, and Moving
					// sits at the root.
					Hashtable files = new Hashtable();
					Hashtable folders = Tree(other, files);
					Assert.True(files.ContainsKey("/Docs/Dest/f.txt"));
					Assert.True(folders.ContainsKey("/Moving"));
				}
				finally
				{
					Ui.SignOut();
				}
			}
		}

		[Fact]
		public void UploadOfFilesAndFolderDroppedFromTheDesktop()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				string dir = TempDir();
				string file = Write(dir, "up.txt", "uploaded");
				Write(dir, "fold/in.txt", "inside");
				Write(dir, "fold/deep/d.txt", "deeper");
				MainForm form = Ui.SignIn(tab: 1);
				try
				{
					ListView list = Ui.Find<ListView>(form, "remoteListView");
					// The drop lands near the bottom-right corner of the list, away from every
					// row, so the current folder (the root) is the target.
					Point drop = list.PointToScreen(new Point(list.Width - 2, list.Height - 2));
					Ui.Call(list, "OnDragDrop", new DragEventArgs(new DataObject(DataFormats.FileDrop, new string[] { file, Path.Combine(dir, "fold") }),
						0, drop.X, drop.Y, DragDropEffects.All, DragDropEffects.Copy));
					// One transfer per dropped path: the folder with its nested contents is a
					// single upload, not one per file.
					Assert.Equal(2, form.UploadsList.Items.Count);
					Ui.Wait(() => form.UploadsList.CountActiveAndWaiting() == 0);
					Assert.All(form.UploadsList.Items.Cast<TransferItem>(), i => Assert.Equal(TransferStatus.Completed, i.GetTransfer().status));
					// Uploads finish on other threads; ProcessUpdates then brings the new rows
					// into the list and the tree.
					ProcessUpdates(form);

					Assert.Equal(new[] { "fold", "up.txt" }, Names(list).OrderBy(n => n).ToArray());
					TreeNode fold = form.remoteTreeView.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "fold");
					Assert.Equal("deep", fold.Nodes[0].Text);
					Hashtable files = new Hashtable();
					Tree(Other(), files);
					// The server stores the folder's inner structure, including the second-level
					// "deep" folder.
					Assert.Equal(new[] { "/fold/deep/d.txt", "/fold/in.txt", "/up.txt" }, files.Keys.Cast<string>().OrderBy(k => k).ToArray());
				}
				finally
				{
					Ui.SignOut();
				}
			}
		}

		[Fact]
		public void DownloadOfFileAndFolderArrivesUnpacked()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				SymphonyConnection other = Other();
				string src = TempDir();
				string fold = other.BC_CreateNewFolder("Fold", "0").Message;
				string sub = other.BC_CreateNewFolder("Sub", fold).Message;
				Upload(other, Write(src, "top.txt", "top"), "0", false);
				Upload(other, Write(src, "x.txt", "ex"), fold, false);
				Upload(other, Write(src, "y.txt", "why"), sub, false);
				MainForm form = Ui.SignIn(tab: 1);
				string dest = TempDir();
				try
				{
					// Queues every root row, file or folder, for download into dest; folders must
					// arrive as real directories with their files unpacked inside.
					foreach (BCItem item in form.currentFolder._BCItems)
						SymphonyMain.TransferThreads.QueueDownload(item, "0", dest);
					Ui.Wait(() => form.DownloadsList.CountActiveAndWaiting() == 0);
					Assert.Equal("top", File.ReadAllText(Path.Combine(dest, "top.txt")));
					Assert.Equal("ex", File.ReadAllText(Path.Combine(dest, "Fold", "x.txt")));
					Assert.Equal("why", File.ReadAllText(Path.Combine(dest, "Fold", "Sub", "y.txt")));
				}
				finally
				{
					Ui.SignOut();
				}
			}
		}

		[Fact]
		public void TransfersCancelCancelAllAndClear()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				string dir = TempDir();
				MainForm form = Ui.SignIn(tab: 1);
				form.mainTabControl.SelectedTab = form.tabTransfers;
				try
				{
					// The queueing and the cancel both happen under the list's lock, so any code
					// that takes the same lock waits until both are done.
					lock (form.UploadsList)
					{
						SymphonyMain.TransferThreads.QueueUpload(new LocalItem(new FileInfo(Write(dir, "one.txt", "1")), -1), "0", "ann", true);
						SymphonyMain.TransferThreads.QueueUpload(new LocalItem(new DirectoryInfo(Path.GetDirectoryName(Write(dir, "two/2.txt", "2"))), -1), "0", "ann", true);
						Ui.Find<Button>(form.tabTransfers, "btUploadsCancelAll").PerformClick();
					}
					lock (form.DownloadsList)
					{
						// The row is built by hand with id "b9" and cancelled right away, so its
						// transfer reaches Cancelled without any real download.
						SymphonyMain.TransferThreads.QueueDownload(new BCItem("b9", "x.txt", BCItemType.BCFileType, "0", "1", ""), "0", dir);
						form.DownloadsList.Items[0].Selected = true;
						Ui.Find<Button>(form.tabTransfers, "btDownloadCancel").PerformClick();
					}
					Assert.All(form.UploadsList.Items.Cast<TransferItem>().Concat(form.DownloadsList.Items.Cast<TransferItem>()),
						i => Assert.Equal(TransferStatus.Cancelled, i.GetTransfer().status));
					// One transfer is kept after its row is cleared; the Send call below must not
					// fail now that its list row is gone.
					TransferDetails cleared = ((TransferItem)form.UploadsList.Items[0]).GetTransfer();
					Ui.Find<Button>(form.tabTransfers, "btUploadsClear").PerformClick();
					Ui.Find<Button>(form.tabTransfers, "btDownloadsClear").PerformClick();
					Assert.Empty(form.UploadsList.Items);
					Assert.Empty(form.DownloadsList.Items);
					// a transfer still sending when its row went has no row to rewrite
					cleared.Send(1);

					Hashtable files = new Hashtable();
					// Nothing cancelled reached the server: only the root folder is left and it
					// holds no files.
					Assert.Single(Tree(Other(), files));
					Assert.Empty(files);
				}
				finally
				{
					Ui.SignOut();
				}
			}
		}

		[Fact]
		public void TransfersShownChangeTheirRowsAndStatusBarOnTheWindowThreadOnly()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				// 200000 bytes keeps the transfer reporting progress over several steps.
				string file = Write(TempDir(), "shown.txt", new string('x', 200000));
				MainForm form = Ui.SignIn(tab: 1);
				form.mainTabControl.SelectedTab = form.tabTransfers;
				// Records the window thread; the handler flags any invalidation of the status bar
				// that happens on any other thread.
				int window = Thread.CurrentThread.ManagedThreadId;
				bool elsewhere = false;
				InvalidateEventHandler note = (s, e) => elsewhere |= Thread.CurrentThread.ManagedThreadId != window;
				form.symphonyStatusBar.Invalidated += note;
				try
				{
					SymphonyMain.TransferThreads.QueueUpload(new LocalItem(new FileInfo(file), -1), "0", "ann", false);
					TransferItem item = (TransferItem)form.UploadsList.Items[0];
					// the window thread handles no message meanwhile, so the row waits for it
					for (int i = 0; i < 1500 && item.GetTransfer().status != TransferStatus.Completed; i++)
						Thread.Sleep(20);
					Assert.Equal(TransferStatus.Completed, item.GetTransfer().status);
					// Because row updates wait for the window thread, the row still reads Waiting
					// although the transfer has finished.
					Assert.Equal("Waiting", item.SubItems[2].Text);
					Assert.False(elsewhere);
					// Ui.Wait, unlike the sleep loop above, lets the pending row update run, which
					// brings the status and the percentage up to date.
					Ui.Wait(() => item.SubItems[2].Text == "Completed");
					Assert.Equal("100%", item.SubItems[3].Text);
				}
				finally
				{
					form.symphonyStatusBar.Invalidated -= note;
					Ui.SignOut();
				}
			}
		}

		[Fact]
		public void ProgressOfAnEmptyFileShowsZeroPercent()
		{
			ProgressForm progress = new ProgressForm();
			try
			{
				// A total of 0 bytes for one item: the check pins that 0 of 0 bytes reads as 0%,
				// both on the bar and in the title.
				progress.Init(0, 1, ProgressAction.Download);
				progress.NextItem("empty.txt");
				progress.Transfer(0);
				Assert.Equal(0, progress.progressBar1.Value);
				Assert.Equal("0% Complete. Downloading...", progress.Text);
			}
			finally
			{
				progress.Dispose();
			}
		}

		[Fact]
		public void UploadsDoneOrCancelledFreeTheirConnections()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				SymphonyConnection other = Other();
				string file = Write(TempDir(), "f.txt", "text");
				// more of each than the 16 connections the program allows
				for (int i = 0; i < 17; i++)
				{
					// Each round makes one upload that completes and one that is cancelled after
					// its stream opens, 17 of each in total.
					Upload(other, file, "0", true);
					TransferDetails t = new TransferDetails(file, "f.txt", "0", 4, false, TransferType.Briefcase);
					ConnectionOutputStream os = null;
					other.BC_Upload(t, ref os);
					os.Cancel();
				}
				// This final upload succeeding shows that neither completed nor cancelled uploads
				// keep holding a connection.
				Assert.Equal(ConnectionStatusTypes.StatusOK, Upload(other, file, "0", true).Status.Status);
			}
		}

		[Fact]
		public void EmptyFilesRefusedFreeTheirConnections()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				string dir = TempDir();
				MainForm form = Ui.SignIn(tab: 1);
				try
				{
					// Sixteen empty files are each refused with a message; a seventeenth,
					// non-empty file must still complete, which it could not if the refused ones
					// held connections.
					for (int i = 0; i < 16; i++)
						SymphonyMain.TransferThreads.QueueUpload(new LocalItem(new FileInfo(Write(dir, i + ".txt", "")), -1), "0", "ann", true);
					SymphonyMain.TransferThreads.QueueUpload(new LocalItem(new FileInfo(Write(dir, "full.txt", "full")), -1), "0", "ann", true);
					Ui.Wait(() => form.UploadsList.CountActiveAndWaiting() == 0);
					Assert.Equal("Can't upload empty file '0.txt'", ((TransferItem)form.UploadsList.Items[0]).GetTransfer().message);
					Assert.Equal(TransferStatus.Completed, ((TransferItem)form.UploadsList.Items[16]).GetTransfer().status);
				}
				finally
				{
					Ui.SignOut();
				}
			}
		}

		[Fact]
		public void UploadFolderDialogClosedWhileShownCancels()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				MainForm form = Ui.SignIn(tab: 1);
				// The folder dialog used for uploads is the remTree of the form's prefForm field.
				RemoteTreeForm tree = Ui.Field<PrefForm>(form, "prefForm").remTree;
				try
				{
					// closed by the window's close button while shown: nothing is uploaded
					tree.Show();
					// Raising OnClosed while the dialog is shown stands for the window's close
					// button; the Hide in finally puts it away either way.
					Ui.Call(tree, "OnClosed", EventArgs.Empty);
					Assert.True(tree.Cancelled);
				}
				finally
				{
					tree.Hide();
					Ui.SignOut();
				}
			}
		}

		[Fact]
		public void UploadByTheToolbarAsksForTheFolderEachTime()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				string dir = TempDir();
				Write(dir, "a.txt", "a");
				Write(dir, "b.txt", "b");
				MainForm form = Ui.SignIn(tab: 1);
				try
				{
					// Opens the temp directory in the local tree; the path is built from the first
					// node's text and the directory with backslashes, the form selectPath takes.
					form.localTreeView.selectPath(form.localTreeView.Nodes[0].Text + "\\/" + dir.Replace("/", "\\"));
					foreach (string name in new[] { "a.txt", "b.txt" })
					{
						// Each upload opens the folder dialog again, so an OK answer is queued
						// before every press of the toolbar button.
						Ui.Answer(f => Ui.Find<Button>(f, "btOK").PerformClick());
						UploadByToolbar(form, name);
						// enabled before any idle handler runs: the window's activation, which may come
						// first, gives it the focus back only if it is enabled
						Assert.True(form.Enabled);
					}
					SymphonyConnection other = Other();
					Hashtable files = new Hashtable();
					// Uploads finish in the background, so the server tree is read again on each
					// try, starting from an emptied table, until both files are there.
					Ui.Wait(() => { files.Clear(); Tree(other, files); return files.Count == 2; });
				}
				finally
				{
					Ui.SignOut();
				}
			}
		}

		[Fact]
		public void SendAsAttachmentPostsTheFileIds()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				SymphonyConnection other = Other();
				string dir = TempDir();
				// The server's ids for the two uploaded files, taken from the UploadStatus of each
				// closed stream.
				string a = ((UploadStatus)Upload(other, Write(dir, "a.txt", "a"), "0", false).Status).ItemID;
				string b = ((UploadStatus)Upload(other, Write(dir, "b.txt", "b"), "0", false).Status).ItemID;
				other.BC_CreateNewFolder("Folder", "0");
				MainForm form = Ui.SignIn(tab: 1);
				try
				{
					ListView list = Ui.Find<ListView>(form, "remoteListView");
					// All rows, folder included, are selected before Send as attachment.
					foreach (ListViewItem item in list.Items)
						item.Selected = true;
					Ui.FindMenu(list.ContextMenu, "Send as attachment").PerformClick();
					AxSHDocVw.AxWebBrowser browser = Ui.Find<AxSHDocVw.AxWebBrowser>(form);
					// The browser's address is the site's sendmail page with the session id; the
					// posted data lists Attach.Folder=0 and the file ids numbered from 0 in list
					// order.
					Assert.Equal(SymphonyConnection.Website + "sendmail?" + SymphonyMain.Connection.sid, Ui.Find<TextBox>(browser).Text);
					Assert.Contains("Attach.Folder=0&Attach.0=" + a + "&Attach.1=" + b, Ui.Find<Label>(browser).Text);
				}
				finally
				{
					Ui.SignOut();
				}
			}
		}

		[Fact]
		public void TreeXmlGivesNodesItemsAndFolderIds()
		{
			XmlDocument doc = new XmlDocument();
			// A root with one file and a folder that holds another folder; the file's Size is
			// hexadecimal (1F gives 31), and a <BR/> inside Desc becomes a line break.
			doc.LoadXml("<Folder><ID>0</ID>" +
				"<File><ID>f1</ID><Name>a.txt</Name><Desc>notes<BR/>more</Desc><Size>1F</Size><ModTime>5F5E1000</ModTime><Owner>ann</Owner><Perms>ReadOnly</Perms></File>" +
				"<Folder><ID>d1</ID><Name>Docs</Name><Desc>mine</Desc><Size>20</Size><Owner>ann</Owner><Perms>ReadWrite</Perms>" +
				"<Folder><ID>d2</ID><Name>Deep</Name><Desc></Desc><Size>0</Size></Folder></Folder></Folder>");
			TreeFolder root = new TreeFolder();
			root._id = "0";
			Hashtable ids = new Hashtable();
			SymphonyConnection.XmlAnalyze_BCtree(doc.DocumentElement, root, ids, true);

			// Folder ids, root included, map to their TreeFolder objects; file ids are not added.
			Assert.Equal(new[] { "0", "d1", "d2" }, ids.Keys.Cast<string>().OrderBy(k => k).ToArray());
			BCItem file = (BCItem)root._BCItems[0];
			Assert.Equal(BCItemType.BCFileType, file._itemType);
			Assert.Equal(31, file._size);
			Assert.Equal("5F5E1000", file._modDate);
			Assert.Equal("notes\r\nmore", file._description);
			// A Perms value of ReadOnly sets the item's ReadOnly flag.
			Assert.True(file.ReadOnly);
			BCItem folder = (BCItem)root._BCItems[1];
			// A folder row and the tree node for that folder are the same object as the one stored
			// under its id.
			Assert.Same(ids["d1"], folder.ThisFolder);
			Assert.Equal("mine", folder._description);
			// Nested folders become nested tree nodes: d2 sits under the root's first child, with
			// its name as the node text.
			Assert.Same(ids["d2"], root.Nodes[0].Nodes[0]);
			Assert.Equal("Deep", ((TreeFolder)ids["d2"]).Text);
		}

		[Fact]
		public void FolderZipRoundTripAndCancelledUnpackRemovesOnlyThatFolder()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				SymphonyConnection con = Other();
				string src = TempDir();
				Write(src, "Pics/p.txt", "picture");
				Write(src, "Pics/in/q.txt", "inner");
				// A folder upload (fifth argument true) whose size, 12, is the bytes of its two
				// files (7 + 5).
				TransferDetails up = new TransferDetails(Path.Combine(src, "Pics"), "Pics", "0", 12, true, TransferType.Briefcase);
				ConnectionOutputStream os = null;
				con.BC_Upload(up, ref os);
				// ZipUpload writes the folder into the open stream; once the stream is closed,
				// BuildTree returns the tree the server stored, with Pics and its inner folder.
				Assert.True(SymphonyMain.TransferThreads.ZipUpload(up, os));
				os.Close();
				Hashtable ids = new Hashtable();
				TreeFolder tree = os.BuildTree(ids);
				TreeFolder pics = (TreeFolder)tree.Nodes[0];
				Assert.Equal("Pics", pics.Text);
				Assert.Equal("in", pics.Nodes[0].Text);
				// cancelled before its zipping, a folder upload zips none of it
				TransferDetails gone = new TransferDetails(Path.Combine(src, "Pics"), "Pics", "0", 12, true, TransferType.Briefcase);
				con.BC_Upload(gone, ref os);
				// Cancelled before ZipUpload runs, so the check below expects no bytes to have
				// been sent.
				gone.Cancel();
				SymphonyMain.TransferThreads.ZipUpload(gone, os);
				os.Cancel();
				Assert.Equal(0, gone.bytesSent);

				string dest = TempDir();
				Write(dest, "keep.txt", "mine");
				// Downloads the stored Pics folder, addressed by "0:" and its id, into a directory
				// that already holds keep.txt.
				TransferDetails down = new TransferDetails("0:" + pics._id, "Pics", dest, pics._size, true, TransferType.Briefcase);
				Stream zip = null;
				con.BC_Download(down, ref zip);
				Assert.True(SymphonyMain.TransferThreads.UnZipDownload(zip, down));
				Assert.Equal("picture", File.ReadAllText(Path.Combine(dest, "Pics", "p.txt")));
				Assert.Equal("inner", File.ReadAllText(Path.Combine(dest, "Pics", "in", "q.txt")));

				zip = null;
				con.BC_Download(down, ref zip);
				down.Cancel();
				// A cancelled unpack returns false and removes the Pics folder it was writing
				// into, while keep.txt beside it stays.
				Assert.False(SymphonyMain.TransferThreads.UnZipDownload(zip, down));
				Assert.False(Directory.Exists(Path.Combine(dest, "Pics")));
				Assert.Equal("mine", File.ReadAllText(Path.Combine(dest, "keep.txt")));
			}
		}

		[Fact]
		public void UploadBeyondTheFreeSpaceIsRefusedBeforeSending()
		{
			// A 1KB quota: 100 bytes fit, 4096 do not.
			using (StandInServer server = Serve.Start("--user", "ann:secret", "--quota", "1KB"))
			{
				MainForm form = Ui.SignIn(tab: 1);
				try
				{
					Assert.True(SymphonyMain.CheckEnoughQuota(null, 100, false, false));
					Assert.False(SymphonyMain.CheckEnoughQuota(null, 4096, false, false));
					string file = Write(TempDir(), "four.txt", new string('x', 4096));
					SymphonyMain.TransferThreads.QueueUpload(new LocalItem(new FileInfo(file), -1), "0", "ann", false);
					Ui.Wait(() => form.UploadsList.CountActiveAndWaiting() == 0);
					TransferDetails t = ((TransferItem)form.UploadsList.Items[0]).GetTransfer();
					// The over-quota upload fails with a message before any byte is sent.
					Assert.Equal(TransferStatus.Failed, t.status);
					Assert.Equal("Not enough quota for upload", t.message);
					Assert.Equal(0, t.bytesSent);
				}
				finally
				{
					Ui.SignOut();
				}
			}
		}

		[Fact]
		public void YesToAllReplacesTheRestOfTheBatchWithoutAsking()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				SymphonyConnection other = Other();
				string dir = TempDir();
				Upload(other, Write(dir, "b.txt", "old"), "0", false);
				MainForm form = Ui.SignIn(tab: 1);
				try
				{
					// The batch's first clash asks; below the answer Yes to All:
					TransferDetails first = new TransferDetails(Write(dir, "a.txt", "a"), "a.txt", "0", 1, false, TransferType.Briefcase);
					// Answering Yes to All on the batch's first clash must return true, and the
					// later clash in the same batch is then replaced without a question (no answer
					// is queued for one).
					Assert.True(form.BCOverwriteAnswer(BCaseOverwriteResponse.OverwriteAll, first));
					SymphonyMain.TransferThreads.QueueUpload(new LocalItem(new FileInfo(Write(dir, "B.TXT", "newer")), -1), "0", "ann", true);
					Ui.Wait(() => form.UploadsList.CountActiveAndWaiting() == 0);
					ProcessUpdates(form);
					// B.TXT and b.txt differ only in case, yet the server keeps a single /b.txt,
					// now 5 bytes long with the new text.
					Assert.Equal(5, Ui.Find<ListView>(form, "remoteListView").Items.Cast<BCItem>().Single(i => i._name == "b.txt")._size);
					Hashtable files = new Hashtable();
					Tree(other, files);
					Assert.Equal(new[] { "/b.txt" }, files.Keys.Cast<string>());
				}
				finally
				{
					Ui.SignOut();
				}
			}
		}

		[Fact]
		public void InputClosedWithoutOkCountsAsCancel()
		{
			InputForm input = new InputForm();
			input.Show();
			input.txtDescription.Text = "typed";
			// Pressing OK copies the typed text into description; closing the window without OK
			// sets description to null.
			input.btOK.PerformClick();
			Assert.Equal("typed", input.description);
			input.Show();
			input.Close();
			Assert.Null(input.description);
		}

		[Fact]
		public void CancelledFolderUploadStoresNothing()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				string dir = TempDir();
				Write(dir, "slow/a.txt", "a");
				string fifo = Path.Combine(dir, "slow", "pipe");
				// A named pipe inside the folder stalls the zip on read until something writes to
				// it; this relies on the mkfifo and sh commands being available.
				Process.Start("mkfifo", fifo).WaitForExit();
				MainForm form = Ui.SignIn(tab: 1);
				form.mainTabControl.SelectedTab = form.tabTransfers;
				try
				{
					SymphonyMain.TransferThreads.QueueUpload(new LocalItem(new DirectoryInfo(Path.Combine(dir, "slow")), -1), "0", "ann", false);
					TransferItem item = (TransferItem)form.UploadsList.Items[0];
					// the zip waits on the pipe: the upload is under way when it is cancelled
					Ui.Wait(() => item.GetTransfer().status == TransferStatus.Progressing);
					item.Selected = true;
					Ui.Find<Button>(form.tabTransfers, "btUploadsCancel").PerformClick();
					// Writing into the pipe lets the stalled zip go on, so the cancelled transfer
					// can end.
					Process.Start("sh", "-c 'echo pipe data > \"$0\"' " + fifo).WaitForExit();
					Ui.Wait(() => form.UploadsList.CountActiveAndWaiting() == 0);
					Assert.Equal(TransferStatus.Cancelled, item.GetTransfer().status);
					// Gives the server a moment for any late data, then checks that only the root
					// folder exists.
					Thread.Sleep(500);
					Assert.Single(Tree(Other(), null));
				}
				finally
				{
					Ui.SignOut();
				}
			}
		}

		[Fact]
		public void DownloadFetchesTheRowSelectedBeforeARefreshReReadTheListUnderItsFolderDialog()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				string src = TempDir();
				Upload(Other(), Write(src, "a.txt", "alpha"), "0", false);
				MainForm form = Ui.SignIn(tab: 1);
				string dest = TempDir();
				try
				{
					// a.txt uploaded again (Yes to the overwrite question) leaves the refresh tick a re-read of the
					// remote list with a new a.txt row; the tick runs only in the dialog
					Ui.Field<System.Windows.Forms.Timer>(form, "timerRefresh").Stop();
					form.localTreeView.selectPath(form.localTreeView.Nodes[0].Text + "\\/" + src.Replace("/", "\\"));
					// The folder dialog's OK leads to the overwrite question, whose Yes is queued
					// from inside the first answer.
					Ui.Answer(f => { Ui.Find<Button>(f, "btOK").PerformClick(); Ui.Answer(q => Ui.Find<Button>(q, "btYes").PerformClick()); });
					UploadByToolbar(form, "a.txt");
					Ui.Wait(() => form.updateQueue.Count > 0);
					ListView list = Ui.Find<ListView>(form, "remoteListView");
					list.Items[0].Selected = true;
					Ui.Call(list, "OnEnter", EventArgs.Empty);
					SymphonyMain.Prefs.SetString(PrefStrings.DefaultDownloadFolderPath, dest);
					// The refresh runs while the download folder dialog is open, replacing the
					// list rows before OK; the download must still fetch the row chosen
					// beforehand, and the selection ends up empty.
					Ui.Answer(f => { ProcessUpdates(form); Ui.Find<Button>(f, b => b.Text == "OK").PerformClick(); });
					Ui.FindMenu(form.Menu, "Actions", "Download").PerformClick();
					Assert.Empty(list.SelectedItems);
					Ui.Wait(() => File.Exists(Path.Combine(dest, "a.txt")));
					Assert.Equal("alpha", File.ReadAllText(Path.Combine(dest, "a.txt")));
				}
				finally
				{
					Ui.SignOut();
				}
			}
		}

		[Fact]
		public void DeleteOfAFolderRowTakesItFromListAndTreeThoughTheBriefcaseWasReReadDuringTheQuestion()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				Other().BC_CreateNewFolder("Docs", "0");
				MainForm form = Ui.SignIn(tab: 1);
				try
				{
					ListView list = Ui.Find<ListView>(form, "remoteListView");
					list.Items[0].Selected = true;
					Ui.Call(list, "OnEnter", EventArgs.Empty);
					// The briefcase is re-read while the delete question is open; the folder row
					// must still leave both the list and the tree.
					Ui.Answer(f => { Ui.Call(form, "RefreshRemote"); f.DialogResult = DialogResult.Yes; });
					Ui.FindMenu(list.ContextMenu, "Delete").PerformClick();
					Assert.Empty(list.Items);
					Assert.Empty(form.remoteTreeView.Nodes[0].Nodes);
				}
				finally
				{
					Ui.SignOut();
				}
			}
		}

		[Fact]
		public void RenameOfARowShowsTheNewNameThoughTheBriefcaseWasReReadDuringTheDialog()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				Other().BC_CreateNewFolder("Docs", "0");
				MainForm form = Ui.SignIn(tab: 1);
				try
				{
					ListView list = Ui.Find<ListView>(form, "remoteListView");
					list.Items[0].Selected = true;
					Ui.Call(list, "OnEnter", EventArgs.Empty);
					// Same order for rename: the re-read comes first, then the new name is entered
					// and confirmed.
					Ui.Answer(f => { Ui.Call(form, "RefreshRemote"); ((InputForm)f).txtDescription.Text = "Papers"; Ui.Find<Button>(f, "btOK").PerformClick(); });
					Ui.FindMenu(list.ContextMenu, "Rename").PerformClick();
					Assert.Equal(new[] { "Papers" }, Names(list));
				}
				finally
				{
					Ui.SignOut();
				}
			}
		}

		[Fact]
		public void ListContextMenuDeletesTheRowRightClickedAfterTheTreeHadTheFocus()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				SymphonyConnection other = Other();
				Upload(other, Write(TempDir(), "gamma.txt", "gamma"), other.BC_CreateNewFolder("Archive", "0").Message, false);
				MainForm form = Ui.SignIn(tab: 1);
				try
				{
					ListView list = Ui.Find<ListView>(form, "remoteListView");
					// The tree has the focus on Archive, then a list row is right-clicked; Delete
					// must act on that row, removing gamma.txt while Archive stays.
					form.remoteTreeView.SelectedNode = form.remoteTreeView.Nodes[0].Nodes[0];
					Ui.Call(form.remoteTreeView, "OnEnter", EventArgs.Empty);
					list.Items[0].Selected = true;
					Ui.OpenContextMenu(list, new Point(list.Items[0].Bounds.X + 2, list.Items[0].Bounds.Y + 2));
					Ui.Answer(f => f.DialogResult = DialogResult.Yes);
					Ui.FindMenu(list.ContextMenu, "Delete").PerformClick();
					Hashtable files = new Hashtable();
					Assert.True(Tree(other, files).ContainsKey("/Archive"));
					Assert.Empty(files);
				}
				finally
				{
					Ui.SignOut();
				}
			}
		}

		[Fact]
		public void OverwriteQuestionShowsItsFourButtonsWhole()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				string dir = TempDir();
				Upload(Other(), Write(dir, "b.txt", "old"), "0", false);
				MainForm form = Ui.SignIn(tab: 1);
				try
				{
					form.localTreeView.selectPath(form.localTreeView.Nodes[0].Text + "\\/" + dir.Replace("/", "\\"));
					Rectangle client = Rectangle.Empty;
					Rectangle[] buttons = null;
					// the folder dialog, then the overwrite question
					Ui.Answer(f =>
					{
						Ui.Find<Button>(f, "btOK").PerformClick();
						Ui.Answer(q =>
						{
							// Records the question's client area and every button's bounds before
							// cancelling it; all four buttons must lie wholly inside that area.
							client = q.ClientRectangle;
							buttons = q.Controls.OfType<Button>().Select(b => b.Bounds).ToArray();
							Ui.Find<Button>(q, "btCancel").PerformClick();
						});
					});
					UploadByToolbar(form, "b.txt");
					Assert.Equal(4, buttons.Length);
					Assert.All(buttons, b => Assert.True(client.Contains(b), b + " outside " + client));
				}
				finally
				{
					Ui.SignOut();
				}
			}
		}

		[Fact]
		public void UploadIntoAFolderDeletedBeforeTheRefreshTickLeavesTheTickWhole()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				string box = Other().BC_CreateNewFolder("Box", "0").Message;
				MainForm form = Ui.SignIn(tab: 1);
				try
				{
					// With the timer stopped, the upload's queued update is still pending when Box
					// is deleted.
					Ui.Field<System.Windows.Forms.Timer>(form, "timerRefresh").Stop();
					SymphonyMain.TransferThreads.QueueUpload(new LocalItem(new FileInfo(Write(TempDir(), "f.txt", "f")), -1), box, "Box", false);
					Ui.Wait(() => form.updateQueue.Count > 0);
					form.remoteTreeView.SelectedNode = form.remoteTreeView.Nodes[0].Nodes[0];
					Ui.Call(form.remoteTreeView, "OnEnter", EventArgs.Empty);
					Ui.Answer(f => f.DialogResult = DialogResult.Yes);
					Ui.FindMenu(form.remoteTreeView.ContextMenu, "Delete").PerformClick();
					// The tick must get through an update for a folder that no longer exists,
					// leave the tree without Box, and empty the queue.
					ProcessUpdates(form);
					Assert.Empty(form.remoteTreeView.Nodes[0].Nodes);
					Assert.Empty(form.updateQueue);
				}
				finally
				{
					Ui.SignOut();
				}
			}
		}

		[Fact]
		public void BriefcaseUsersPutTheSignedInUserFirstWhetherOrNotItsRootIsCached()
		{
			using (StandInServer server = Serve.Start("--user", "ann:secret"))
			{
				Ui.SignIn();
				try
				{
					UsersBcaseRoots roots = new UsersBcaseRoots();
					// Only the signed-in user at first; a user whose root is asked for later is
					// listed after ann.
					Assert.Equal(new[] { "ann" }, roots.GetUsers());
					roots.GetUserRoot("bob");
					Assert.Equal(new[] { "ann", "bob" }, roots.GetUsers());
				}
				finally
				{
					Ui.SignOut();
				}
			}
		}
	}
}
