using System;
using System.Windows;
using System.Drawing;
using System.Runtime;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.InteropServices;

public class ShellIcon
{
    /// <summary>
    /// Field order and the fixed string sizes follow the shell layout that SHGetFileInfo fills, so
    /// they must not be reordered or resized.
    /// </summary>
    public struct SHFILEINFO
    {
        public IntPtr hIcon;                      //the handle to the icon that represents the file
        public IntPtr iIcon;                      //the index of the icon within the system image list
        public uint dwAttributes;                 //array of values that indicates the attributes of the file object
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szDisplayName;              //the name of the file as it appears in the Windows Shell, or the path and file name of the file that contains the icon representing the file
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string szTypeName;                 //the type of file 
    }

    private class Win32
    {
        /// <summary>
        /// SHGFI_ICON makes the shell create an icon handle that the caller owns, so GetIconIndex
        /// destroys each one once its image list holds a copy.
        /// </summary>
        public const uint SHGFI_ICON = 0x000000100;  // get icon
        public const uint SHGFI_LARGEICON = 0x000000000;  // get large icon
        public const uint SHGFI_SMALLICON = 0x000000001;  // get small icon

        [DllImport("shell32.dll", EntryPoint = "SHGetFileInfo")]
        public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbSizeFileInfo, uint uFlags);

        [DllImport("user32.dll")]
        public static extern bool DestroyIcon(IntPtr hIcon);

    }   
	
    public enum CSIDL: int
    {
        CSIDL_DESKTOPDIRECTORY = 0x0010,        // \Windows\Desktop
        CSIDL_NETHOOD = 0x0013,         		// \Windows\NetHood (Network Neighbours)
        CSIDL_MYDOCUMENTS = 0x0005,				// My Documents folder
		CSIDL_MYPICTURES = 0x0027,				// My Pictures folder
		CSIDL_MYMUSIC = 0x000d,					// My Music folder
		CSIDL_MYVIDEO = 0x000e					// My Video folder
    }

	[DllImport("shell32.dll")]
	public static extern bool SHGetSpecialFolderPath(int hwndOwner, System.Text.StringBuilder lpszPath, CSIDL nFolder, bool fCreate);

	/// <summary>
	/// Raw handles from SHGetFileInfo are listed here; Icon.FromHandle does not take ownership
	/// of them, so each is destroyed once its image list holds a copy.
	/// </summary>
	private ArrayList _smallIconPtrs;     // to clean up the icons after use
	private ArrayList _largeIconPtrs;     // to clean up the icons after use
	private ImageList _smallIconList;     // the list these icons are added to
	private ImageList _largeIconList;     // the list these icons are added to
	
    public ShellIcon(ref ImageList smallIconList, ref ImageList largeIconList)
	{
		_smallIconList = smallIconList;
		_largeIconList = largeIconList;

		_smallIconList.ColorDepth = ColorDepth.Depth32Bit;
		_largeIconList.ColorDepth = ColorDepth.Depth32Bit;
		
        _smallIconPtrs = new ArrayList();
		_largeIconPtrs = new ArrayList();
	} 
	
	public int GetIconIndex(string fileName, bool isSmall)
	{
		SHFILEINFO fileInfo = new SHFILEINFO();

        ArrayList iconPtrs = null;
        ImageList iconList = null;

		try
		{
			if (isSmall)
			{
				// The return value is ignored; on failure hIcon stays zero and Icon.FromHandle
				// throws, which ends in the -1 result.
				Win32.SHGetFileInfo(fileName, 0, ref fileInfo, (uint)Marshal.SizeOf(fileInfo), Win32.SHGFI_ICON | Win32.SHGFI_SMALLICON);
                iconPtrs = _smallIconPtrs;
                iconList = _smallIconList;
			}
			else
			{
				Win32.SHGetFileInfo(fileName, 0, ref fileInfo, (uint)Marshal.SizeOf(fileInfo), Win32.SHGFI_ICON | Win32.SHGFI_LARGEICON);
                iconPtrs = _largeIconPtrs;
                iconList = _largeIconList;
			}
	
			Icon icon = Icon.FromHandle(fileInfo.hIcon);
			// Images are disposed after use, so we'll keep this as a ptr
			iconPtrs.Add(fileInfo.hIcon);
            iconList.Images.Add(icon);
			// The image list keeps its own copy, so the shell's handle is destroyed now.
			Win32.DestroyIcon(fileInfo.hIcon);
			// The new image is always appended, so the index is the last one; the same file asked
			// twice adds a second copy.
			return iconList.Images.Count - 1;
		}
		catch(Exception)
		{
			// -1 means no icon; callers must treat it as an index with no image.
			return -1;
		}
	}

    public static string GetFolderPath(CSIDL folderID)
	{
		// 262 chars leaves room beyond MAX_PATH (260) for the shell to write the path and its
		// terminator.
		System.Text.StringBuilder szDesktopPath = new System.Text.StringBuilder(262);
		// The result is not checked, so an unknown or missing folder comes back as an empty
		// string.
		SHGetSpecialFolderPath(0, szDesktopPath, folderID, false);
		return szDesktopPath.ToString();
	}

}
