using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace elritor
{


	#region Delegates
	#endregion


	/// <summary>
	/// Shortcut context menu for choosing a page.
	/// </summary>
	public class AlbumPagesListMenu : ContextMenu
	{


		#region Events
		/// <summary>
		/// Invoked when user has chosen a page.
		/// </summary>
		public event PageSelectedEventHandler Selected;
		#endregion


		#region Fields
		/// <summary>
		/// The page chosen by the user.
		/// </summary>
		public AlbumPage Chosen;
		#endregion


		#region Miscelaneous Fields
		private Hashtable    pages  = new Hashtable();		//	Regular menu item -> AlbumPage object mapping
		private ListView     list   = null;					//	The album list the dropped item is being droped into
		private DragEventArgs dragArgs = null;
		#endregion


		#region Menu Items
		private MenuItem   header = new MenuItem();		//	Header for the context menu
		private MenuItem   sep    = new MenuItem();		//	Separator for the context menu
		#endregion


		public AlbumPagesListMenu()
		{

			header.Index = 0;
			header.Text  = "Choose a destination page:";
			header.Enabled = false;

			sep.Index = 1;
			sep.Text  = "-";

		}


		/// <summary>
		/// Displays the menu for a certain album level position.
		/// </summary>
		/// <param name="albumItem">The album to show the pages for</param>
		/// <param name="pos">Where the menu goes</param>
		/// <param name="e">The drag operation that brought up the menu</param>
		public void Show( AlbumListItem albumItem, Point pos, DragEventArgs e )
		{

			// Both the menu and the item-to-page map are rebuilt on every show, so items from a
			// previous album never linger.
			MenuItems.Clear();
			pages.Clear();

			// Reset so a dismissed menu leaves Chosen null rather than the last album's page.
			Chosen = null;

			MenuItems.Add(header);
			MenuItems.Add(sep);

			AlbumData album = albumItem.Album;
			list = albumItem.ListView;
			// Kept so the click handler can hand the drop back to the listener, since the click
			// arrives after Show returns.
			dragArgs = e;


			foreach (AlbumPage page in album.Pages)
			{
				MenuItems.Add(NextItem(page));
			}

			Show(list, pos);

		}


		/// <summary>
		/// Returns a new MenuItem for a page
		/// </summary>
		/// <param name="page">The page the MenuItem stands for</param>
		/// <returns>Returns a MenuItem</returns>
		private MenuItem NextItem(AlbumPage page)
		{
			MenuItem item = new MenuItem();
			// Header and separator take indexes 0 and 1, so the first page gets index 2.
			item.Index = MenuItems.Count;
			item.Text = page.Title;
			// Each new MenuItem is a distinct key, so pages with the same title still map to their
			// own objects.
			pages.Add(item, page);

			item.Click += new EventHandler(MenuItemClicked);

			return item;
		}


		/// <summary>
		/// An individual menu item was clicked.
		/// </summary>
		private void MenuItemClicked(object sender, EventArgs e)
		{

			// The clicked MenuItem is the key into the map built in NextItem.
			Chosen = (AlbumPage) pages[sender];
			SymphonyMain.DebugWindow.AddDebug(Chosen.Title);

			if (Selected != null)
			{
				Selected(this, new AlbumPopupEventArgs(Chosen, dragArgs));
			}

		}


	}
}
