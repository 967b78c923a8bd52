using System;

namespace elritor
{

	/// <summary>
	/// Contains arguments for the AlbumUsersMenu.Selected event.
	/// </summary>
	public class AlbumUserEventArgs : EventArgs
	{

		/// <summary>
		/// When All is true, User is null; otherwise User names the one user to refresh.
		/// </summary>
		public bool    All;
		public string  User;


		public AlbumUserEventArgs(bool all, string user)
		{
			All = all;
			User = user;
		}


	}
}
