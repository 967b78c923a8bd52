using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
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
			public readonly string Home = Path.Combine(Path.GetTempPath(), "lt" + Guid.NewGuid().ToString("N"));
			public readonly MainForm Form = SymphonyMain.MainForm;
			readonly string oldHome = Environment.GetEnvironmentVariable("HOME");
			readonly StandInServer server;

			public Session(bool signIn = true)
			{
				Directory.CreateDirectory(Path.Combine(Home, "Desktop"));
				Directory.CreateDirectory(Path.Combine(Home, "docs", "sub"));
				File.WriteAllBytes(Path.Combine(Home, "docs", "a.bin"), new byte[1500]);
				Environment.SetEnvironmentVariable("HOME", Home);
				if (!signIn)
					return;
				server = Serve.Start("--user", "ann:secret");
				Form.Show();
				SymphonyMain.SignIn("ann", "secret");
				Form.mainTabControl.SelectedIndex = 1;
			}

			public FolderTreeView Tree { get { return Form.localTreeView; } }

			public ListView List { get { return (ListView)Field("localListView"); } }

			public object Field(string name)
			{
				return typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(Form);
			}

			/// <summary>Selects the tree node of a folder under HOME, as clicking it does</summary>
			public TreeNode Open(string relative)
			{
				string path = Tree.Nodes[0].Text + "\\" + Path.GetFileName(Home) + (relative == "" ? "" : "\\" + relative.Replace("/", "\\"));
				Tree.selectPath(path);
				Assert.Equal(path, Tree.SelectedNode.FullPath);
				return Tree.SelectedNode;
			}

			public LocalItem Row(string text)
			{
				return List.Items.Cast<LocalItem>().Single(i => i.Text == text);
			}

			public string[] Rows()
			{
				return List.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
			}

			public void Click(string contextMenuText)
			{
				List.ContextMenu.MenuItems.Cast<MenuItem>().Single(m => m.Text == contextMenuText).PerformClick();
			}

			public void Dispose()
			{
				if (server != null)
				{
					Form.Menu.MenuItems.Cast<MenuItem>().SelectMany(m => m.MenuItems.Cast<MenuItem>()).Single(m => m.Text == "Sign out").PerformClick();
					server.Dispose();
				}
				Environment.SetEnvironmentVariable("HOME", oldHome);
				Directory.Delete(Home, true);
			}
		}

		/// <summary>Raises a control's event as the control itself does (OnXxx)</summary>
		static void Raise(Control control, string method, EventArgs e)
		{
			control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { e.GetType() }, null).Invoke(control, new object[] { e });
		}

		/// <summary>Drags data onto a point of a control: enter, over, drop</summary>
		static void Drop(Control target, System.Drawing.Point client, string format, object data)
		{
			System.Drawing.Point p = target.PointToScreen(client);
			DataObject obj = new DataObject(format, data);
			DragEventArgs e = new DragEventArgs(obj, 0, p.X, p.Y, DragDropEffects.All, DragDropEffects.None);
			Raise(target, "OnDragEnter", e);
			Raise(target, "OnDragOver", e);
			Raise(target, "OnDragDrop", e);
		}

		static System.Drawing.Point Centre(System.Drawing.Rectangle r)
		{
			return new System.Drawing.Point(r.X + r.Width / 2, r.Y + r.Height / 2);
		}

		[Fact]
		public void BrowseExpandsOpensListsWithSizesGoesUpAndHome()
		{
			using (Session s = new Session())
			{
				TreeNode home = s.Open("");
				TreeNode docs = home.Nodes.Cast<TreeNode>().Single(n => n.Text == "docs");
				Assert.Equal("DUMMYNODE", docs.Nodes[0].Tag);
				docs.Expand();
				Assert.Equal(new[] { "sub" }, docs.Nodes.Cast<TreeNode>().Select(n => n.Text));

				File.WriteAllBytes(Path.Combine(s.Home, "docs", "z.txt"), new byte[10]);
				s.Row("docs").Selected = true;
				Raise(s.List, "OnItemActivate", EventArgs.Empty);
				Assert.Same(docs, s.Tree.SelectedNode);
				Assert.Equal(new[] { "sub", "a.bin", "z.txt" }, s.Rows());

				// Details from the View menu, then sorted by the size column.
				MenuItem local = s.Form.Menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "&View").MenuItems[0].MenuItems.Cast<MenuItem>().Single(m => m.Text == "Local Computer");
				local.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Details").PerformClick();
				Assert.Equal(View.Details, s.List.View);
				Assert.Equal("1.5 KB", s.Row("a.bin").SubItems[1].Text);
				Assert.NotEqual("", s.Row("sub").SubItems[2].Text);
				Raise(s.List, "OnColumnClick", new ColumnClickEventArgs(1));
				Assert.Equal(new[] { "sub", "z.txt", "a.bin" }, s.Rows());
				s.Row("a.bin").Selected = true;
				s.Row("z.txt").Selected = true;
				Assert.StartsWith("2 item(s) selected", ((StatusBar)s.Field("statusBar1")).Panels[2].Text);

				s.Click("Up");
				Assert.Same(home, s.Tree.SelectedNode);
				ToolBar bar = (ToolBar)s.Field("localToolBar");
				Raise(bar, "OnButtonClick", new ToolBarButtonClickEventArgs((ToolBarButton)s.Field("localToolBarHome")));
				Assert.Same(s.Tree.Nodes[0], s.Tree.SelectedNode);

				// The file-system root listed on the desktop opens like a folder.
				s.Row("/").Selected = true;
				Raise(s.List, "OnItemActivate", EventArgs.Empty);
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
				Assert.True(s.List.LabelEdit);
				// Type the name into the label's edit box (Mono's, inside the list) and press Enter.
				object items = typeof(ListView).GetField("item_control", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(s.List);
				TextBox edit = (TextBox)items.GetType().GetField("edit_text_box", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(items);
				Assert.Equal("New Folder", edit.Text);
				edit.Text = "Reports";
				Raise(edit, "OnKeyDown", new KeyEventArgs(Keys.Return));

				Assert.False(s.List.LabelEdit);
				Assert.Equal(new[] { "sub", "Reports", "a.bin" }, s.Rows());
				Assert.Equal(new[] { "Reports", "sub" }, Directory.GetDirectories(Path.Combine(s.Home, "docs")).Select(Path.GetFileName).OrderBy(n => n));
				Assert.Equal(new[] { "Reports", "sub" }, s.Tree.SelectedNode.Nodes.Cast<TreeNode>().Select(n => n.Text));
			}
		}

		[Fact]
		public void RenameBelowTheDialogShowsTheNewNames()
		{
			using (Session s = new Session())
			{
				TreeNode docs = s.Open("docs");
				// What OK does for a listed file: move it in its folder, the row shows the name.
				LocalItem file = s.Row("a.bin");
				file._fileInfo.MoveTo(file._fileInfo.DirectoryName + "\\b.bin");
				file.Refresh();
				Assert.Equal("b.bin", file.Text);

				// And for a tree folder: move its disk folder, reread the parent.
				DirectoryNode sub = (DirectoryNode)docs.Nodes.Cast<TreeNode>().Single(n => n.Text == "sub");
				DirectoryInfo dir = new DirectoryInfo(sub.GetRealPath());
				dir.MoveTo(dir.Parent.FullName + "\\renamed");
				s.Tree.rereadNode(docs);
				DirectoryNode renamed = (DirectoryNode)docs.Nodes.Cast<TreeNode>().Single();
				Assert.Equal("renamed", renamed.Text);
				Assert.Equal(Path.Combine(s.Home, "docs", "renamed"), renamed.GetRealPath());
			}
		}

		[Fact]
		public void DeleteBelowTheQuestionRemovesFilesAndFolders()
		{
			using (Session s = new Session())
			{
				File.WriteAllText(Path.Combine(s.Home, "docs", "sub", "in.txt"), "x");
				TreeNode docs = s.Open("docs");
				Assert.True(s.Row("a.bin").Delete());
				Assert.True(s.Row("sub").Delete());
				s.Click("Refresh");
				Assert.Empty(s.Rows());
				Assert.Empty(docs.Nodes);
				Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(s.Home, "docs")));

				// A tree folder goes as LocalDelete sends it. (A root is refused by its kind,
				// LocalVolumeType, checked below; deleting "/" is not tried here.)
				TreeNode home = s.Open("");
				DirectoryNode node = (DirectoryNode)home.Nodes.Cast<TreeNode>().Single(n => n.Text == "docs");
				Assert.True(new LocalItem(new DirectoryInfo(node.GetRealPath()), 0).Delete());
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
				Assert.True(File.Exists(Path.Combine(s.Home, "docs", "sub", "a.bin")));
				Assert.Equal(new[] { "sub" }, s.Rows());

				// A file from the file manager onto the list's empty part.
				Drop(s.List, new System.Drawing.Point(s.List.ClientSize.Width - 2, s.List.ClientSize.Height - 2), DataFormats.FileDrop, new string[] { outside });
				Assert.True(File.Exists(Path.Combine(s.Home, "docs", "dropped.txt")));
				Assert.Contains("dropped.txt", s.Rows());

				// A tree folder onto another tree folder: the list no longer shows it.
				TreeNode target = docs.Parent.Nodes.Cast<TreeNode>().Single(n => n.Text == "Desktop");
				DirectoryNode sub = (DirectoryNode)docs.Nodes.Cast<TreeNode>().Single(n => n.Text == "sub");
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
				Drop(s.List, new System.Drawing.Point(s.List.ClientSize.Width - 2, s.List.ClientSize.Height - 2), typeof(LocalItem[]).ToString(), new LocalItem[] { s.Row("a.bin"), s.Row("sub") });
				Assert.Equal(new[] { "sub", "a.bin" }, s.Rows());
				Assert.True(File.Exists(Path.Combine(s.Home, "docs", "a.bin")));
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
				s.Click("Refresh");
				Assert.Empty(s.Rows());
				Assert.Equal(Cursors.Default, s.Form.Cursor);
				Assert.Equal("", s.Form.symphonyStatusBar.Panels[2].Text);
			}
		}

		[Fact]
		public void RereadingTheRootKeepsTheDesktopImageAndEachNodeOnItsOwnIcons()
		{
			using (Session s = new Session(false))
			using (FolderTreeView tree = new FolderTreeView())
			{
				tree.InitFolderTreeView();
				tree.Nodes[0].Nodes[0].Expand();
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
		public void LocalItemKindsAndSizes()
		{
			using (Session s = new Session(false))
			{
				string docs = Path.Combine(s.Home, "docs");
				File.WriteAllBytes(Path.Combine(docs, "sub", "b.bin"), new byte[300]);
				LocalItem file = new LocalItem(new FileInfo(Path.Combine(docs, "a.bin")), 0);
				LocalItem folder = new LocalItem(new DirectoryInfo(docs), 0);
				Shell32.FolderItem rootItem = new Shell32.ShellClass().NameSpace(0).Items().Cast<Shell32.FolderItem>().Single(i => i.Path == "/");
				LocalItem root = new LocalItem(rootItem, 0);

				Assert.Equal(LocalItemType.LocalFileType, file._itemType);
				Assert.Equal(1500, file._size);
				Assert.Equal("1.5 KB", file.SubItems[1].Text);
				Assert.Equal(LocalItemType.LocalFolderType, folder._itemType);
				Assert.Equal("", folder.SubItems[1].Text);
				Assert.Equal(LocalItemType.LocalVolumeType, root._itemType);
				Assert.Equal("/", root.Text);
				Assert.Equal(1800, LocalItem.GetLocalItemsTotalSize(new LocalItem[] { folder }));
				Assert.Equal(3300, LocalItem.GetLocalItemsTotalSize(new LocalItem[] { folder, file }));
			}
		}

		[Fact]
		public void GetRealPathOnlyForAFolderStillOnDisk()
		{
			using (Session s = new Session(false))
			{
				Shell32.FolderItem docs = new Shell32.ShellClass().NameSpace(s.Home).Items().Cast<Shell32.FolderItem>().Single(i => i.Name == "docs");
				DirectoryNode node = new DirectoryNode();
				node.Tag = docs;
				Assert.Equal(Path.Combine(s.Home, "docs"), node.GetRealPath());
				Directory.Delete(Path.Combine(s.Home, "docs"), true);
				Assert.Null(node.GetRealPath());
				node.Tag = "DUMMYNODE";
				Assert.Null(node.GetRealPath());
			}
		}

		[Fact]
		public void ListComparerPutsFoldersBeforeFilesAscending()
		{
			using (Session s = new Session(false))
			{
				string docs = Path.Combine(s.Home, "docs");
				File.WriteAllBytes(Path.Combine(docs, "0.bin"), new byte[10]);
				LocalItem big = new LocalItem(new FileInfo(Path.Combine(docs, "a.bin")), 0);
				LocalItem small = new LocalItem(new FileInfo(Path.Combine(docs, "0.bin")), 0);
				LocalItem folder = new LocalItem(new DirectoryInfo(Path.Combine(docs, "sub")), 0);
				Type type = typeof(MainForm).Assembly.GetType("elritor.LocalListViewItemComparer");
				Func<int, SortOrder, string[]> sorted = (column, order) =>
				{
					LocalItem[] items = { big, small, folder };
					Array.Sort(items, (IComparer)Activator.CreateInstance(type, column, order));
					return items.Select(i => i.Text).ToArray();
				};
				Assert.Equal(new[] { "sub", "0.bin", "a.bin" }, sorted(0, SortOrder.Ascending));
				Assert.Equal(new[] { "sub", "0.bin", "a.bin" }, sorted(1, SortOrder.Ascending));
			}
		}
	}
}
