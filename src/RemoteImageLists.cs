/*
 * Two image lists hold small and large shell icons, one pair per file extension, with the folder
 * icon always at index 0. To get an extension's icon, the code creates an empty temporary file
 * under an unused random name, asks ExtractIcons for both sizes, and deletes the file. The
 * resulting index is cached by extension.
 */
using System.Collections;
using System.Windows.Forms;
using System.IO;

namespace elritor
{
	public class RemoteImageLists
	{
		ImageList smallImages;
		ImageList largeImages;
		Hashtable extensionsIndices;

		public RemoteImageLists(ImageList small, ImageList large)
		{
			smallImages = small;
			largeImages = large;
			extensionsIndices = new Hashtable();
			AddFolderImage();
		}

		/// <summary>
		/// For example, the first ".txt" adds an icon pair at index n and caches it; later ".txt"
		/// names return n without touching disk, while ".TXT" is a separate key.
		/// </summary>
		public int GetImageIndex(string filename)
		{
			string ext = Path.GetExtension(filename);
			if (ext == null)
				return -1;
			if (extensionsIndices.ContainsKey(ext))
				return (int)extensionsIndices[ext];
			string tmp_name = LocalItem.GetRandomName();
			while (File.Exists(tmp_name+ext))
				tmp_name = LocalItem.GetRandomName();
			FileStream tmp_file = File.Create(tmp_name+ext);
			smallImages.Images.Add(ExtractIcons.GetIcon(tmp_name+ext, false, true));
			largeImages.Images.Add(ExtractIcons.GetIcon(tmp_name+ext, false, false));
			// Both lists received exactly one image, so the small list's last index is valid in
			// the large list too.
			int image_index = smallImages.Images.Count-1;
			tmp_file.Close();
			File.Delete(tmp_name+ext);
			extensionsIndices.Add(ext, image_index);
			return image_index;
		}

		public void Clear() 
		{
			smallImages.Images.Clear();
			largeImages.Images.Clear();
			extensionsIndices.Clear();
			// The folder icon is re-added so index 0 still means folder after clearing.
			AddFolderImage();
		}

		private void AddFolderImage()
		{
			string tmp_name = LocalItem.GetRandomName();
			while (Directory.Exists(tmp_name))
				tmp_name = LocalItem.GetRandomName();
			Directory.CreateDirectory(tmp_name);
			smallImages.Images.Add(ExtractIcons.GetIcon(tmp_name, false, true));
			largeImages.Images.Add(ExtractIcons.GetIcon(tmp_name, false, false)); 
			Directory.Delete(tmp_name, true);
		}

		public void EnsureExistence() 
		{
		}
	}
}
