using System;
using System.Drawing;

namespace elritor
{
	/// <summary>
	/// Icons for local items. No art is drawn or asked of the system: each is a blank
	/// placeholder of 16 or 32 pixels.
	/// </summary>
	public class ExtractIcons
	{
		/// <summary>
		/// The icon for path (a blank placeholder whatever the path and selection); 16 pixels if
		/// small, else 32.
		/// </summary>
		public static Icon GetIcon(string path, bool selected, bool small)
		{
			return MakeIcon(small);
		}

		/// <summary>
		/// A new blank icon, 16 pixels if small, else 32.
		/// </summary>
		internal static Icon MakeIcon(bool small)
		{
			int size = small ? 16 : 32;
			return Icon.FromHandle(new Bitmap(size, size).GetHicon());
		}
	}
}
