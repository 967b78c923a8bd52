using System;

namespace elritor
{
	/// <summary>
	/// Group numbers of transfers. Transfers queued together share a group number from 1 up;
	/// a transfer of its own has group INDEPENDENT_TRANSFER.
	/// </summary>
	public class NotificationGroup
	{
		/// <summary>
		/// The group of a transfer that belongs to no group
		/// </summary>
		public const int INDEPENDENT_TRANSFER = 0;
	}
}
