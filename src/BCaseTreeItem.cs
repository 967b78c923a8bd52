namespace elritor
{
	/// <summary>
	/// A class to hold a Backup-Center item to be put into the case
	/// </summary>
	public class BCaseTreeItem
	{
		/// <summary>
		/// Item's info
		/// </summary>
		public BCaseItem Item;
	}
}
