using System;
using System.Collections;
using System.Windows.Forms;
using elritor;

namespace elritor
{


	#region Delegates
	#endregion


	/// <summary>
	/// Context menu for refreshing the albums of all users or of one user.
	/// </summary>
	public class AlbumUsersMenu : ContextMenu
	{


		#region Events
		/// <summary>
		/// A selection was made.
		/// </summary>
		public event AlbumUserSelectedEventHandler Selected;
		#endregion


		#region Menu Items
		private MenuItem     header = new MenuItem();
		private MenuItem     sep    = new MenuItem();
		#endregion


		#region Fields
		private Hashtable users = new Hashtable();
		#endregion


		public AlbumUsersMenu()
		{

			header.Index   = 0;
			header.Text    = "Refresh All Albums";
			// The header is a live command here, unlike the disabled header in the pages menu, and
			// clicking it means "all users".
			header.Click  += new EventHandler(MenuItemClicked);

			sep.Index = 1;
			sep.Text  = "-";

			MenuItems.Add(header);
			MenuItems.Add(sep);

		}


		/// <summary>
		/// Updates the list of users
		/// </summary>
		public void BeforePopup()
		{

			// Clearing removes the old user items; header and separator are re-added so they
			// always hold indexes 0 and 1.
			MenuItems.Clear();
			users.Clear();

			MenuItems.Add(header);
			MenuItems.Add(sep);


			// An empty user list leaves only the refresh-all header and the separator.
			string[] u = SymphonyMain.UserAlbums.GetUsers();
			foreach(string user in u)
			{
				MenuItems.Add(NextItem(user));
			}

		}


		/// <summary>
		/// Returns a new MenuItem for a user
		/// </summary>
		/// <param name="user">The user the MenuItem stands for</param>
		/// <returns>Returns a MenuItem</returns>
		private MenuItem NextItem(string user)
		{
			MenuItem item = new MenuItem();
			item.Index = MenuItems.Count;
			item.Text = "Refresh " + user;
			item.Click += new EventHandler(MenuItemClicked);
			// Each new MenuItem is a distinct key, so duplicate user names still get their own
			// entries.
			users.Add(item, user);
			return item;
		}



		/// <summary>
		/// An individual was clicked.
		/// </summary>
		private void MenuItemClicked(object sender, EventArgs e)
		{

			bool all;

			string user = null;

			// The header is compared by reference; any other sender must be a user item in the
			// map.
			if (sender.Equals(header))
			{
				all = true;
			}
			else
			{
				all = false;
				user = (string) users[sender];
			}

			if (Selected != null)
			{
				Selected(this, new AlbumUserEventArgs(all, user));
			}

		}


	}
}
