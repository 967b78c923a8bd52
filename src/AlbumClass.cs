using System;
using System.Collections;
using System.Xml;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;
using ICSharpCode.SharpZipLib.Zip;

namespace elritor
{
	/// <summary>
	/// Represents an AlbumPage where all the photos are
	/// </summary>
	public class AlbumPage
	{
		/// <summary>
		/// The album page title as entered by the user
		/// </summary>
		public string title;
		/// <summary>
		/// The album page description as entered by the user
		/// </summary>
		public string desc;
		/// <summary>
		/// This album page's Guid
		/// </summary>
		public string id;
		/// <summary>
		/// Total size in bytes of all photos inside this album page
		/// </summary>
		public long size;
		/// <summary>
		/// Number of photos in this album page
		/// </summary>
		public int numPics;
		/// <summary>
		/// All photos inside this page
		/// </summary>
		private ArrayList photos;

		/// <summary>
		/// The album that holds this album page
		/// </summary>
		public AlbumData Parent;

		/// <summary>
		/// Property for None title if the album file was badly made
		/// </summary>
		public string Title
		{
			get
			{
				// Only this property substitutes "<No Name>"; the title field keeps a null or
				// empty value as it was read.
				if ( title == null || title.Equals(String.Empty))
				{
					return "<No Name>";
				}
				else
				{
					return title;
				}
			}
		}

		/// <summary>
		/// Debug function
		/// </summary>
		/// <returns>all values concatenated together</returns>
		public override string ToString()
		{
			return String.Format("{0} {1} {2} {3} {4}", title, desc, id,
				SF_utils.FileSizeToString(size), numPics);
		}

		/// <summary>
		/// Call this to get a list of all photos inside this album page
		/// </summary>
		public ArrayList Photos
		{
			get
			{
				return photos;
			}
		}

		/// <summary>
		/// if true no need to do an ExtSearch to get photos from user page
		/// </summary>
		public bool PhotosRead = false;
		/// <summary>
		/// hashtble for quick lookup of photo sequence IDs. Key=ID
		/// </summary>
		public Hashtable PhotoIDs = new Hashtable();
		
		/// <summary>
		/// Corresponding ListItem in an AlbumPageList
		/// This is a control behaviour so in the future
		/// it might change to another control
		/// </summary>
		public AlbumPageListItem ListItem = null;

		/// <summary>
		/// Constructs this AlbumPage and sets itself as parent for all photos inside it
		/// </summary>
		/// <param name="album">The album to which this page belongs</param>
		public AlbumPage( AlbumData album )
		{
			Parent = album;
			photos = new ArrayList();
		}

		/// <summary>
		/// Creates a new AlbumPhoto inside this AlbumPage. Should be populated before use
		/// </summary>
		/// <returns>Reference to the created photo</returns>
		public AlbumPhoto CreateNewPhoto()
		{
			// The photo list is changed under the page lock. This public overload always appends,
			// and the private one inserts at an index.
			lock(this)
			{
				AlbumPhoto ap = new AlbumPhoto(this);
				photos.Add(ap);
				return ap;
			}
		}

		private AlbumPhoto CreateNewPhoto(int index)
		{
			lock(this)
			{
				AlbumPhoto ap = new AlbumPhoto(this);
				photos.Insert(index, ap);
				return ap;
			}
		}

		/// <summary>
		/// Populates the AlbumPage from an XmlNode
		/// </summary>
		/// <param name="curPage">The node as published by the web server</param>
		public void FromXml(XmlNode curPage)
		{
			// A null node leaves every field as it was.
			if ( curPage == null ) return;
			id = SF_utils.getSonInnerText(curPage, "ID");
			title = SF_utils.getSonInnerTextHandleBR(curPage, "Title");
			desc = SF_utils.getSonInnerTextHandleBR(curPage, "Desc");
			string s = SF_utils.getSonInnerText(curPage, "Size");
			// Size goes through HexToLong. NumPics goes through Convert.ToInt32, which gives 0 for
			// a missing node and throws on non-numeric text after the earlier fields are already
			// set.
			size = SF_utils.HexToLong(s);
			string n = SF_utils.getSonInnerText(curPage, "NumPics");
			numPics = Convert.ToInt32(n);
			if ( ListItem != null )
			{
				ListItem.Refresh();
			}
			// This runs after size and numPics are set, because RefreshPages sums every page's
			// counters into the album totals.
			Parent.RefreshPages();
		}
		
		/// <summary>
		/// must be called when you add or remove photos
		/// also called by RearrangePhotos
		/// </summary>
		public void GenerateHashTable()
		{
			// Hashtable.Add throws on a repeated or null id, so photo ids must be unique within
			// the page.
			PhotoIDs.Clear();
			foreach ( AlbumPhoto anap in this.Photos )
			{
				PhotoIDs.Add(anap.id, anap);
			}
		}
		
		/// <summary>
		/// Adds a photo to this album page
		/// </summary>
		/// <param name="photoXml">The photo XML node as received from the web server</param>
		/// <param name="afterID">Null=add last. * = add first. else add after requested ID</param>
		/// <returns>A new album photo object</returns>
		public AlbumPhoto AddPhotoFromXml(XmlNode photoXml, string afterID)
		{
			// The default is to append. An afterID that is missing from PhotoIDs or from the list
			// also appends.
			int photoIndex = Photos.Count;
			if ( afterID == "*" )
			{
				photoIndex = 0;
			}
			else if ( afterID != null )
			{
				AlbumPhoto afterAnap = (AlbumPhoto)this.PhotoIDs[afterID];
				if ( afterAnap != null )
				{
					int afterIndex = Photos.IndexOf(afterAnap);
					if ( afterIndex >= 0 )
					{
						photoIndex = afterIndex+1;
					}
				}
			}

			AlbumPhoto newAP = CreateNewPhoto(photoIndex);
			newAP.FromXml(photoXml);
			// This keeps the same uniqueness rule as GenerateHashTable. If it throws, the insert
			// above has already happened.
			PhotoIDs.Add(newAP.id,newAP);
			this.numPics++;
			this.size += newAP.fileSize;
			if ( ListItem != null )
			{
				ListItem.Refresh();
			}
			// Album totals are updated incrementally rather than recounted, so page and album must
			// move by the same count and bytes.
			Parent.PhotoAdded(newAP.fileSize);
			// The view gets the same index used in the list, so both keep the same order.
			SymphonyMain.MainForm.albumPanel1.UpdatePhoto(newAP, photoIndex);
			return newAP;
		}
		
		/// <summary>
		/// Same as AddPhotoFromXml but through a direct call rather then server callback
		/// Adds a photo to this album page
		/// </summary>
		/// <param name="photo">The photo to add</param>
		public void AddPhoto(AlbumPhoto photo)
		{
			// Unlike AddPhotoFromXml, this always appends, takes no lock and does not update the
			// album panel.
			photo.Parent = this;
			Photos.Add(photo);
			this.PhotoIDs.Add(photo.id, photo);
			this.numPics++;
			this.size += photo.fileSize;
			if ( ListItem != null )
			{
				ListItem.Refresh();
			}
			Parent.PhotoAdded(photo.fileSize);
		}
		
		/// <summary>
		/// Removes a photo from this album page
		/// </summary>
		/// <param name="photo">The photo to remove</param>
		public void RemovePhoto(AlbumPhoto photo)
		{
			// Only a photo whose Parent is this page is removed; any other photo is ignored.
			if ( photo == null || !photo.Parent.Equals(this) ) return;
			Photos.Remove(photo);
			this.PhotoIDs.Remove(photo.id);
			this.numPics--;
			this.size -= photo.fileSize;
			if ( ListItem != null )
			{
				ListItem.Refresh();
			}
			Parent.PhotoRemoved(photo.fileSize);
		}
		
		/// <summary>
		/// Changes the order of the photos in this album page
		/// photoList contains all the photos in current page in a new order
		/// </summary>
		/// <param name="photoList">array or all photos in this page sorted in the new order</param>
		public void RearrangePhotos( AlbumPhoto[] photoList )
		{
			if ( photoList == null ) return;
			// The id table is built from the current list before that list is replaced, so
			// photoList must hold exactly the same photos for lookups to stay valid.
			GenerateHashTable();
			photos.Clear();
			foreach ( AlbumPhoto anap in photoList )
			{
				photos.Add(anap);
			}
			// Reordering does not change counts; the recount just refreshes the list item.
			Parent.RefreshPages();
		}
	}

	/// <summary>
	/// Describes the album as uploaded to the server
	/// </summary>
	public class AlbumData
	{
		public bool IsMine
		{
			get
			{
				// This is false when Owner is null, since Equals(null) is false.
				return SymphonyMain.Connection.username.Equals(this.Owner);
			}
		}
		public bool ReadOnly
		{
			get
			{
				// Any permission other than ReadWrite counts as read-only.
				return (this.Perms != AccessPermissions.ReadWrite);
			}
		}
		
		/// <summary>
		/// All album pages in this album linked to the new structure.
		/// </summary>
		private ArrayList pages;

		/// <summary>
		/// what to show as AccountName for this album
		/// </summary>
		public string title;

		/// <summary>
		/// album description
		/// </summary>
		public string desc;

		/// <summary>
		/// The Guid of this album on the server
		/// </summary>
		public string id;

		/// <summary>
		/// total bytes taken by photos in this album
		/// </summary>
		public long size;

		/// <summary>
		/// number of photos in this album
		/// </summary>
		public int numPics;

		/// <summary>
		/// user that owns this album
		/// </summary>
		public string Owner;
		/// <summary>
		/// The access rights for this album
		/// </summary>
		public AccessPermissions Perms;

		/// <summary>
		/// The album title
		/// </summary>
		public string Title
		{
			get
			{
				return title;
			}
		}

		/// <summary>
		/// Call this to get a list of all pages inside this album
		/// </summary>
		public ArrayList Pages
		{
			get
			{
				return pages;
			}
		}

		/// <summary>
		/// Corresponding ListItem in an AlbumList
		/// This is a control behaviour so in the future
		/// it might change to another control
		/// </summary>
		public AlbumListItem ListItem = null;

		/// <summary>
		/// Constructs an empty album with no name
		/// In order to fill up pages accurately with members use
		/// CreateNewPage()
		/// </summary>
		public AlbumData()
		{
			pages = new ArrayList();
		}

		/// <summary>
		/// Creates a new page for this album
		/// </summary>
		/// <returns>Reference to added AlbumPage</returns>
		public AlbumPage CreateNewPage()
		{
			AlbumPage ap = new AlbumPage(this);
			pages.Add(ap);
			if ( ListItem != null )
			{
				ListItem.Refresh();
			}
			return ap;
		}
		
		/// <summary>
		/// This is done after AlbumPage is populated
		/// Should be called when an album page is deleted
		/// </summary>
		/// <returns>total pictures in this album</returns>
		public int CountPhotos()
		{
			// This sums the pages' numPics counters rather than Photos.Count, so pages whose
			// photos have not been read still count.
			int total = 0;
			foreach ( AlbumPage ap in pages )
			{
				total += ap.numPics;
			}
			return total;
		}
		
		/// <summary>
		/// readcalculates size,numpics. also called when pages are deleted
		/// </summary>
		public void RefreshPages()
		{
			// This is a full recount from the pages. For example, pages of 3 and 5 photos with
			// 1000 and 2500 bytes give numPics 8 and size 3500.
			numPics = CountPhotos();
			size = 0;
			foreach ( AlbumPage ap in this.Pages )
			{
				size += ap.size;
			}
			if ( ListItem != null )
			{
				ListItem.Refresh();
			}
		}
		
		/// <summary>
		/// called by a page when photo is added
		/// </summary>
		/// <param name="photoSize">number of bytes this photo takes</param>
		public void PhotoAdded(int photoSize)
		{
			// Each call must be paired with the page's own increment; nothing here checks that the
			// photo belongs to a page of this album.
			numPics++;
			size += photoSize;
			if ( ListItem != null )
			{
				ListItem.Refresh();
			}
		}
		
		/// <summary>
		/// called by a page when photo is removed
		/// </summary>
		/// <param name="photoSize">number of bytes this photo takes</param>
		public void PhotoRemoved(int photoSize)
		{
			numPics--;
			size -= photoSize;
			if ( ListItem != null )
			{
				ListItem.Refresh();
			}
		}

		/// <summary>
		/// Removes a page from album
		/// </summary>
		/// <param name="page">The page to delete</param>
		public void RemovePage(AlbumPage page)
		{
			// The page's counts are subtracted as they stand, so its numPics and size must be
			// current before removal.
			if ( page == null || !page.Parent.Equals(this) ) return;
			pages.Remove(page);
			page.Parent = null;
			this.numPics -= page.numPics;
			this.size -= page.size;
			if ( ListItem != null )
			{
				ListItem.Refresh();
			}
		}
		
		/// <summary>
		/// adds a new page to album
		/// </summary>
		/// <param name="page">The page to add</param>
		public void AddPage(AlbumPage page)
		{
			// A page already in this album is skipped. A page from another album is re-parented
			// but stays in that album's list unless it is removed there first.
			if ( page == null || (page.Parent != null && page.Parent.Equals(this) )) return;
			pages.Add(page);
			page.Parent = this;
			this.numPics += page.numPics;
			this.size += page.size;
			if ( ListItem != null )
			{
				ListItem.Refresh();
			}
		}
		
		/// <summary>
		/// when a page is cleared it doesn't change its status
		/// if we let it call RefreshPages() it will count photos again
		/// so let it tell this album and this album update itself
		/// </summary>
		/// <param name="pagePics">number of photos in page</param>
		/// <param name="pageSize">number of bytes page consumes</param>
		public void PageCleared(int pagePics, int pageSize)
		{
			// The caller passes the page's count and bytes from before it was cleared.
			numPics -= pagePics;
			size -= pageSize;
			if ( ListItem != null )
			{
				ListItem.Refresh();
			}
		}
	}
	
	/// <summary>
	/// maps email users to list of albums from xml
	/// </summary>
	public class UsersAlbums
	{
		private Hashtable allAlbums;

		public UsersAlbums()
		{
			allAlbums = new Hashtable();
		}
		
		/// <summary>
		/// returns list of albums for a given user
		/// create one if not found
		/// </summary>
		/// <param name="user">email user you query for</param>
		/// <returns>arraylist of album datas</returns>
		public ArrayList GetUserAlbums(string user)
		{
			// A lookup alone adds the user with an empty list, so querying a user makes that user
			// appear in GetUsers.
			if ( !allAlbums.ContainsKey(user) )
			{
				allAlbums[user] = new ArrayList();
			}
			return (ArrayList)(allAlbums[user]);
		}
		
		/// <summary>
		/// returns current user's albums
		/// </summary>
		public ArrayList MyAlbums
		{
			get
			{
				return GetUserAlbums(SymphonyMain.Connection.username);
			}
		}
		
		/// <summary>
		/// clears all albums
		/// </summary>
		public void Clear()
		{
			allAlbums.Clear();
		}
		
		public int CountAll()
		{
			int count = 0;
			foreach ( string k in this.allAlbums.Keys )
			{
				ArrayList aal = (ArrayList)allAlbums[k];
				count += aal.Count;
			}
			return count;
		}
		
		public string[] GetUsers()
		{
			// The current user is always placed first, and is given a slot when not yet a key
			// (after Clear, or before the own albums were read).
			int count = allAlbums.Keys.Count;
			if ( !allAlbums.ContainsKey(SymphonyMain.Connection.username) )
			{
				count++;
			}
			string[] keys = new string[count];
			keys[0] = SymphonyMain.Connection.username;
			int i = 1;
			foreach ( string k in allAlbums.Keys )
			{
				if ( !k.Equals(SymphonyMain.Connection.username))
				{
					keys[i] = k;
					i++;
				}
			}
			return keys;
		}

		/// <summary>
		/// remove all albums for an email user
		/// </summary>
		/// <param name="user">the user to remove</param>
		public void RemoveUser(string user)
		{
			try
			{
				ArrayList aal = (ArrayList)allAlbums[user];
				if ( aal != null )
				{
					// The list is emptied in place, so any caller still holding it sees it empty.
					aal.Clear();
				}
				allAlbums.Remove(user);
			}
			catch
			{
			}
		}
	}

	/// <summary>
	/// debug class to simulates an album profile
	/// </summary>
	public class AlbumSimulation
	{
		public AlbumSimulation()
		{
		}
		
		private static ArrayList albums = null;
		public static ArrayList AlbumsList
		{
			get
			{
				if ( albums == null )
				{
					albums = new ArrayList();
				}
				return albums;
			}
		}
		
		public static void Reread()
		{
			// Through AlbumsList, which makes the list when it was never read.
			AlbumsList.Clear();
			// Each subfolder is an album, each of its subfolders is a page, and each file is a
			// photo. Files that FromFile rejects are dropped.
			string desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
			string dirPath = desktop + @"\Jordan\Album simulation";

			DirectoryInfo di = new DirectoryInfo(dirPath);
			DirectoryInfo[] dirs = di.GetDirectories();
			foreach ( DirectoryInfo album in dirs )
			{
				AlbumData ad = new AlbumData();
				ad.title = album.Name;

				DirectoryInfo[] pageDirs = album.GetDirectories();
				foreach ( DirectoryInfo page in pageDirs )
				{
					AlbumPage ap = new AlbumPage(ad);
					ap.title = page.Name;
					
					FileInfo[] files = page.GetFiles();
					foreach ( FileInfo file in files )
					{
						AlbumPhoto photo = ap.CreateNewPhoto();
						try
						{
							photo.FromFile(file.FullName);
						}
						catch
						{
							ap.Photos.Remove(photo);
						}
					}

					// Pages are added straight to Pages, bypassing AddPage, so page and album
					// counts and sizes stay at zero.
					ad.Pages.Add(ap);
				}
				
				albums.Add(ad);
			}
		}
	}
}
