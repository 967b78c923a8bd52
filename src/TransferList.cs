/*
 * Queues file transfers and shows each one as a row of a details-view list. TransferDetails keeps
 * a transfer's counters and moves its status from Waiting through Starting, Progressing and Ending
 * to Completed, with Cancelled and Failed as end states that most later calls leave alone. Each
 * change refreshes the transfer's linked TransferItem row. TransferList indexes its rows by
 * uniqueId, refuses a second live transfer of the same origin to another dest, and hands out the
 * first Waiting row through ActivateNextTransfer. Every list member locks the list itself, and
 * that same monitor carries the pulses on add and the blocking stop handshake between
 * RequestStopAndWait and AnnounceStopped.
 */
using System;
using Microsoft.Win32;
using System.Collections;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;
using ICSharpCode.SharpZipLib;
using elritor;
namespace elritor
{
	public class TransferDetails
	{
		public string uniqueId;
		public string displayName;
		public string dest;
		/// <summary>
		/// Set by TransferList.SetGroupAfter on waiting transfers of the matching group; null until
		/// then.
		/// </summary>
		public string after=null;
		/// <summary>
		/// Transfers that share a groupNum can be updated together through SetGroupAfter.
		/// </summary>
		public int groupNum=NotificationGroup.INDEPENDENT_TRANSFER;
		public long totalSize;
		public long bytesSent;
		public TransferStatus status;
		public string message;
		public TransferItem item;
		/// <summary>
		/// Grows only in Send, by the gap since the previous StartSend or Send timestamp.
		/// </summary>
		public TimeSpan timeElapsed;
		public bool zip;
		public bool overwrite=false;
		public TransferType type=TransferType.Briefcase;
		public string ContentType="application/force-download";

		// for internal use only
		private DateTime lastTimeStamp;

		/// <summary>
		/// A transfer waiting in the queue
		/// </summary>
		public TransferDetails(string uniqueId, string displayName, string dest, long totalSize, bool zip, TransferType type)
		{
			this.uniqueId = uniqueId;
			this.displayName = displayName;
			this.dest = dest;
			this.totalSize = totalSize;
			this.zip = zip;
			this.type = type;
			status = TransferStatus.Waiting;
		}
		/// <summary>
		/// Incremented by each Activate call, so it counts how often the transfer was started.
		/// </summary>
		public int Tries=0;
		public object Tag=null; // for a custom use; very unsafe...

		public void Send(int bytes)
		{
			// Updates the transfer data
			DateTime tempTimeStamp=DateTime.Now;
			// StartSend must run before the first Send, because lastTimeStamp is where the gap is
			// measured from.
			timeElapsed+=tempTimeStamp-lastTimeStamp;
			lastTimeStamp=tempTimeStamp;
			// Example: with totalSize 1000, reaching 1000 or more sent bytes moves the status to
			// Ending. A size of zero or less counts as unknown and never ends the transfer here.
			bytesSent+=bytes;
			// fix if more bytes were sent than needed; a cancel stands
			if (totalSize>0)
				if (bytesSent>=totalSize && status!=TransferStatus.Cancelled)
					status=TransferStatus.Ending;
			// refresh the appropriate transfer item, if such exists
			if (item!=null)
				item.Refresh();
		}

		public void Fail(string errMsg)
		{
			// Cancelled and Completed are final here, but a Failed transfer can fail again and
			// take the newer message.
			if (status==TransferStatus.Cancelled || status==TransferStatus.Completed) return;
			message=errMsg;
			status=TransferStatus.Failed;
			// refresh the appropriate transfer item, if such exists
			if (item!=null)
				item.Refresh();
		}

		public void Activate()
		{
			Tries++;
			// Sets Starting whatever the prior status was; ActivateNextTransfer calls this only on
			// Waiting transfers.
			status=TransferStatus.Starting;
			// refresh the appropriate transfer item, if such exists
			if (item!=null)
				item.Refresh();
		}

		public void StartSend()
		{
			// A cancel that came while the transfer was starting stands.
			if (status!=TransferStatus.Cancelled)
				status=TransferStatus.Progressing;
			lastTimeStamp=DateTime.Now;
			// refresh the appropriate transfer item, if such exists
			if (item!=null)
				item.Refresh();
		}

		public void EndSend()
		{
			// A cancel that came while the data was still being sent stands.
			if (status!=TransferStatus.Cancelled)
				status=TransferStatus.Ending;
			// refresh the appropriate transfer item, if such exists
			if (item!=null)
				item.Refresh();
		}

		public void Complete()
		{
			// Unlike Cancel and Fail, this has no guard and overrides any status, Cancelled
			// included.
			status=TransferStatus.Completed;
			// refresh the appropriate transfer item, if such exists
			if (item!=null)
				{
					item.Refresh();
				}
		}

		public void Cancel()
		{
			// Any end state is kept, so cancelling a finished or failed transfer does nothing.
			if (status==TransferStatus.Cancelled || status==TransferStatus.Completed || status==TransferStatus.Failed) return;
			status=TransferStatus.Cancelled;
			// refresh the appropriate transfer item, if such exists
			if (item!=null)
				item.Refresh();
		}

		public int GetPercent()
		{
			if (totalSize<=0) return 0;
			// Example: 250 of 1000 bytes gives 25. A count past the total would give more than
			// 100, so the result is capped.
			int perc=(int)(100.0*bytesSent/totalSize);
			if (perc>100) perc=100;
			return perc;
		}

		public int GetSpeedBytesSec()
		{
			if (timeElapsed.TotalSeconds==0) return 0;
			// Averages over all the time measured, not the latest chunk: 5000 bytes over 2.5 s
			// gives 2000.
			return (int)(bytesSent/timeElapsed.TotalSeconds);
		}

		public int GetTimeLeftSecs()
		{
			int speed=GetSpeedBytesSec();
			// -1 means unknown, which TransferItem.Refresh shows as "???". Example: 10000 total
			// and 4000 sent at 2000 per second gives 3.
			if (speed==0 || totalSize<=0) return -1;
			return (int)(((double)totalSize-bytesSent)/speed);
		}

		public int GetElapsedTimeSecs()
		{
			return (int)(timeElapsed.TotalSeconds);
		}
	}

	public class DefaultStatusNamer:ITransferStatusNamer
	{
		public DefaultStatusNamer()
		{
		}
		
		public string GetName(TransferStatus stat)
		{
			switch (stat) 
			{
				case TransferStatus.Completed:
					return "Completed";
				case TransferStatus.Cancelled:
					return "Cancelled";
				case TransferStatus.Progressing:
					return "Transfering";
				case TransferStatus.Starting:
					return "Starting";
				case TransferStatus.Ending:
					return "Ending";
				case TransferStatus.Waiting:
					return "Waiting";
				case TransferStatus.Failed:
					return "Failed";
				default:
					return "Unknown";
			}
		}
	}

	/// <summary>
	/// A list row bound to one TransferDetails. Tag holds the transfer, and the constructor links
	/// the transfer's item back to this row, so each status change in TransferDetails rewrites the
	/// row.
	/// </summary>
	public class TransferItem:System.Windows.Forms.ListViewItem
	{
		private Color barCompleted=Color.Green;
		private Color barCancelled=Color.DarkRed;
		private Color barFailed=Color.Red;
		private Color barProgressBG=Color.DarkBlue;
		private Color barProgressFG=Color.LightBlue;
		private Color barWaiting=Color.Gray;
		private Color barUnknown=Color.White;
		private Color barText=Color.Black;
		private ITransferStatusNamer namer;

		public TransferItem(TransferDetails trans, ITransferStatusNamer tNamer):base()
		{
			Tag=trans;
			trans.item=this;
			this.Text=trans.displayName;
			namer=tNamer;

			// sub-items: type, status, percent, speed, amount sent, total amount, time left, time elapsed, message
			this.SubItems.Add(trans.type.ToString());
			// Sub-item indices match the owning list's columns, with Text as index 0: type 1,
			// status 2, percent 3, speed 4, sent 5, total 6, time left 7, elapsed 8, message 9.
			// Refresh writes by these indices.
			this.SubItems.Add(namer.GetName(trans.status));
			this.SubItems.Add("0%");
			this.SubItems.Add("");
			this.SubItems.Add(SF_utils.FileSizeToString(0));
			if (trans.totalSize>0)
				this.SubItems.Add(SF_utils.FileSizeToString(trans.totalSize));
			else
				this.SubItems.Add("Unknown size");
			this.SubItems.Add("");
			this.SubItems.Add("");
			this.SubItems.Add("");

		}

		private void DrawProgressBar(Graphics g)
		{
			TransferDetails trans=(TransferDetails)Tag;
			if (trans.status==TransferStatus.Completed)
			{
				// overrides the progress bar for completed transfers
				SubItems[3].Text="100%";
				return;
			}
			// Only a size of exactly zero counts as unknown here; the row then shows text instead
			// of a bar.
			if (trans.totalSize==0)
			{
				// overrides the progress bar for unknown size transfers
				SubItems[3].Text="Unknown size";
				return;
			}
			// The parameterless Refresh passes null, so that path shows a text percentage rather
			// than a bar.
			if (g==null)
			{
				// if we don't have enough information to do drawings, just display the percentages
				SubItems[3].Text=string.Format("{0}%",trans.GetPercent());
				return;
			}
			SubItems[3].Text="";
			int col0Wid=ListView.Columns[0].Width;
			int col1Wid=ListView.Columns[1].Width;
			int col2Wid=ListView.Columns[2].Width;
			// Columns 0 to 2 are summed to reach the Progress column. With the default widths 100,
			// 60 and 80, the bar starts 241 pixels right of the row edge and is 98 wide.
			float startX=Bounds.X+col0Wid+col1Wid+col2Wid+1;
			float startY=Bounds.Y+1;
			float wid=ListView.Columns[3].Width-2;
			float height=Bounds.Height-2;
			Color bgColor;
			switch (trans.status) 
			{
				case TransferStatus.Completed:
					bgColor=barCompleted;
					break;
				case TransferStatus.Cancelled:
					bgColor=barCancelled;
					break;
				case TransferStatus.Progressing:
				case TransferStatus.Starting:
					bgColor=barProgressBG;
					break;
				case TransferStatus.Ending:
					bgColor=barProgressFG;
					break;
				case TransferStatus.Waiting:
					bgColor=barWaiting;
					break;
				case TransferStatus.Failed:
					bgColor=barFailed;
					break;
				default:
					bgColor=barUnknown;
					break;
			}

			Brush bgBrush=new SolidBrush(bgColor);
			g.FillRectangle(bgBrush,startX,startY,wid,height);
			bgBrush.Dispose();
			// Only Progressing gets a fill. Example: at 40 percent of a 98 pixel bar the fill is
			// 39 pixels, because the product is truncated.
			if (trans.status==TransferStatus.Progressing)
			{
				// draw the foreground bar
				Brush fgBrush=new SolidBrush(barProgressFG);
				wid=(int)(trans.GetPercent()/100.0*wid);
				g.FillRectangle(fgBrush,startX,startY,wid,height);
				fgBrush.Dispose();
			}
		}

		/// <summary>
		/// Rewrites the row; from another thread it is done on the list's thread
		/// </summary>
		public void Refresh()
		{
			// A row removed before its posted refresh ran has nothing to rewrite.
			if (SF_utils.OnOwnThread(this.ListView, Refresh) && this.ListView != null)
				Refresh(null);
		}

		public void Refresh(Graphics g)
		{
			// For a row in a TransferList, ListView is that list, so this takes the same monitor
			// as the list's own lock(this) and cannot interleave with adds and removals. The row
			// must still belong to a list.
			lock(ListView)
			{
				TransferDetails trans=(TransferDetails)Tag;
				ForeColor=GetColor(trans.status);
				SubItems[2].Text=namer.GetName(trans.status);
				DrawProgressBar(g);
				SubItems[5].Text=SF_utils.FileSizeToString(trans.bytesSent);
				if (trans.totalSize>0)
					SubItems[6].Text=SF_utils.FileSizeToString(trans.totalSize);
				else
					SubItems[6].Text="Unknown size";
				// Speed and times are shown only while a transfer is running, and are cleared
				// otherwise.
				if (trans.status==TransferStatus.Progressing || trans.status==TransferStatus.Ending || trans.status==TransferStatus.Starting)
				{
					int value=trans.GetSpeedBytesSec();
					if (value>=0)
						SubItems[4].Text=SF_utils.FileSizeToString(value)+"/Sec";
					else
						SubItems[4].Text="???";
					value=trans.GetTimeLeftSecs();
					// GetTimeLeftSecs returns -1 when the speed or size is unknown, which shows as
					// "???".
					if (value>=0)
						SubItems[7].Text=SF_utils.GetTimeRepresentation(value);
					else
						SubItems[7].Text="???";
					value=trans.GetElapsedTimeSecs();
					if (value>=0)
						SubItems[8].Text=SF_utils.GetTimeRepresentation(value);
					else
						SubItems[8].Text="???";
				}
				else
				{
					SubItems[4].Text="";
					SubItems[7].Text="";
					SubItems[8].Text="";
				}
				if (trans.status==TransferStatus.Failed && trans.message!=null)
				{
					SubItems[9].Text=trans.message;
				}
				else
				{
					SubItems[9].Text="";
				}
			}
		}

		/// <summary>
		/// Text colour of the whole row, separate from the bar colours used in DrawProgressBar.
		/// </summary>
		public Color GetColor(TransferStatus stat)
		{
			switch (stat) 
			{
				case TransferStatus.Completed:
					return Color.Green;
				case TransferStatus.Cancelled:
					return Color.DarkRed;
				case TransferStatus.Progressing:
					return Color.Blue;
				case TransferStatus.Starting:
					return Color.DarkBlue;
				case TransferStatus.Ending:
					return Color.DarkBlue;
				case TransferStatus.Waiting:
					return Color.Black;
				case TransferStatus.Failed:
					return Color.Red;
				default:
					return Color.Gray;
			}
		}

		public TransferDetails GetTransfer()
		{
			return (TransferDetails)Tag;			
		}
	}

	/// <summary>
	/// Details-view list that owns the transfer rows. Its members lock this object, which is also
	/// the monitor used to pulse and to wait in the stop handshake.
	/// </summary>
	public class TransferList:System.Windows.Forms.ListView
	{
		private System.Windows.Forms.ColumnHeader typeHeader;
		private System.Windows.Forms.ColumnHeader nameHeader;
		private System.Windows.Forms.ColumnHeader statusHeader;
		private System.Windows.Forms.ColumnHeader progressHeader;
		private System.Windows.Forms.ColumnHeader speedHeader;
		private System.Windows.Forms.ColumnHeader sentHeader;
		private System.Windows.Forms.ColumnHeader sizeHeader;
		private System.Windows.Forms.ColumnHeader timeLeftHeader;
		private System.Windows.Forms.ColumnHeader timeElapsedHeader;
		private System.Windows.Forms.ColumnHeader errMsgHeader;

		private ITransferStatusNamer namer;
		private TransferItem activeItem;
		/// <summary>
		/// Maps each uniqueId to an ArrayList of the TransferItem rows with that id, since one
		/// origin may appear in several rows.
		/// </summary>
		private Hashtable transTable;
		/// <summary>
		/// stopRequested and stopped form the handshake between RequestStopAndWait and
		/// AnnounceStopped.
		/// </summary>
		private bool stopRequested;
		private bool stopped;
		private string threadMessage=null;

		public string ThreadMessage
		{
			get 
			{
				string ret=null;
				lock (this)
				{
					ret=threadMessage;
				}
				return ret;
			}
			set
			{
				lock (this)
				{
					threadMessage=value;
				}
			}
		}

		public TransferList():base()
		{
			InitializeComponent();
			namer=new DefaultStatusNamer();
			activeItem=null;
			transTable=new Hashtable();
			stopRequested=false;
		}

		private void InitializeComponent() 
		{
			typeHeader = new System.Windows.Forms.ColumnHeader();
			nameHeader = new System.Windows.Forms.ColumnHeader();
			statusHeader = new System.Windows.Forms.ColumnHeader();
			progressHeader = new System.Windows.Forms.ColumnHeader();
			speedHeader = new System.Windows.Forms.ColumnHeader();
			sentHeader = new System.Windows.Forms.ColumnHeader();
			sizeHeader = new System.Windows.Forms.ColumnHeader();
			timeLeftHeader = new System.Windows.Forms.ColumnHeader();
			timeElapsedHeader = new System.Windows.Forms.ColumnHeader();
			errMsgHeader = new System.Windows.Forms.ColumnHeader();
			Name = "TransferList";
			View = System.Windows.Forms.View.Details;
			this.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { nameHeader, typeHeader, statusHeader, progressHeader, speedHeader, sentHeader, sizeHeader, timeLeftHeader, timeElapsedHeader,errMsgHeader});
			FullRowSelect=true;
			typeHeader.Text="Type";
			typeHeader.Width=60;
			nameHeader.Text="Name";
			nameHeader.Width=100;
			statusHeader.Text="Status";
			statusHeader.Width=80;
			progressHeader.Text="Progress";
			progressHeader.Width=100;
			speedHeader.Text="Speed";
			speedHeader.Width=90;
			sentHeader.Text="Sent";
			sentHeader.Width=60;
			sizeHeader.Text="Total";
			sizeHeader.Width=60;
			timeLeftHeader.Text="Time left";
			timeLeftHeader.Width=100;
			timeElapsedHeader.Text="Time elapsed";
			timeElapsedHeader.Width=100;
			errMsgHeader.Text="Message";
			errMsgHeader.Width=150;
		}

		public void setNamer(ITransferStatusNamer tNamer)
		{
			namer=tNamer;
		}

		/// <summary>
		/// Adds a row even if the same origin is already queued or running; the result is always
		/// true.
		/// </summary>
		public bool ForceAddTransfer(TransferDetails transfer)
		{
			lock (this)
			{
				ArrayList list=null;
				if (transTable.ContainsKey(transfer.uniqueId))
				{
					list=(ArrayList)transTable[transfer.uniqueId];
				}
				else
				{
					list=new ArrayList();
					transTable[transfer.uniqueId]=list;
				}
				TransferItem item=new TransferItem(transfer,namer);
				Items.Add(item);
				list.Add(item);
				// Wakes one thread blocked in Monitor.Wait on this list, if any, so it can see the
				// new row.
				Monitor.Pulse(this);
				return true;
			}
		}

		// adds a transfer to the transfer-list
		// if a transfer with the same origin already exists, return false
		public bool AddTransfer(TransferDetails transfer)
		{
			lock (this)
			{
				ArrayList list=null;
				bool alreadyOrigin=false;
				// Examples: a live transfer with this uniqueId and the same dest means nothing is
				// added and true is returned. One with another dest returns false. If every row
				// with this id is finished, a new row is added.
				if (transTable.ContainsKey(transfer.uniqueId))
				{
					list=(ArrayList)transTable[transfer.uniqueId];
					for (int i=0;i<list.Count;i++)
					{
						TransferDetails t=((TransferItem)(list[i])).GetTransfer();
						if (t.status==TransferStatus.Waiting || t.status==TransferStatus.Ending || t.status==TransferStatus.Starting || t.status==TransferStatus.Progressing)
						{
							if (transfer.dest.Equals(t.dest)) return true; // already being transfered
							alreadyOrigin=true;
						}
					}
					if (alreadyOrigin) return false;
				}
				else
				{
					list=new ArrayList();
					transTable[transfer.uniqueId]=list;
				}
				TransferItem item=new TransferItem(transfer,namer);
				Items.Add(item);
				list.Add(item);
				Monitor.Pulse(this);
				return true;
			}
		}

		// Cancels an already added transfer
		public void CancelTransfer(ListViewItem listItem)
		{
			lock(this)
			{
				// The cast throws for rows that are not TransferItem. Clearing activeItem makes
				// GetActiveTransfer return null afterwards.
				TransferItem item=(TransferItem)listItem;
				item.GetTransfer().Cancel();
				if (item.Equals(activeItem))
					activeItem=null;
			}
		}

		public bool RemoveIndex(int index)
		{
			lock (this)
			{
				if (index<0 || index>=Items.Count) return false;
				TransferDetails t=((TransferItem)Items[index]).GetTransfer();
				if (t==null) return false;
				return RemoveTransfer(t);
			}
		}

		public bool RemoveTransfer(TransferDetails transfer)
		{
			lock (this)
			{
				if (!transTable.ContainsKey(transfer.uniqueId))
					 return false;
				ArrayList list;
				list=(ArrayList)transTable[transfer.uniqueId];
				for (int i=0;i<list.Count;i++)
				{
					TransferItem item=(TransferItem)list[i];
					TransferDetails t=item.GetTransfer();
					// Removes the row of this transfer, not another one re-added with the same dest;
					// the key is dropped once its list is empty.
					if (t==transfer)
					{
						// remove
						if (activeItem!=null && activeItem.Equals(item))
							activeItem=null;
						this.Items.Remove(item);
						list.RemoveAt(i);
						if (list.Count==0)
							transTable.Remove(transfer.uniqueId);
						return true;
					}
				}
				return false;
			}
		}

		public void RemoveNonWaitingOrActive()
		{
			lock (this)
			{
				for (int i=0;i<Items.Count;i++)
				{
					TransferItem item=(TransferItem)Items[i];
					TransferDetails trans=item.GetTransfer();
					// Removal shifts later rows down one place, so i steps back to avoid skipping
					// the next row.
					if (trans.status==TransferStatus.Cancelled || trans.status==TransferStatus.Completed || trans.status==TransferStatus.Failed)
						if (RemoveTransfer(trans))
							i--;
				}
			}
			
		}

		/// <summary>
		/// Monitor.Wait releases the lock while blocked, so the other side can take it and call
		/// AnnounceStopped. The loop rechecks stopped after each wake, and without an
		/// AnnounceStopped call this never returns.
		/// </summary>
		public void RequestStopAndWait(string msg)
		{
			lock (this)
			{
				threadMessage=msg;
				stopRequested=true;
				stopped=false;
				Monitor.Pulse(this);
				while (!stopped)
					Monitor.Wait(this);
			}
		}

		public void RequestStopAndWait()
		{
			RequestStopAndWait(null);
		}

		public bool WasStopRequested()
		{
			bool ret=false;
			lock (this)
			{
				ret=stopRequested;
			}
			return ret;
		}

		public void AnnounceStopped()
		{
			// Resets the request and the message so a later RequestStopAndWait starts fresh, then
			// wakes the waiting requester.
			lock (this)
			{
				threadMessage=null;
				stopped=true;
				stopRequested=false;
				Monitor.Pulse(this);
			}
		}

		public void ClearTransfers()
		{
			lock (this)
			{
				// Drops every row and the id table, the active transfer included, without
				// cancelling any of them.
				this.Items.Clear();
				activeItem=null;
				transTable.Clear();
			}
		}

		public int CountActiveAndWaiting()
		{
			int actual=0;
			lock (this)
			{
				for (int i=0;i<Items.Count;i++)
				{
					TransferItem curr=(TransferItem)Items[i];
					TransferDetails trans=curr.GetTransfer();
					// Counts Waiting, Starting, Progressing and Ending rows, and any other status
					// outside the three end states.
					if (trans.status==TransferStatus.Cancelled || trans.status==TransferStatus.Completed || trans.status==TransferStatus.Failed) continue;
					actual++;
				}
			}
			return actual;
		}

		public TransferDetails GetActiveTransfer()
		{
			TransferDetails ret=null;
			lock (this)
			{
				if (activeItem==null) return null;
				ret=activeItem.GetTransfer();
			}
			return ret;			
		}

		// sets the 'after' field of all of the transfers of group num
		public void SetGroupAfter(int group, string after)
		{
			// Locks the list, as the other members do: rows are added and removed meanwhile.
			lock (this)
			{
				foreach(TransferItem it in this.Items)
				{
					TransferDetails trans=it.GetTransfer();
					// Only transfers still Waiting are changed; a running transfer of the group
					// keeps its value.
					if (trans.groupNum==group && trans.status==TransferStatus.Waiting) 
					{
						trans.after=after;
						SymphonyMain.DebugWindow.AddDebug("set after="+after);

					}
				}
			}
		}

		// activate the next waiting transfer and return it
		public TransferDetails ActivateNextTransfer()
		{
			int nextTrans=-1;
			lock (this)
			{
				nextTrans=-1;
				// Scans in list order, so transfers start in the order their rows were added. If
				// none is Waiting, the loop ends at Items.Count.
				for (nextTrans=0;nextTrans<Items.Count;nextTrans++ )
				{
					TransferDetails trans=(TransferDetails)Items[nextTrans].Tag;
					if (trans.status==TransferStatus.Waiting)
						break;
				}
				if (nextTrans<0 || nextTrans>=Items.Count)
				{
					activeItem=null;
					return null;
				}
				// The previous activeItem is replaced without any change to its status.
				activeItem=(TransferItem)Items[nextTrans];
				TransferDetails ret=activeItem.GetTransfer();
				ret.Activate();
				return ret;
			}
		}
	}
}
