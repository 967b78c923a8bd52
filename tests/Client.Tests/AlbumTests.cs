/*
 * Drives the client's album features end to end against a server started for each test with two
 * accounts: the Album tab's menus, lists and drag-and-drop handlers, the upload and download
 * queues, the viewers and the permission form, then the AlbumFunctions calls beneath them. xUnit
 * makes a new instance per test, so each test gets its own temp folder and server, and Dispose
 * tears both down. Helpers write pictures to disk, create albums on the server, sign in through
 * the UI and pump the message loop. Handlers and menu actions are called by name through Ui.Call,
 * so no real mouse or keyboard input is needed. State shared through SymphonyMain, such as the
 * connection and album lists, is reset in Dispose or at the end of tests that bypass the UI.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using elritor;
using ServerStandIn;
using Xunit;

namespace Client.Tests
{
	/// <summary>
	/// Album jobs through the Album tab against the server stand-in, then the rules they rest on
	/// </summary>
	public class AlbumTests : IDisposable
	{
		/// <summary>
		/// A unique folder under the temp path, so pictures and downloads of one test never meet
		/// another's; Dispose deletes it with its contents.
		/// </summary>
		readonly string dir = Path.Combine(Path.GetTempPath(), "albumtests-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Each test gets a new server holding the two accounts given as user:password pairs;
		/// albums made in one test are gone in the next.
		/// </summary>
		readonly StandInServer server = Serve.Start("--user", "ann:secret", "--user", "bob:pw");
		/// <summary>
		/// Every server call in the tests goes through this one AlbumFunctions object on
		/// SymphonyMain.
		/// </summary>
		readonly AlbumFunctions f = SymphonyMain.AlbumFunctions;

		public AlbumTests()
		{
			Directory.CreateDirectory(dir);
		}

		/// <summary>
		/// SymphonyMain is static and outlives the test, so the session must be ended here or the
		/// next test would start signed in.
		/// </summary>
		public void Dispose()
		{
			MainForm form = SymphonyMain.MainForm;
			// The UI sign-out runs only when a session exists and the main form has its menu;
			// tests that signed in through the connection alone skip it.
			if (SymphonyMain.Connection.sid != null && form.Menu != null)
				Ui.SignOut();
			// Clearing sid covers sign-ins made through the connection without the UI.
			SymphonyMain.Connection.sid = null;
			server.Dispose();
			Directory.Delete(dir, true);
		}

		/// <summary>
		/// Writes a solid-colour picture of the given size into the test folder and returns its
		/// path; later tests compare sizes and titles against these files.
		/// </summary>
		string Picture(string name, int width, int height)
		{
			string path = Path.Combine(dir, name);
			using (Bitmap b = new Bitmap(width, height))
			{
				using (Graphics g = Graphics.FromImage(b))
				{
					// The colour comes from the name's hash, and OR-ing in the top byte sets alpha
					// to 255, so every picture is opaque.
					g.Clear(Color.FromArgb(name.GetHashCode() | unchecked((int)0xFF000000)));
				}
				// A name ending in .png is saved as PNG and any other as JPEG, so the extension
				// matches the content the server sees.
				b.Save(path, name.EndsWith(".png") ? ImageFormat.Png : ImageFormat.Jpeg);
			}
			return path;
		}

		/// <summary>Signs in through the sign-in panel and opens the Album tab; the panel's
		/// refresh timer, which shows uploaded photos, ticks faster than its 5 seconds</summary>
		AlbumPanel SignIn(string user, string password)
		{
			MainForm form = Ui.SignIn(user, password, 2);
			// 100 ms instead of the default lets uploaded photos show in the lists within a short
			// wait.
			Ui.Field<System.Windows.Forms.Timer>(form.albumPanel1, "refreshTimer").Interval = 100;
			// Pumps messages so the new interval and the tab switch take effect before the caller
			// touches the panel.
			Application.DoEvents();
			return form.albumPanel1;
		}

		/// <summary>An album of the signed-in user made on the server, with pages titled as given</summary>
		AlbumData NewAlbum(string title, params string[] pages)
		{
			// Album_CreateNewAlbum returns an object whose Tag is the new AlbumData; the tests
			// read the album from there.
			AlbumData album = (AlbumData)f.Album_CreateNewAlbum(title, "").Tag;
			// Owner is filled from the connection's user name here rather than taken from the
			// reply.
			album.Owner = SymphonyMain.Connection.username;
			foreach (string page in pages)
				f.Album_CreateNewPage(album, page, "");
			return album;
		}

		/// <summary>Uploads through the upload queue and waits until the page holds the photos</summary>
		void Upload(AlbumPage page, params string[] files)
		{
			// The target count is taken before queuing, because the transfer threads add to Photos
			// while the loop still runs.
			int count = page.Photos.Count + files.Length;
			foreach (string file in files)
				SymphonyMain.TransferThreads.QueueAlbumUpload(file, page);
			Ui.Wait(() => page.Photos.Count == count);
		}

		/// <summary>
		/// Selects exactly one item by index and clears the rest, then pumps messages so the
		/// panel's selection handlers run.
		/// </summary>
		static void Select(ListView list, int index)
		{
			foreach (ListViewItem item in list.Items)
				item.Selected = item.Index == index;
			Application.DoEvents();
		}

		/// <summary>Makes ann's album Trip, signs in and opens its first page in the album tab</summary>
		AlbumPanel OpenTripsFirstPage()
		{
			// The album is made through the connection before the UI sign-in, so the panel's album
			// list already holds it when it opens.
			SymphonyMain.Connection.SignIn("ann", "secret", null, null);
			NewAlbum("Trip");
			AlbumPanel panel = SignIn("ann", "secret");
			Select(Ui.Field<ListView>(panel, "albumList"), 0);
			Select(Ui.Field<ListView>(panel, "pageList"), 0);
			return panel;
		}

		/// <summary>Ends the label edit that New Album or New Page began, as a click elsewhere does</summary>
		static void EndEdit(Control elsewhere)
		{
			// Moving focus ends the label edit. The five rounds of pumping with 50 ms sleeps,
			// about 250 ms in all, let the rename commit before the next step.
			elsewhere.Focus();
			for (int i = 0; i < 5; i++)
			{
				Application.DoEvents();
				Thread.Sleep(50);
			}
		}

		/// <summary>
		/// Builds the DragEventArgs for dropping an object on a control. The data is stored under
		/// the full type name of the object, and the client-relative point is turned into screen
		/// coordinates as drag events carry them.
		/// </summary>
		static DragEventArgs Drop(object data, int keyState, Control target, Point at)
		{
			Point p = target.PointToScreen(at);
			// keyState is passed through: callers use 0 for a plain drop and 8, the Ctrl bit, for
			// a drop with Ctrl held. The effects allowed are All and the current one is Move.
			return new DragEventArgs(new DataObject(data.GetType().ToString(), data), keyState, p.X, p.Y, DragDropEffects.All, DragDropEffects.Move);
		}

		/// <summary>
		/// A point 10 px in from the item's left edge at half its height, inside the item for the
		/// list's hit test.
		/// </summary>
		static Point Middle(ListViewItem item)
		{
			return new Point(item.Bounds.X + 10, item.Bounds.Y + item.Bounds.Height / 2);
		}

		string[] Titles(AlbumPage page)
		{
			// The page is read again from the server first, so the titles show the server's order
			// and not only local changes.
			f.Album_ReadPage(page);
			return page.Photos.Cast<AlbumPhoto>().Select(p => p.title).ToArray();
		}

		[Fact]
		public void BrowseShowsPagesPhotosThumbnailsAndViews()
		{
			SymphonyMain.Connection.SignIn("ann", "secret", null, null);
			AlbumData made = NewAlbum("Trip", "Beach");
			// Pages[1] is the added page "Beach", since Pages[0] is the default "Page 1".
			f.Album_UpdatePage((AlbumPage)made.Pages[1], "Beach", "Sand and sea");
			AlbumPanel panel = SignIn("ann", "secret");
			ListView albums = Ui.Field<ListView>(panel, "albumList"), pages = Ui.Field<ListView>(panel, "pageList");
			Select(albums, 0);
			Assert.Equal("Trip", Ui.Field<AlbumDescTitlePanel>(panel, "albumDetails").Title);
			Assert.Equal(new[] { "Page 1", "Beach" }, pages.Items.Cast<ListViewItem>().Select(i => i.Text));
			Select(pages, 1);
			// The upload goes to the album object held in AlbumsList after the UI sign-in, the one
			// the panel shows, not to the object made before.
			Upload((AlbumPage)((AlbumData)SymphonyMain.AlbumsList[0]).Pages[1], Picture("a.jpg", 300, 200), Picture("b.png", 40, 60));
			Assert.Equal("Sand and sea", Ui.Field<AlbumDescTitlePanel>(panel, "pageDetails").Description);

			ListView photos = Ui.Field<ListView>(panel, "pictureListView");
			ThumbnailViewer thumbs = Ui.Field<ThumbnailViewer>(panel, "thumbnailViewer1");
			Ui.Wait(() => photos.Items.Count == 2 && thumbs.Controls.Cast<ThumbnailItem>().All(t => t.Image != null));
			// SubItems[4] of each row holds the pixel size as width x height.
			Assert.Equal(new[] { "300x200", "40x60" }, photos.Items.Cast<ListViewItem>().Select(i => i.SubItems[4].Text));
			// The test expects the 300 x 200 picture scaled to 100 px wide: 200 × 100 / 300 ≈
			// 66.7, rounded to 67.
			Assert.Equal(new Size(100, 67), thumbs.Controls.Cast<ThumbnailItem>().First().Image.Size);

			// The two view menus switch between the details list and the thumbnail viewer; only
			// one is visible at a time.
			Ui.Field<MenuItem>(panel, "mnuViewDetails").PerformClick();
			Assert.True(photos.Visible && photos.View == View.Details && !thumbs.Visible);
			Ui.Field<MenuItem>(panel, "mnuViewThumbs").PerformClick();
			Assert.True(thumbs.Visible && !photos.Visible);
		}

		[Fact]
		public void AlbumsAndPagesAreMadeEditedMovedAndDeleted()
		{
			AlbumPanel panel = SignIn("ann", "secret");
			ListView albums = Ui.Field<ListView>(panel, "albumList"), pages = Ui.Field<ListView>(panel, "pageList");
			// Each New Album starts a label edit that must be ended before the next click.
			for (int i = 0; i < 2; i++)
			{
				Ui.Field<MenuItem>(panel, "mnuNewAlbum").PerformClick();
				EndEdit(pages);
			}
			Select(albums, 0);
			for (int i = 0; i < 2; i++)
			{
				Ui.Field<MenuItem>(panel, "mnuNewPage").PerformClick();
				EndEdit(albums);
			}
			AlbumData trip = (AlbumData)SymphonyMain.AlbumsList[0];
			// A repeated default name gets a counter suffix, so the second album is "New Album
			// (1)"; each album also gets a default "Page 1".
			Assert.Equal(new[] { "New Album", "New Album (1)" }, SymphonyMain.AlbumsList.Cast<AlbumData>().Select(a => a.title));
			Assert.Equal(new[] { "Page 1", "New Page", "New Page (1)" }, trip.Pages.Cast<AlbumPage>().Select(p => p.title));

			AlbumDescTitlePanel details = Ui.Field<AlbumDescTitlePanel>(panel, "albumDetails");
			details.Title = "Trip";
			details.Description = "Summer";
			// Writes the edited title and description to the server, as the panel's Update button
			// does.
			Ui.Call(details, "BtUpdateClick", null, EventArgs.Empty);
			Select(pages, 2);
			// The selected "New Page (1)" moves to the front, giving "New Page (1)", "Page 1",
			// "New Page".
			Ui.Field<MenuItem>(panel, "mnuPageFirst").PerformClick();
			// "Page 1" is dropped on "New Page" and lands after it, which gives the order asserted
			// next.
			Ui.Call(pages, "OnDragDrop", Drop(trip.Pages[1], 0, pages, Middle(pages.Items[2])));
			Assert.Equal(new[] { "New Page (1)", "New Page", "Page 1" }, trip.Pages.Cast<AlbumPage>().Select(p => p.title));
			// Without Ctrl the first page moves to the second album; the same drop with Ctrl below
			// leaves the page in place and puts a copy in the second album.
			Ui.Call(albums, "OnDragDrop", Drop(trip.Pages[0], 0, albums, Middle(albums.Items[1])));
			Ui.Call(albums, "OnDragDrop", Drop(trip.Pages[0], 8, albums, Middle(albums.Items[1])));
			Select(albums, 0);
			Select(pages, 1);
			// With "Page 1" selected in the first album, this leaves it only "New Page".
			Ui.Field<MenuItem>(panel, "mnuPageDel").PerformClick();

			// The albums are read again from the server, so the asserts check what was stored, not
			// the local lists.
			f.Album_BuildTree();
			AlbumData[] now = SymphonyMain.AlbumsList.Cast<AlbumData>().ToArray();
			Assert.Equal(new[] { "Trip", "Summer", "New Page" }, new[] { now[0].title, now[0].desc }.Concat(now[0].Pages.Cast<AlbumPage>().Select(p => p.title)));
			Assert.Equal(new[] { "Page 1", "New Page (1)", "New Page" }, now[1].Pages.Cast<AlbumPage>().Select(p => p.title));
		}

		[Fact]
		public void PhotosAreUploadedRotatedMovedRearrangedAndDownloaded()
		{
			AlbumPanel panel = SignIn("ann", "secret");
			ListView albums = Ui.Field<ListView>(panel, "albumList"), pages = Ui.Field<ListView>(panel, "pageList");
			ListView photos = Ui.Field<ListView>(panel, "pictureListView");
			Ui.Field<MenuItem>(panel, "mnuNewAlbum").PerformClick();
			EndEdit(pages);
			Ui.Field<MenuItem>(panel, "mnuNewPage").PerformClick();
			EndEdit(albums);
			Select(pages, 0);
			AlbumData trip = (AlbumData)SymphonyMain.AlbumsList[0];
			AlbumPage page = (AlbumPage)trip.Pages[0], other = (AlbumPage)trip.Pages[1];
			Upload(page, Picture("a.jpg", 60, 40), Picture("b.jpg", 50, 50), Picture("c.jpg", 30, 30));
			Ui.Wait(() => photos.Items.Count == 3);

			ThumbnailViewer thumbs = Ui.Field<ThumbnailViewer>(panel, "thumbnailViewer1");
			// Rotating right turns the 60 x 40 picture a.jpg into 40 x 60, as asserted below.
			thumbs.Select(((AlbumPhoto)page.Photos[0]).Item);
			Ui.Field<MenuItem>(panel, "mnuPhotoRotateRight").PerformClick();
			AlbumPhoto[] moved = { (AlbumPhoto)page.Photos[1] };
			// Dropping an array of photos on the page list moves b.jpg to the second page.
			Ui.Call(pages, "OnDragDrop", Drop(moved, 0, pages, Middle(pages.Items[1])));
			// After b.jpg left, Photos[1] is c.jpg.
			thumbs.Select(((AlbumPhoto)page.Photos[1]).Item);
			DragEventArgs first = Drop(thumbs.SelectedPhotos, 0, thumbs, new Point(3, 20));
			// DragOver runs first with the same arguments, as in a real drag; the drop at x = 3,
			// at the viewer's left edge, puts c.jpg first.
			Ui.Call(thumbs, "OnDragOver", first);
			Ui.Call(thumbs, "OnDragDrop", first);
			Assert.Equal(new[] { "b.jpg" }, Titles(other));
			Assert.Equal(new[] { "c.jpg", "a.jpg" }, Titles(page));
			Assert.Equal(new[] { 40, 60 }, new[] { ((AlbumPhoto)page.Photos[1]).width, ((AlbumPhoto)page.Photos[1]).height });

			string got = Path.Combine(dir, "got", "c.jpg");
			Directory.CreateDirectory(Path.GetDirectoryName(got));
			// The download is saved in the folder under the photo's title.
			SymphonyMain.TransferThreads.QueueAlbumDownload((AlbumPhoto)page.Photos[0], Path.GetDirectoryName(got));
			// Waits for the full length, since the file exists before its last bytes are written;
			// the bytes must then match the uploaded file exactly.
			Ui.Wait(() => File.Exists(got) && new FileInfo(got).Length == new FileInfo(Path.Combine(dir, "c.jpg")).Length);
			Assert.Equal(File.ReadAllBytes(Path.Combine(dir, "c.jpg")), File.ReadAllBytes(got));
		}

		[Fact]
		public void FilesDroppedOnThePhotoListAfterThePointerRestsAreUploadedToThePage()
		{
			AlbumPanel panel = OpenTripsFirstPage();
			Ui.Field<MenuItem>(panel, "mnuViewDetails").PerformClick();
			ListView photos = Ui.Field<ListView>(panel, "pictureListView");
			DataObject files = new DataObject(DataFormats.FileDrop, new[] { Picture("a.jpg", 20, 10), Picture("b.jpg", 10, 20) });
			Point p = photos.PointToScreen(new Point(30, 30));
			// Each event gets its own DragEventArgs, so the Effect each handler sets can be
			// checked separately.
			DragEventArgs[] events = Enumerable.Range(0, 4).Select(i => new DragEventArgs(files, 0, p.X, p.Y, DragDropEffects.All, DragDropEffects.None)).ToArray();
			Ui.Call(photos, "OnDragEnter", events[0]);
			Ui.Call(photos, "OnDragOver", events[1]);
			Ui.Call(photos, "OnDragOver", events[2]);
			// Copy is asserted on the second DragOver at the same point, after the pointer has
			// rested once.
			Assert.Equal(DragDropEffects.Copy, events[2].Effect);
			Ui.Call(photos, "OnDragDrop", events[3]);
			Ui.Wait(() => photos.Items.Count == 2);
			Assert.Equal(new[] { "a.jpg", "b.jpg" }, Titles((AlbumPage)((AlbumData)SymphonyMain.AlbumsList[0]).Pages[0]));
		}

		[Fact]
		public void FilesDroppedBetweenThumbnailsAreUploadedThere()
		{
			AlbumPanel panel = OpenTripsFirstPage();
			AlbumPage page = (AlbumPage)((AlbumData)SymphonyMain.AlbumsList[0]).Pages[0];
			Upload(page, Picture("a.jpg", 10, 10), Picture("z.jpg", 10, 10));
			ThumbnailViewer thumbs = Ui.Field<ThumbnailViewer>(panel, "thumbnailViewer1");
			Ui.Wait(() => thumbs.Controls.Count == 2);
			Control first = thumbs.Controls.Cast<ThumbnailItem>().First(t => t.Photo.title == "a.jpg");
			// Two pixels right of the first thumbnail is the gap between a.jpg and z.jpg.
			Point p = thumbs.PointToScreen(new Point(first.Right + 2, first.Top + 10));
			DragEventArgs e = new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { Picture("p.jpg", 10, 10), Picture("q.jpg", 10, 10) }), 0, p.X, p.Y, DragDropEffects.Copy, DragDropEffects.None);
			Ui.Call(thumbs, "OnDragOver", e);
			Assert.Equal(DragDropEffects.Copy, e.Effect);
			Ui.Call(thumbs, "OnDragDrop", e);
			Ui.Wait(() => page.Photos.Count == 4);
			// The dropped files keep their order, p then q, between the two existing photos.
			Assert.Equal(new[] { "a.jpg", "p.jpg", "q.jpg", "z.jpg" }, Titles(page));
		}

		[Fact]
		public void ActivatingAPhotoOpensTheViewerAndTheSlideShowRunsThePage()
		{
			AlbumPanel panel = OpenTripsFirstPage();
			AlbumPage page = (AlbumPage)((AlbumData)SymphonyMain.AlbumsList[0]).Pages[0];
			Upload(page, Picture("a.jpg", 64, 48), Picture("b.jpg", 32, 32), Picture("c.jpg", 20, 20));
			ListView photos = Ui.Field<ListView>(panel, "pictureListView");
			Ui.Wait(() => photos.Items.Count == 3);

			PhotoViewer viewer = SymphonyMain.PhotoViewer;
			Select(photos, 0);
			// A double click alone does not open the viewer; only item activation does.
			Ui.Call(photos, "OnDoubleClick", EventArgs.Empty);
			Assert.False(viewer.Visible);
			Ui.Call(photos, "OnItemActivate", EventArgs.Empty);
			Assert.Equal(new Size(64, 48), Ui.Field<PictureBox>(viewer, "pictureBox").Image.Size);
			Ui.Call(viewer, "BtNextClick", null, EventArgs.Empty);
			Assert.Equal(new Size(32, 32), Ui.Field<PictureBox>(viewer, "pictureBox").Image.Size);
			// Releases the viewer's resources so the next test's viewer starts clean.
			viewer.PrepareDispose();

			PhotoSlideShow show = SymphonyMain.PhotoSlideShow;
			// Starting at the second photo shows the 1-based index 2 of 3.
			show.ShowPage(page, (AlbumPhoto)page.Photos[1]);
			Assert.Equal("2/3", Ui.Field<Label>(show, "lbPhotoIndex").Text);
			Ui.Call(show, "PicNextClick", null, EventArgs.Empty);
			Assert.Equal("3/3", Ui.Field<Label>(show, "lbPhotoIndex").Text);
			Assert.Equal(new Size(20, 20), Ui.Field<PictureBox>(show, "slideShowBox").Image.Size);
			Ui.Call(show, "BtCloseClick", null, EventArgs.Empty);
		}

		[Fact]
		public void DeleteAfterAClickOnAThumbnailDeletesThePhotoNotThePage()
		{
			AlbumPanel panel = OpenTripsFirstPage();
			AlbumPage page = (AlbumPage)((AlbumData)SymphonyMain.AlbumsList[0]).Pages[0];
			Upload(page, Picture("a.jpg", 10, 10), Picture("b.jpg", 10, 10));
			Ui.Wait(() => Ui.Field<ThumbnailViewer>(panel, "thumbnailViewer1").Controls.Count == 2);
			Ui.Field<MenuItem>(panel, "mnuViewThumbs").PerformClick();
			// The page list has focus before the click, so the Delete that follows must act on the
			// clicked thumbnail, not the focused list.
			Ui.Field<ListView>(panel, "pageList").Focus();
			Ui.Call(((AlbumPhoto)page.Photos[0]).Item, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
			// The reply to the confirmation dialog is set up before the click, because the modal
			// dialog blocks until answered.
			Ui.Answer(d => d.DialogResult = DialogResult.Yes);
			Ui.FindMenu(SymphonyMain.MainForm.Menu, "Actions", "Delete").PerformClick();
			Assert.Equal(new[] { "b.jpg" }, Titles(page));
		}

		[Fact]
		public void PropertiesShowThePhotosDetails()
		{
			AlbumPanel panel = OpenTripsFirstPage();
			AlbumPage page = (AlbumPage)((AlbumData)SymphonyMain.AlbumsList[0]).Pages[0];
			Upload(page, Picture("a.png", 30, 20));
			Ui.Wait(() => Ui.Field<ListView>(panel, "pictureListView").Items.Count == 1);
			Ui.Field<ThumbnailViewer>(panel, "thumbnailViewer1").Select(((AlbumPhoto)page.Photos[0]).Item);

			string[] shown = null;
			// The properties dialog is modal, so its rows are read and it is closed from this
			// callback; column 1 holds each property's value.
			Ui.Answer(f =>
			{
				ListViewItem[] rows = Ui.Find<ListView>(f).Items.Cast<ListViewItem>().ToArray();
				shown = new[] { "File name", "Dimensions" }.Select(n => rows.Single(r => r.Text == n).SubItems[1].Text).ToArray();
				f.DialogResult = DialogResult.OK;
			});
			Ui.Field<MenuItem>(panel, "mnuPhotoProps").PerformClick();
			Assert.Equal(new[] { "a.png", "30 x 20" }, shown);
		}

		[Fact]
		public void PermissionsAreSavedForTheAlbumAsDefaultAndForAllAlbums()
		{
			SignIn("ann", "secret");
			AlbumData trip = NewAlbum("Trip"), other = NewAlbum("Other");
			AlbumPermissionsForm form = SymphonyMain.AlbumPermissionsForm;
			SymphonyPermissions perms = new SymphonyPermissions { EnableRead = true, ReadingUsers = new[] { "bob" } };
			form.UpdateFromPerms(perms);
			// The form's private curAlbum is set by reflection so that BtOkClick saves to this
			// album.
			typeof(AlbumPermissionsForm).GetField("curAlbum", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, trip);
			Ui.Call(form, "BtOkClick", null, EventArgs.Empty);
			Assert.Equal(new[] { "bob" }, ((SymphonyPermissions)f.Album_GetPermissions(trip).Tag).ReadingUsers);
			// The other album keeps its own permissions; only the chosen one changed.
			Assert.False(((SymphonyPermissions)f.Album_GetPermissions(other).Tag).EnableRead);

			form.UpdateFromPerms(new SymphonyPermissions { EnableWrite = true, WriteAll = true });
			// BtDefaultClick stores the permissions as the default, which an album created
			// afterwards receives.
			Ui.Call(form, "BtDefaultClick", null, EventArgs.Empty);
			Assert.True(((SymphonyPermissions)f.Album_GetPermissions(NewAlbum("New")).Tag).WriteAll);
			// Apply to all Albums closes the modal dialog; below it:
			f.Album_UpdateDefaultPermissions((SymphonyPermissions)f.Album_GetPermissions(null).Tag, true);
			Assert.True(((SymphonyPermissions)f.Album_GetPermissions(trip).Tag).WriteAll);
			// Applying to all replaces the album's permissions as a whole, so the read access
			// saved earlier is gone.
			Assert.False(((SymphonyPermissions)f.Album_GetPermissions(trip).Tag).EnableRead);
		}

		[Fact]
		public void OtherUsersAlbumsAreConnectedRefreshedDisconnectedAndGoneAfterSignOut()
		{
			// The second user sets up the other account's albums: readable by all, writable by the
			// first user, and one without sharing, which must not show up.
			SymphonyMain.Connection.SignIn("bob", "pw", null, null);
			f.Album_UpdatePermissions(NewAlbum("Public"), new SymphonyPermissions { EnableRead = true, ReadAll = true });
			f.Album_UpdatePermissions(NewAlbum("Shared"), new SymphonyPermissions { EnableWrite = true, WritingUsers = new[] { "ann" } });
			NewAlbum("Private");
			SymphonyMain.Connection.SignOut();
			AlbumPanel panel = SignIn("ann", "secret");
			ListView albums = Ui.Field<ListView>(panel, "albumList");
			ToolBarButton refresh = Ui.Field<ToolBarButton>(panel, "tlbtRefresh");

			// Status is asserted on the first read of the other user's albums before they are
			// added to the panel.
			Assert.Equal(ConnectionStatusTypes.StatusOK, f.Album_BuildTree("bob").Status);
			panel.UpdateAlbumsOfUser("bob");
			Assert.Equal(new[] { "Public bob ReadOnly", "Shared bob ReadWrite" },
				albums.Items.Cast<AlbumListItem>().Select(i => i.Album.title + " " + i.Album.Owner + " " + i.Album.Perms));
			// Once another user's albums are connected, the refresh button becomes a drop-down
			// with one entry per user.
			Assert.Equal(ToolBarButtonStyle.DropDownButton, refresh.Style);
			AlbumUsersMenu users = Ui.Field<AlbumUsersMenu>(panel, "usersPopup");
			Assert.Equal(new[] { "Refresh All Albums", "-", "Refresh ann", "Refresh bob" }, users.MenuItems.Cast<MenuItem>().Select(m => m.Text));
			// Index 3 refreshes the second user's albums; their count stays at two.
			users.MenuItems[3].PerformClick();
			Assert.Equal(2, albums.Items.Count);

			Select(albums, 0);
			// Disconnecting the selected album's owner removes all of that owner's albums; the
			// first user has none, so the list empties and the button turns back into a push
			// button.
			Ui.Field<MenuItem>(panel, "mnuAlbumDisconnect").PerformClick();
			Assert.Empty(albums.Items);
			Assert.Equal(ToolBarButtonStyle.PushButton, refresh.Style);

			f.Album_BuildTree("bob");
			panel.UpdateAlbumsOfUser("bob");
			Select(albums, 0);
			Ui.SignOut();
			// Signing out drops every connected user's albums, empties the list and resets the
			// pages group caption.
			Assert.Equal(0, SymphonyMain.UserAlbums.CountAll());
			Assert.Empty(albums.Items);
			Assert.Equal("Pages:", Ui.Field<GroupBox>(panel, "grpPages").Text);
		}

		[Fact]
		public void OtherUsersAlbumsAreConnectedBeforeTheOwnAreRead()
		{
			SymphonyMain.Connection.SignIn("bob", "pw", null, null);
			f.Album_UpdatePermissions(NewAlbum("Public"), new SymphonyPermissions { EnableRead = true, ReadAll = true });
			AlbumPanel panel = SignIn("ann", "secret");
			Ui.SignOut();
			// signed in, but the own albums not read (as when the sign-in's read of them fails)
			SymphonyMain.Connection.SignIn("ann", "secret", null, null);
			f.Album_BuildTree("bob");
			panel.UpdateAlbumsOfUser("bob");
			Assert.Equal(new[] { "ann", "bob" }, SymphonyMain.UserAlbums.GetUsers());
			Assert.Equal(ToolBarButtonStyle.DropDownButton, Ui.Field<ToolBarButton>(panel, "tlbtRefresh").Style);
			// No UI sign-out follows, so the panel and UserAlbums are cleared here for the next
			// test.
			panel.Clear();
			SymphonyMain.UserAlbums.Clear();
		}

		[Fact]
		public void ThumbnailsOfAPageLeftAreDisposed()
		{
			AlbumPanel panel = OpenTripsFirstPage();
			AlbumData trip = (AlbumData)SymphonyMain.AlbumsList[0];
			Upload((AlbumPage)trip.Pages[0], Picture("a.jpg", 10, 10), Picture("b.jpg", 10, 10));
			ThumbnailViewer thumbs = Ui.Field<ThumbnailViewer>(panel, "thumbnailViewer1");
			Ui.Wait(() => thumbs.Controls.Count == 2 && thumbs.Controls.Cast<ThumbnailItem>().All(t => t.Image != null));
			Control[] old = thumbs.Controls.Cast<Control>().ToArray();
			// Showing a page again disposes the thumbnail controls it held before.
			thumbs.ShowPage((AlbumPage)trip.Pages[0]);
			Assert.True(old.All(c => c.IsDisposed));
			old = thumbs.Controls.Cast<Control>().ToArray();
			// Clear disposes the thumbnails too, and a later ShowPage still loads images at the
			// photos' sizes.
			thumbs.Clear();
			Assert.True(old.All(c => c.IsDisposed));
			thumbs.ShowPage((AlbumPage)trip.Pages[0]);
			Assert.Equal(new Size(10, 10), thumbs.Controls.Cast<ThumbnailItem>().First().Image.Size);
		}

		[Fact]
		public void TheAlbumSimulationIsReadFromItsFolder()
		{
			string desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop), top = Path.Combine(desktop, "Jordan");
			// The folder must not already exist, because the finally block deletes it with
			// everything inside.
			Assert.False(Directory.Exists(top));
			// The path runs folder, "Album simulation", album, page; the photo file sits in the
			// page folder.
			string page = Path.Combine(top, "Album simulation", "Trip", "Beach");
			Directory.CreateDirectory(page);
			try
			{
				File.Copy(Picture("a.png", 30, 20), Path.Combine(page, "a.png"));
				AlbumSimulation.Reread();
				AlbumPhoto photo = (AlbumPhoto)((AlbumPage)((AlbumData)AlbumSimulation.AlbumsList[0]).Pages[0]).Photos[0];
				Assert.Equal(new object[] { "a.png", 30, 20 }, new object[] { photo.title, photo.width, photo.height });
			}
			finally
			{
				Directory.Delete(top, true);
			}
		}

		[Fact]
		public void PagesMovedOrCopiedToAnotherAlbumGoAfterItsChosenPage()
		{
			SymphonyMain.Connection.SignIn("ann", "secret", null, null);
			AlbumData from = NewAlbum("From", "A", "B"), to = NewAlbum("To", "X", "Y");
			AlbumPage after = (AlbumPage)to.Pages[1];
			// The two calls differ only in their first flag; each puts its page directly after
			// "X".
			f.Album_MovePages(new[] { (AlbumPage)from.Pages[1] }, to, false, false, after);
			f.Album_MovePages(new[] { (AlbumPage)from.Pages[2] }, to, true, false, after);
			f.Album_BuildTree();
			AlbumData now = SymphonyMain.AlbumsList.Cast<AlbumData>().Single(a => a.title == "To");
			// B was placed after "X" last, so it comes before A.
			Assert.Equal(new[] { "Page 1", "X", "B", "A", "Y" }, now.Pages.Cast<AlbumPage>().Select(p => p.title));
		}

		[Fact]
		public void TreeAndPageAreReadFromTheServer()
		{
			SignIn("ann", "secret");
			// The title holds characters with special meaning in markup and query strings and must
			// come back unchanged.
			AlbumData made = NewAlbum("A & B <c>", "Second");
			Assert.Equal(new[] { "Page 1", "Second" }, made.Pages.Cast<AlbumPage>().Select(p => p.title));
			AlbumPage page = (AlbumPage)made.Pages[0];
			Upload(page, Picture("a.png", 30, 20));
			Assert.Equal(ConnectionStatusTypes.StatusOK, f.Album_BuildTree().Status);
			AlbumData album = (AlbumData)SymphonyMain.AlbumsList[0];
			long bytes = new FileInfo(Path.Combine(dir, "a.png")).Length;
			Assert.Equal(new object[] { "A & B <c>", "ann", AccessPermissions.ReadWrite, bytes, 1, 2 },
				new object[] { album.title, album.Owner, album.Perms, album.size, album.numPics, album.Pages.Count });
			page = (AlbumPage)album.Pages[0];
			// After a tree read the page has its size and count but not its photos; PhotosRead
			// stays false until Album_ReadPage.
			Assert.Equal(new object[] { bytes, 1, false }, new object[] { page.size, page.numPics, page.PhotosRead });
			f.Album_ReadPage(page);
			AlbumPhoto photo = (AlbumPhoto)page.Photos[0];
			Assert.Equal(new object[] { "a.png", 30, 20, (int)bytes, false, true }, new object[] { photo.fileName, photo.width, photo.height, photo.fileSize, photo.isLink, page.PhotoIDs.Contains(photo.id) });
			Assert.Empty(((AlbumPage)album.Pages[1]).Photos);
		}

		[Fact]
		public void AGroupOfUploadsKeepsItsOrderAfterThePhotoDroppedBehind()
		{
			SignIn("ann", "secret");
			AlbumPage page = (AlbumPage)NewAlbum("Trip").Pages[0];
			Upload(page, Picture("a.jpg", 10, 10), Picture("z.jpg", 10, 10));
			string[] group = { Picture("p.jpg", 10, 10), Picture("q.jpg", 10, 10), Picture("r.jpg", 10, 10) };
			// The group is placed after a.jpg and keeps its own order p, q, r ahead of z.jpg.
			SymphonyMain.TransferThreads.QueueAlbumGroupUpload(group, page, (AlbumPhoto)page.Photos[0], false);
			Ui.Wait(() => page.Photos.Count == 5);
			Assert.Equal(new[] { "a.jpg", "p.jpg", "q.jpg", "r.jpg", "z.jpg" }, Titles(page));
			// With no photo to follow and true, the group goes to the front of the page.
			SymphonyMain.TransferThreads.QueueAlbumGroupUpload(new[] { Picture("f.jpg", 10, 10), Picture("g.jpg", 10, 10) }, page, null, true);
			Ui.Wait(() => page.Photos.Count == 7);
			Assert.Equal(new[] { "f.jpg", "g.jpg", "a.jpg" }, Titles(page).Take(3));
		}

		[Fact]
		public void PermissionsComeBackAsTheyWereSaved()
		{
			SymphonyMain.Connection.SignIn("ann", "secret", null, null);
			AlbumData album = NewAlbum("Trip");
			SymphonyPermissions sent = new SymphonyPermissions { EnableRead = true, ReadingUsers = new[] { "bob", "carl" }, ReadingAuthenticaters = new[] { "club" },
				EnableWrite = true, WritingUsers = new[] { "dan" } };
			Assert.Equal(ConnectionStatusTypes.StatusOK, f.Album_UpdatePermissions(album, sent).Status);
			// The permissions read back must serialise to the same post data that was sent.
			Assert.Equal(sent.ToPostData(), ((SymphonyPermissions)f.Album_GetPermissions(album).Tag).ToPostData());
			// Read access with an empty user list comes back as read access disabled.
			f.Album_UpdatePermissions(album, new SymphonyPermissions { EnableRead = true, ReadingUsers = new string[0] });
			Assert.False(((SymphonyPermissions)f.Album_GetPermissions(album).Tag).EnableRead);
		}

		[Fact]
		public void AFailedRearrangeLeavesThePhotosAsTheyWere()
		{
			SignIn("ann", "secret");
			AlbumData album = NewAlbum("Trip");
			AlbumPage page = (AlbumPage)album.Pages[0];
			Upload(page, Picture("a.jpg", 10, 10), Picture("b.jpg", 10, 10));
			f.Album_UpdatePermissions(album, new SymphonyPermissions { EnableRead = true, ReadAll = true });
			// The second user signs in with read access only, so rearranging the first user's page
			// is refused.
			SymphonyMain.Connection.SignIn("bob", "pw", null, null);

			AlbumPhoto[] before = page.Photos.Cast<AlbumPhoto>().ToArray();
			ConnectionStatus status = f.Album_RearrangePhotos(new[] { before[1] }, null);
			Assert.Equal(ConnectionStatusTypes.StatusFailure, status.Status);
			// On failure the local order stays as it was.
			Assert.Equal(before, page.Photos.Cast<AlbumPhoto>());
		}

		[Fact]
		public void ThePhotoMenusDeleteNeverDeletesThePage()
		{
			AlbumPanel panel = OpenTripsFirstPage();
			// PageListEnter makes the page list the active list, the case in which a page delete
			// could be picked up.
			Ui.Call(panel, "PageListEnter", null, EventArgs.Empty);
			Ui.Field<MenuItem>(panel, "mnuPhotoDel").PerformClick();
			f.Album_BuildTree();
			// The album still has its single default page.
			Assert.Single(((AlbumData)SymphonyMain.AlbumsList[0]).Pages);
		}

		[Fact]
		public void AlbumAnswersAreClosedSoRequestsDoNotRunOutOfConnections()
		{
			SymphonyMain.Connection.SignIn("ann", "secret", null, null);
			AlbumPage page = (AlbumPage)NewAlbum("Trip").Pages[0];
			int timeOut = SymphonyConnection.DefaultTimeOut;
			// A short timeout makes any request left waiting for a free connection fail quickly.
			SymphonyConnection.DefaultTimeOut = 3;
			try
			{
				// Forty requests in a row succeed only if each reply releases its connection.
				for (int i = 0; i < 20; i++)
				{
					Assert.Equal(ConnectionStatusTypes.StatusOK, f.Album_ReadPage(page).Status);
					Assert.Equal(ConnectionStatusTypes.StatusOK, f.Album_UpdatePage(page, "P" + i, "").Status);
				}
			}
			finally
			{
				// DefaultTimeOut is static, so it is restored even when an assert fails.
				SymphonyConnection.DefaultTimeOut = timeOut;
			}
		}
	}
}
