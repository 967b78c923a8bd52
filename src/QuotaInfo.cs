/*
 * Keeps the latest quota figures read from a quota XML node and raises Updated after each accepted
 * update. When the node has a hex TimeStamp, it is compared with the last accepted one so that
 * older data is dropped; a node without a timestamp is always applied.
 */
using System;
using System.Xml;

namespace elritor
{
	public class QuotaInfo
	{
		public string TotalQuota;
		public string FreeQuota;
		public string UsedQuota;
		public string TotalFolders;
		public string TotalFiles;
		public string NumFolders;
		public string NumFiles;
		public int PercentageUsed;

		public event QuotaUpdatedEventHandler Updated;

		public void UpdateQuotas(XmlNode quotaRoot)
		{
			string time = SF_utils.getSonInnerText(quotaRoot, "TimeStamp");
			if(time != null && time.Length > 0)
			{
				long nowTime = SF_utils.HexToLong(time);
				// Equal timestamps still pass, so a repeated node with the same stamp is applied
				// again.
				if(lastUpdateTime > nowTime)
				{
					return;
				}
				lastUpdateTime = nowTime;
			}

			TotalQuota = SF_utils.getSonInnerText(quotaRoot, "totalQuota");
			FreeQuota = SF_utils.getSonInnerText(quotaRoot, "freeQuota");
			UsedQuota = SF_utils.getSonInnerText(quotaRoot, "usedQuota");
			TotalFolders = SF_utils.getSonInnerText(quotaRoot, "totalFolders");
			TotalFiles = SF_utils.getSonInnerText(quotaRoot, "totalFiles");
			NumFolders = SF_utils.getSonInnerText(quotaRoot, "folders");
			NumFiles = SF_utils.getSonInnerText(quotaRoot, "files");
			try{
				// A missing or non-numeric percentage gives 0 instead of failing the whole update.
				PercentageUsed = Convert.ToInt32(SF_utils.getSonInnerText(quotaRoot, "percentageUsedQuota"));
			}catch{
				PercentageUsed = 0;
			}

			// Raise QuotaUpdated event
			if(Updated != null)
			{
				Updated(this, new EventArgs());
			}
		}
		/// <summary>
		/// Starts at 0, so any first timestamp at or above zero is accepted.
		/// </summary>
		private long lastUpdateTime = 0;
	} // end of class


} // end of namespace
