/*
 * Tests the local-computer side of the Briefcase tab: a folder tree and a list view over a
 * temporary HOME. The test checks the list rows, the tree nodes and the files on disk. Session
 * builds the folders, points HOME at them and signs in on tab 1. Its helpers select a folder's
 * tree node, find list rows, right-click tree nodes and click the list's context menu items. Drop
 * imitates a drag by sending the same DragEventArgs through the enter, over and drop handlers.
 * Tests that show a dialog answer it beforehand through Ui.Answer and check the outcome on both
 * screen and disk.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using elritor;
using ServerStandIn;
using Xunit;

namespace Client.Tests
{
	/// <summary>
	/// The left half of the Briefcase tab: browsing, New Folder, Rename, Delete and Move on this
	/// computer, on a temporary home folder
	/// </summary>
	public class LocalTests
	{
		/// <summary>
		/// A temporary HOME (Desktop, docs/sub, docs/a.bin of 1500 bytes) and ann signed in on
		/// the Briefcase tab; signs out and puts HOME back when disposed
		/// </summary>
		sealed class Session : IDisposable
		{
			/// <summary>
			/// A GUID in "N" format (32 hex digits, no hyphens) gives each session its own folder
			/// under the temp path.
			/// </summary>
			public readonly string Home = Path.Combine(Path.GetTempPath(), "lt" + Guid.NewGuid().ToString("N"));
			/// <summary>
			/// The shared main form, used by every session.
			/// </summary>
			public readonly MainForm Form = SymphonyMain.MainForm;
			/// <summary>
			/// The HOME value saved here is put back by Dispose.
			/// </summary>
			readonly string oldHome = Environment.GetEnvironmentVariable("HOME");
			readonly StandInServer server;

			public Session(bool signIn = true)
			{
				Directory.CreateDirectory(Path.Combine(Home, "Desktop"));
				Directory.CreateDirectory(Path.Combine(Home, "docs", "sub"));
				File.WriteAllBytes(Path.Combine(Home, "docs", "a.bin"), new byte[1500]);
				// HOME is switched before signing in.
				Environment.SetEnvironmentVariable("HOME", Home);
				// Without sign-in only the folders and HOME are set up, and Dispose then skips
				// signing out.
				if (!signIn)
					return;
				server = Serve.Start("--user", "ann:secret");
				Ui.SignIn(tab: 1);
			}

			public FolderTreeView Tree { get { return Form.localTreeView; } }

			public ListView List { get { return Ui.Field<ListView>(Form, "localListView"); } }

			/// <summary>Selects the tree node of a folder under HOME, as clicking it does</summary>
			public TreeNode Open(string relative)
			{
				// Tree paths use backslashes, with the home folder under the first node:
				// "docs/sub" becomes first node, then home folder, then docs\sub; "" selects the
				// home folder itself.
				string path = Tree.Nodes[0].Text + "\\" + Path.GetFileName(Home) + (relative == "" ? "" : "\\" + relative.Replace("/", "\\"));
				Tree.selectPath(path);
				// Fails at once if selectPath did not reach the asked folder.
				Assert.Equal(path, Tree.SelectedNode.FullPath);
				return Tree.SelectedNode;
			}

			public LocalItem Row(string text)
			{
				// Single throws if no row, or more than one row, has this text.
				return List.Items.Cast<LocalItem>().Single(i => i.Text == text);
			}

			public string[] Rows()
			{
				return List.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
			}

			/// <summary>Right-clicks a tree node, which focuses the tree and opens its context menu there</summary>
			public void RightClick(TreeNode node)
			{
				// EnsureVisible makes the node's Bounds lie inside the tree before the click point
				// is taken from them.
				node.EnsureVisible();
				Ui.Call(Tree, "OnEnter", EventArgs.Empty);
				// A right button press 2 pixels inside the node's top-left corner.
				Ui.Call(Tree, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, node.Bounds.X + 2, node.Bounds.Y + 2, 0));
			}

			public void Click(string contextMenuText)
			{
				// Single throws if the menu has no item, or several items, with this text.
				List.ContextMenu.MenuItems.Cast<MenuItem>().Single(m => m.Text == contextMenuText).PerformClick();
			}

			public void Dispose()
			{
				// The server exists only for sessions that signed in.
				if (server != null)
				{
					Ui.SignOut();
					server.Dispose();
				}
				Environment.SetEnvironmentVariable("HOME", oldHome);
				// Deleting recursively removes everything the test created or moved under HOME.
				Directory.Delete(Home, true);
			}
		}

		/// <summary>Drags data onto a point of a control: enter, over, drop</summary>
		static void Drop(Control target, System.Drawing.Point client, string format, object data)
		{
			// DragEventArgs carries screen coordinates, so the client point is converted first.
			System.Drawing.Point p = target.PointToScreen(client);
			DataObject obj = new DataObject(format, data);
			// The same args object goes through all three calls, so the effect set while entering
			// and hovering is still there at the drop.
			DragEventArgs e = new DragEventArgs(obj, 0, p.X, p.Y, DragDropEffects.All, DragDropEffects.None);
			Ui.Call(target, "OnDragEnter", e);
			Ui.Call(target, "OnDragOver", e);
			Ui.Call(target, "OnDragDrop", e);
		}

		static System.Drawing.Point Centre(System.Drawing.Rectangle r)
		{
			// Integer division: a 101 by 20 rectangle at 0,0 gives 50,10.
			return new System.Drawing.Point(r.X + r.Width / 2, r.Y + r.Height / 2);
		}

		[Fact]
		public void BrowseExpandsOpensListsWithSizesGoesUpAndHome()
		{
			using (Session s = new Session())
			{
				TreeNode home = s.Open("");
				TreeNode docs = home.Nodes.Cast<TreeNode>().Single(n => n.Text == "docs");
				// An unexpanded folder holds a placeholder child tagged "DUMMYNODE" until it is
				// expanded and read.
				Assert.Equal("DUMMYNODE", docs.Nodes[0].Tag);
				docs.Expand();
				Assert.Equal(new[] { "sub" }, docs.Nodes.Cast<TreeNode>().Select(n => n.Text));

				// The file is written after the list was read, so it appears only if opening the
				// folder reads the disk again.
				File.WriteAllBytes(Path.Combine(s.Home, "docs", "z.txt"), new byte[10]);
				s.Row("docs").Selected = true;
				Ui.Call(s.List, "OnItemActivate", EventArgs.Empty);
				Assert.Same(docs, s.Tree.SelectedNode);
				// Folders are listed before files.
				Assert.Equal(new[] { "sub", "a.bin", "z.txt" }, s.Rows());

				// Details from the View menu, then sorted by the size column.
				Ui.FindMenu(s.Form.Menu, "Local Computer", "Details").PerformClick();
				Assert.Equal(View.Details, s.List.View);
				// 1500 bytes are shown as "1.5 KB".
				Assert.Equal("1.5 KB", s.Row("a.bin").SubItems[1].Text);
				Assert.NotEqual("", s.Row("sub").SubItems[2].Text);
				Ui.Call(s.List, "OnColumnClick", new ColumnClickEventArgs(1));
				// Sorting by size keeps the folder first, then z.txt (10 bytes) before a.bin (1500
				// bytes).
				Assert.Equal(new[] { "sub", "z.txt", "a.bin" }, s.Rows());
				s.Row("a.bin").Selected = true;
				s.Row("z.txt").Selected = true;
				Assert.StartsWith("2 item(s) selected", Ui.Field<StatusBar>(s.Form, "statusBar1").Panels[2].Text);

				s.Click("Up");
				Assert.Same(home, s.Tree.SelectedNode);
				// The Home toolbar button selects the tree's first node.
				Ui.Call(Ui.Field<ToolBar>(s.Form, "localToolBar"), "OnButtonClick", new ToolBarButtonClickEventArgs(Ui.Field<ToolBarButton>(s.Form, "localToolBarHome")));
				Assert.Same(s.Tree.Nodes[0], s.Tree.SelectedNode);

				// The file-system root listed on the desktop opens like a folder.
				s.Row("/").Selected = true;
				Ui.Call(s.List, "OnItemActivate", EventArgs.Empty);
				Assert.Equal("/", s.Tree.SelectedNode.Text);
				Assert.Contains("tmp", s.Rows());
			}
		}

		[Fact]
		public void NewFolderIsRenamedByItsLabelEdit()
		{
			using (Session s = new Session())
			{
				s.Open("docs");
				s.Click("New Folder");
				// New Folder adds a row and starts editing its label.
				Assert.True(s.List.LabelEdit);
				Ui.EditLabel(s.List, "Reports");

				Assert.False(s.List.LabelEdit);
				// After the edit, label editing is off and the renamed folder sits among the
				// folders, before the files.
				Assert.Equal(new[] { "sub", "Reports", "a.bin" }, s.Rows());
				Assert.Equal(new[] { "Reports", "sub" }, Directory.GetDirectories(Path.Combine(s.Home, "docs")).Select(Path.GetFileName).OrderBy(n => n));
				Assert.Equal(new[] { "Reports", "sub" }, s.Tree.SelectedNode.Nodes.Cast<TreeNode>().Select(n => n.Text));
			}
		}

		[Fact]
		public void NewFolderInAListSortedByNameIsTheOneRenamed()
		{
			using (Session s = new Session())
			{
				s.Open("docs");
				Ui.FindMenu(s.Form.Menu, "Local Computer", "Details").PerformClick();
				// The list is sorted by name before the new folder is added, so the new row's
				// place in the list changes.
				Ui.Call(s.List, "OnColumnClick", new ColumnClickEventArgs(0));
				s.Click("New Folder");
				Ui.EditLabel(s.List, "Budget");
				Ui.FindMenu(s.Form.Menu, "Local Computer", "Icons").PerformClick();
				// Only "Budget" and "sub" exist, so the edit renamed the new folder and left no
				// default-named folder behind.
				Assert.Equal(new[] { "Budget", "sub" }, Directory.GetDirectories(Path.Combine(s.Home, "docs")).Select(Path.GetFileName).OrderBy(n => n));
			}
		}

		[Fact]
		public void ListContextMenuRenamesTheRowRightClickedAfterTheTreeHadTheFocus()
		{
			using (Session s = new Session())
			{
				TreeNode docs = s.Open("docs");
				// The right click gives the tree the focus and selects sub in it.
				s.RightClick(docs.Nodes.Cast<TreeNode>().Single(n => n.Text == "sub"));
				s.Row("a.bin").Selected = true;
				// Opening the list's context menu over a.bin must make Rename act on that row, not
				// on the tree's sub.
				Ui.OpenContextMenu(s.List, Centre(s.Row("a.bin").Bounds));
				Ui.Answer(f => { ((InputForm)f).txtDescription.Text = "b.bin"; Ui.Find<Button>(f, "btOK").PerformClick(); });
				s.Click("Rename");
				Assert.Equal(new[] { "b.bin", "sub" }, Directory.GetFileSystemEntries(Path.Combine(s.Home, "docs")).Select(Path.GetFileName).OrderBy(n => n));
			}
		}

		[Fact]
		public void RenameThroughTheContextMenuShowsTheNewName()
		{
			using (Session s = new Session())
			{
				TreeNode home = s.Open("");
				s.RightClick(home.Nodes.Cast<TreeNode>().Single(n => n.Text == "docs"));
				Ui.Answer(f => { ((InputForm)f).txtDescription.Text = "renamed"; Ui.Find<Button>(f, "btOK").PerformClick(); });
				s.Click("Rename");
				// The tree node and the list row both show the new name, and the folder's contents
				// moved with it.
				Assert.Equal(new[] { "Desktop", "renamed" }, home.Nodes.Cast<TreeNode>().Select(n => n.Text));
				Assert.Equal(new[] { "Desktop", "renamed" }, s.Rows());
				Assert.True(File.Exists(Path.Combine(s.Home, "renamed", "a.bin")));
			}
		}

		[Fact]
		public void FolderRenamedInTheListOpensByDoubleClick()
		{
			using (Session s = new Session())
			{
				TreeNode docs = s.Open("docs");
				s.Row("sub").Selected = true;
				Ui.Call(s.List, "OnEnter", EventArgs.Empty);
				Ui.Answer(f => { ((InputForm)f).txtDescription.Text = "sub2"; Ui.Find<Button>(f, "btOK").PerformClick(); });
				s.Click("Rename");
				// The row points at the tree's new node, which a later Delete removes too.
				Assert.Same(docs, ((TreeNode)s.Row("sub2").Tag).Parent);

				s.Row("sub2").Selected = true;
				Ui.Call(s.List, "OnItemActivate", EventArgs.Empty);
				Assert.Equal("sub2", s.Tree.SelectedNode.Text);
			}
		}

		[Fact]
		public void DeleteOfSeveralRowsActsOnThemThoughTheListWasReReadDuringTheQuestion()
		{
			using (Session s = new Session())
			{
				File.WriteAllText(Path.Combine(s.Home, "docs", "m.txt"), "x");
				s.Open("docs");
				s.Row("a.bin").Selected = true;
				s.Row("m.txt").Selected = true;
				Ui.Call(s.List, "OnEnter", EventArgs.Empty);
				// During the question the list is read again, so the rows that were selected are
				// replaced by new objects.
				Ui.Answer(f => { Ui.Call(s.Form, "RefreshLocal"); f.DialogResult = DialogResult.Yes; });
				s.Click("Delete");
				Assert.Equal(new[] { "sub" }, s.Rows());
				// Both files are deleted, so the choice made before the question is what the
				// deletion acts on.
				Assert.Equal(new[] { "sub" }, Directory.GetFileSystemEntries(Path.Combine(s.Home, "docs")).Select(Path.GetFileName));
			}
		}

		[Fact]
		public void DeleteThroughTheContextMenuRemovesFilesAndFolders()
		{
			using (Session s = new Session())
			{
				// A file inside sub shows that a folder is deleted with its contents.
				File.WriteAllText(Path.Combine(s.Home, "docs", "sub", "in.txt"), "x");
				TreeNode docs = s.Open("docs");
				s.Row("a.bin").Selected = true;
				s.Row("sub").Selected = true;
				Ui.Call(s.List, "OnEnter", EventArgs.Empty);
				Ui.Answer(f => f.DialogResult = DialogResult.Yes);
				s.Click("Delete");
				Assert.Empty(s.Rows());
				// The tree node of the deleted folder goes too.
				Assert.Empty(docs.Nodes);
				Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(s.Home, "docs")));

				TreeNode home = s.Open("");
				// Right-clicking the docs node makes Delete act on the tree's folder.
				s.RightClick(docs);
				Ui.Answer(f => f.DialogResult = DialogResult.Yes);
				s.Click("Delete");
				Assert.Equal(new[] { "Desktop" }, home.Nodes.Cast<TreeNode>().Select(n => n.Text));
				Assert.False(Directory.Exists(Path.Combine(s.Home, "docs")));
			}
		}

		[Fact]
		public void MoveByDraggingOntoListAndTreeFolders()
		{
			using (Session s = new Session())
			{
				string outside = Path.Combine(s.Home, "Desktop", "dropped.txt");
				File.WriteAllText(outside, "x");
				TreeNode docs = s.Open("docs");

				// Listed file onto a listed folder.
				Drop(s.List, Centre(s.Row("sub").Bounds), typeof(LocalItem[]).ToString(), new LocalItem[] { s.Row("a.bin") });
				// Dropping a row onto a folder row moves the file into that folder.
				Assert.True(File.Exists(Path.Combine(s.Home, "docs", "sub", "a.bin")));
				Assert.Equal(new[] { "sub" }, s.Rows());

				// A file from the file manager onto the list's empty part.
				Drop(s.List, new System.Drawing.Point(s.List.ClientSize.Width - 2, s.List.ClientSize.Height - 2), DataFormats.FileDrop, new string[] { outside });
				Assert.True(File.Exists(Path.Combine(s.Home, "docs", "dropped.txt")));
				Assert.Contains("dropped.txt", s.Rows());

				// A tree folder onto another tree folder: the list no longer shows it.
				TreeNode target = docs.Parent.Nodes.Cast<TreeNode>().Single(n => n.Text == "Desktop");
				DirectoryNode sub = (DirectoryNode)docs.Nodes.Cast<TreeNode>().Single(n => n.Text == "sub");
				// A tree node dropped onto another node moves the whole folder, so the list of
				// docs loses sub.
				Drop(s.Tree, Centre(target.Bounds), typeof(DirectoryNode).ToString(), sub);
				Assert.True(File.Exists(Path.Combine(s.Home, "Desktop", "sub", "a.bin")));
				Assert.Equal(new[] { "dropped.txt" }, s.Rows());
			}
		}

		[Fact]
		public void DropOntoTheItemsOwnFolderMovesNothing()
		{
			using (Session s = new Session())
			{
				s.Open("docs");
				// The list's empty part means docs itself, where both items already are.
				Drop(s.List, new System.Drawing.Point(s.List.ClientSize.Width - 2, s.List.ClientSize.Height - 2), typeof(LocalItem[]).ToString(), new LocalItem[] { s.Row("a.bin"), s.Row("sub") });
				Assert.Equal(new[] { "sub", "a.bin" }, s.Rows());
				Assert.True(File.Exists(Path.Combine(s.Home, "docs", "a.bin")));
				// The wait cursor is put back even when nothing moves.
				Assert.Equal(Cursors.Default, s.Form.Cursor);
			}
		}

		[Fact]
		public void RefreshOfAFolderGoneFromDiskEndsTheWaitAndStatus()
		{
			using (Session s = new Session())
			{
				s.Open("docs/sub");
				Directory.Delete(Path.Combine(s.Home, "docs", "sub"));
				// Refreshing a folder that no longer exists empties the list and resets the cursor
				// and status text.
				s.Click("Refresh");
				Assert.Empty(s.Rows());
				Assert.Equal(Cursors.Default, s.Form.Cursor);
				Assert.Equal("", s.Form.symphonyStatusBar.Panels[2].Text);
			}
		}

		[Fact]
		public void RereadingTheRootKeepsTheDesktopImageAndEachNodeOnItsOwnIcons()
		{
			// HOME only, without sign-in; the tree is built on its own.
			using (Session s = new Session(false))
			using (FolderTreeView tree = new FolderTreeView())
			{
				tree.InitFolderTreeView();
				tree.Nodes[0].Nodes[0].Expand();
				// The root is read again both by node and with null.
				tree.rereadNode(tree.Nodes[0]);
				tree.rereadNode(null);

				ImageList.ImageCollection images = tree.ImageList.Images;
				TreeNode root = tree.Nodes[0];
				Assert.Equal("Desktop", root.Text);
				Assert.NotEmpty(root.Nodes);
				foreach (TreeNode node in root.Nodes)
				{
					// After the desktop, closed and open folder images at 0-2, its own pair.
					Assert.InRange(node.ImageIndex, 3, images.Count - 2);
					Assert.Equal(node.ImageIndex + 1, node.SelectedImageIndex);
				}
			}
		}

		[Fact]
		public void MoveOfItemsWhoseNameTheFolderHoldsIsReportedAndTheRestMove()
		{
			using (Session s = new Session())
			{
				// sub already holds a one-byte a.bin, so moving the 1500-byte a.bin there
				// collides.
				File.WriteAllText(Path.Combine(s.Home, "docs", "sub", "a.bin"), "x");
				File.WriteAllText(Path.Combine(s.Home, "docs", "m.txt"), "m");
				TreeNode sub = s.Open("docs").Nodes.Cast<TreeNode>().Single(n => n.Text == "sub");
				sub.EnsureVisible();
				string shown = null;
				// Onto the tree's folder, then onto the list's row of it.
				Ui.Answer(f => { shown = f.Text; f.DialogResult = DialogResult.OK; });
				Drop(s.Tree, Centre(sub.Bounds), typeof(LocalItem[]).ToString(), new LocalItem[] { s.Row("a.bin"), s.Row("m.txt") });
				// The collision is reported in a dialog titled "Can't move item", while m.txt
				// still moves.
				Assert.Equal("Can't move item", shown);
				Assert.True(File.Exists(Path.Combine(s.Home, "docs", "sub", "m.txt")));
				Assert.Equal(Cursors.Default, s.Form.Cursor);
				shown = null;
				Ui.Answer(f => { shown = f.Text; f.DialogResult = DialogResult.OK; });
				Drop(s.List, Centre(s.Row("sub").Bounds), typeof(LocalItem[]).ToString(), new LocalItem[] { s.Row("a.bin") });
				Assert.Equal("Can't move item", shown);
				// The original 1500-byte a.bin stays in docs; the one in sub is the one-byte file.
				Assert.Equal(1500, new FileInfo(Path.Combine(s.Home, "docs", "a.bin")).Length);
			}
		}
	}
}
