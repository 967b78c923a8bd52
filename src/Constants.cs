using System;

namespace elritor
{
	/// <summary>
	/// Constants shared by the program's parts
	/// </summary>
	public class Constants
	{
		/// <summary>
		/// The views of the briefcase lists, as the preferences store them
		/// </summary>
		public enum ElriTorViewTypes
		{
			VirtFolderViewLarge = 0,
			VirtFolderViewSmall = 1,
			VirtFolderViewDetails = 2
		}
	}
}
