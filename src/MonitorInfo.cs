/*
 * Holds mail monitor state parsed from a list of TimerRec records. Another thread sets
 * MonitorXmlRoot under the object's lock, which marks Changed; UpdateFromXml then, under the same
 * lock, rebuilds the new-mail links, reads the interval, message totals, quota and mail-in
 * counter, raises Updated and clears the flag. HasNewMail compares the current and previous
 * mail-in counter and junk counts to decide whether anything but junk arrived. LinkClicked removes
 * a link and takes its count off TotalNewMessages.
 */
using System;
using System.Xml;
using System.Collections;
using System.Windows.Forms;

namespace elritor
{
	public class MonitorInfo
	{
		// user settings
		//
		public int IntervalSecs = -1;
		private XmlNode monitorXmlRoot = null;
		private bool changed = false;

		// Monitor state
		//
		private ArrayList MailLinks = new ArrayList();
		public string InboxTotalMessages = null;
		public string TotalMessages = null;
		public string TotalNewMessages = null;

		/// <summary>
		/// Junk link message counts from this update and the one before.
		/// </summary>
		private uint NewJunk = 0;
		private uint OldNewJunk = 0;

		/// <summary>
		/// Mail-in counters from this update and the one before; SetMailInCounter moves the current
		/// value into the old one.
		/// </summary>
		private uint OldMailInCounter = 0;
		private uint MailInCounter = 0;

		public bool IgnoreJunk = true;

		// events
		//
		public event MonitorUpdatedEventHandler Updated;

		//-----------------------------------------------------------------------------------
		// Synchronized fields
		//
		public XmlNode MonitorXmlRoot
		{
			// Setting the root only stores it and marks it changed; parsing waits for
			// UpdateFromXml.
			set { lock(this) { monitorXmlRoot = value; changed = true;} }
		}

		public bool Changed { get { lock(this) { return changed; } } }

		/// <summary>
		/// Returns every state field to its initial value without taking the lock; Updated
		/// subscribers are kept.
		/// </summary>
		public void Reset()
		{
			IntervalSecs = -1;
			monitorXmlRoot = null;
			changed = false;
			MailLinks = new ArrayList();
			InboxTotalMessages = null;
			TotalMessages = null;
			TotalNewMessages = null;
			NewJunk = 0;
			OldNewJunk = 0;
			OldMailInCounter = 0;
			MailInCounter = 0;
			IgnoreJunk = true;
		}

		public void UpdateFromXml()
		{
			try
			{
            lock(this)
            {
				// Clearing also moves NewJunk into OldNewJunk, so the last junk count becomes the
				// baseline for HasNewMail; with no junk record there is no new junk.
				ClearLinks();
				string tag = null;
				string val = null;
				XmlNode links = null;
				for(XmlNode rec=SF_utils.getSon(monitorXmlRoot, "TimerRec"); rec != null; 
							rec = SF_utils.getSibling(rec,         "TimerRec"))
                {
					tag = SF_utils.getSonInnerText(rec, "Key");
					if(tag.Equals("NewMailData"))
					{
						links = SF_utils.getSon(rec, "Value");
						NewMailLink l = new NewMailLink();
						l.FolderID = SF_utils.getSonInnerText(links, "FolderID");
						l.FolderName = SF_utils.getSonInnerText(links, "FolderName");
						// A non-numeric count throws into the outer catch, which ends the update
						// without raising Updated or clearing changed.
						l.MsgCount = Convert.ToInt32(SF_utils.getSonInnerText(links, "NewMailsCount"));
						AddMailLink(l);
					}
					else if(tag.Equals("QuotaInfo"))
					{
						XmlNode quotaNode = SF_utils.getSon(rec, "Value");
						// The whole quota node is handed to the connection.
						SymphonyMain.Connection.UpdateQuotas(quotaNode);
					}
					else
					{
						val = SF_utils.getSonInnerText(rec, "Value");
						if(tag.Equals("TimerInterval"))
						{
							IntervalSecs = Convert.ToInt32(val);
						}
						else if(tag.Equals("InboxTotalMessages"))
						{
							InboxTotalMessages = val;
						}
						else if(tag.Equals("TotalMessages"))
						{
							TotalMessages = val;
						}
						else if(tag.Equals("TotalNewMessages"))
						{
							TotalNewMessages = val;
						}
						else if(tag.Equals("MailInCount"))
						{
							SetMailInCounter(val);
						}
					}
				}
				DoneUpdating();

				changed = false;		// don't ever update again unless some
										// other thread updates it	
            }
			}
			catch{}
		}
		//
		// helper
		//
		public void DoneUpdating()
		{
			if(Updated != null)
			{
				Updated(this, new EventArgs());
			}
		}

		// Mail Links functions
		//
		public void AddMailLink(NewMailLink link)
		{
			MailLinks.Add(link);

            // Only a link whose folder id is "junk" sets the junk count, and a later junk link in
            // the same update overwrites it.
            if(link.FolderID == "junk")
            {
                NewJunk = (uint)link.MsgCount;
            }
		}

		public int CountLinks()
		{
			return MailLinks.Count;
		}

		public void ClearLinks()
		{
			MailLinks.Clear();
			OldNewJunk = NewJunk;
			NewJunk = 0;
		}

		public void LinkClicked(NewMailLink link)
		{
			MailLinks.Remove(link);
            if(link.FolderID == "junk")
            {
                OldNewJunk = 0;
                NewJunk = 0;
            }
			// A null total converts to 0. For example, total "5" and a link of 3 gives "2", while
			// a link of 7 is clamped to "0".
			int totalNew = Convert.ToInt32(TotalNewMessages);
			totalNew -= link.MsgCount;
			if(totalNew < 0)
			{
				totalNew = 0;
			}
			TotalNewMessages = totalNew.ToString();

			if(Updated != null)
			{
				Updated(this, new EventArgs());
			}
		}

		public NewMailLink GetLink(int index)
		{
			if(index < 0 || index >= MailLinks.Count)
			{
				return null;
			}
			return (NewMailLink)MailLinks[index];
		}

		public void SetMailInCounter(string hexVal)
		{
			OldMailInCounter = MailInCounter;
			// The counter arrives as hex text.
			MailInCounter = SF_utils.HexToLong(hexVal);
		}

		public bool HasNewMail()
		{
			if(TotalNewMessages == "0")
			{
				return false;
			}

			// The uint difference is cast to int, so old 10 and new 13 gives 3, while a drop from
			// 13 to 10 wraps and casts to -3, which means no new mail.
			int mailInDelta = (int)(MailInCounter - OldMailInCounter);

			// When junk is not ignored, any rise in the counter counts as new mail.
			if(IgnoreJunk == false)
			{
				return mailInDelta > 0;
			}

			if(mailInDelta <= 0)
			{
				return false;
			}

			int totalNewInt = Convert.ToInt32(TotalNewMessages);

			// If every new message is junk, for example total 4 and NewJunk 4, there is no new
			// mail.
			if(totalNewInt == NewJunk)
			{
				return false;
			}

			int newJunkDelta = (int)(NewJunk - OldNewJunk);

			// If junk rose by the same amount as the counter, for example a counter rise of 2 and
			// junk going from 3 to 5, all arrivals were junk.
			if(newJunkDelta == mailInDelta)
			{
				return false;
			}

			return true;
		}
	} // end of class
} // end of namespace
