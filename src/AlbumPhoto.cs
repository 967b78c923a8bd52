using System;
using System.IO;
using System.Xml;
using System.Drawing;

namespace elritor
{
	/// <summary>
	/// Holds all the data associated with an Album Photo
	/// </summary>
	public class AlbumPhoto
	{
		public string id;
		public string title;
		public string desc;
		public string fileName;
		public int fileSize=0;
		public uint uploadDate;
		public uint picDate;
		public string flash;
		public string focalLength;
		public string fNumber;
		public string exposureTime;
		public int width;
		public int height;
		public string producer;
		public string model;
		public bool isLink;
		public bool MirroringSelection;
		/// <summary>
		/// The thumbnail control showing this photo, or null when it is not shown.
		/// </summary>
		private ThumbnailItem item = null;
		private Image thumbnail;

		/// <summary>
		/// Gets the title of the photo. If not set, returns the filename.
		/// </summary>
		public string Title
		{
			get
			{
				if (title != null)
				{
					return title;
				}
				return fileName;
			}
		}


		/// <summary>
		/// Gets or sets the ThumbnailItem instance that contains
		/// this AlbumPhoto object. Setting an item either tells it that
		/// the thumbnail is loaded or queues it for loading.
		/// </summary>
		public ThumbnailItem Item
		{
			set
			{
				item = value;
				if (item == null)
				{
					return;
				}
				// An already loaded image is handed over directly; otherwise the item is queued on
				// the thumbnail thread, which loads it later.
				if (this.status == ThumbnailStatus.Loaded)
				{
					item.PhotoLoaded();
				}
				else
				{
					SymphonyMain.AlbumThumbnailsThread.AddThumbnail(item);
				}
			}
			get
			{
				return item;
			}
		}

		/// <summary>
		/// Gets the thumbnail image, or null while it is not loaded.
		/// </summary>
		public Image Thumbnail
		{
			get
			{
				if (this.status != ThumbnailStatus.Loaded)
				{
					return null;
				}
				return thumbnail;
			}
			set
			{
				thumbnail = value;
			}
		}

		public AlbumPhotoListItem ListItem = null;

		/// <summary>
		/// Only Loaded exposes the thumbnail image; every other state returns null.
		/// </summary>
		private enum ThumbnailStatus {Start,Loaded, Waiting, OnHold, Failed};
		private ThumbnailStatus status;
		public AlbumPage Parent;

		public AlbumPhoto(AlbumPage page)
		{
			this.Parent = page;
			this.status = ThumbnailStatus.Start;
			item = null;
		}
		public void PhotoLoaded()
		{
			status = ThumbnailStatus.Loaded;
		}
		public void PhotoFailed()
		{
			status = ThumbnailStatus.Failed;
		}
		public void PhotoInQueue()
		{
			status = ThumbnailStatus.Waiting;
		}
		public void PhotoOutOfQueue()
		{
			status = ThumbnailStatus.OnHold;
		}

		/// <summary>
		/// Loads the object from an image which is on the local drive
		/// </summary>
		/// <param name="path">Path to the picture</param>
		public void FromFile(string path)
		{
			this.title = Path.GetFileName(path);
			// Image.FromFile throws on a missing or unreadable file, so fields set before it may
			// be left filled while the rest are not.
			// Disposed once the thumbnail is made, which frees the file and the image's memory.
			using (Image im = Image.FromFile(path))
			{
				this.width = im.Width;
				this.height = im.Height;
				FileInfo file = new FileInfo(path);
				// The cast truncates files of 2 GB or more.
				this.fileSize = (int)file.Length;
				thumbnail = ThumbnailItem.CreateThumbnail(im);
			}
		}

		/// <summary>
		/// Loads the object from an xml message
		/// </summary>
		/// <param name="photoXml">The XMLElement containing the tags</param>
		public void FromXml(XmlNode photoXml)
		{
			//Get the tags
			id = SF_utils.getSonInnerText(photoXml,"ID");
			title = SF_utils.getSonInnerTextHandleBR(photoXml,"Title");
			desc = SF_utils.getSonInnerTextHandleBR(photoXml,"Desc");
			fileName = SF_utils.getSonInnerText(photoXml,"FileName");
			// Sizes and times are read from hexadecimal text.
			this.fileSize = (int)SF_utils.HexToLong(SF_utils.getSonInnerText(photoXml,"Size"));
			width = Convert.ToInt32(SF_utils.getSonInnerText(photoXml,"Width"));
			height = Convert.ToInt32(SF_utils.getSonInnerText(photoXml,"Height"));
			// The link flag is true only for the exact text "YES"; this throws if the tag is
			// absent.
			this.isLink = (SF_utils.getSonInnerText(photoXml,"link").Equals("YES"));
			this.uploadDate = SF_utils.HexToLong(SF_utils.getSonInnerText(photoXml,"UploadTime"));
			string temp_date = SF_utils.getSonInnerText(photoXml,"PicDate");
			// A missing picture date is stored as 0.
			if (temp_date != null)
			{
				this.picDate = SF_utils.HexToLong(temp_date);
			}
			else
			{
				this.picDate = 0;
			}
			this.flash = SF_utils.getSonInnerText(photoXml, "Flash");
			this.focalLength = SF_utils.getSonInnerText(photoXml, "FocalLength");
			this.fNumber = SF_utils.getSonInnerText(photoXml, "FNumber");
			this.exposureTime = SF_utils.getSonInnerText(photoXml, "ExposureTime");
			this.producer = SF_utils.getSonInnerText(photoXml, "Producer");
			this.model = SF_utils.getSonInnerText(photoXml, "Model");
		}

		/// <summary>
		/// Two photos are equal when their types match exactly and their ids match; subclasses
		/// never compare equal. Throws if id is null.
		/// </summary>
		public override bool Equals(object o)
		{
			if (o == null)
			{
				return false;
			}
			if (!o.GetType().Equals(typeof(AlbumPhoto)))
			{
				return false;
			}
			if (id.Equals(((AlbumPhoto)o).id))
			{
				return true;
			}
			return false;
		}
		public override int GetHashCode()
		{
			// Hashes only id, consistent with Equals.
			return id.GetHashCode()+typeof(AlbumPhoto).GetHashCode();
		}
	}
}
