/*
 * A background worker loads the small image of each album photo queued as a thumbnail item, one at
 * a time. AddThumbnail appends and AddThumbnailFirst prepends under the object's lock, mark the
 * item queued and pulse the worker, which in Start waits on that same lock while the list is
 * empty, takes the head item and downloads it in DoRead outside the lock. ClearList aborts the
 * worker with a false flag, which Start resets so the loop keeps going, then marks every queued
 * item out of queue and empties the list. StopThread aborts with a true flag so the thread ends.
 * Nothing is processed until StartThread has run.
 */
using System;
using System.Threading;
using System.Collections;

namespace elritor
{
	public class AlbumThumbnailsThread
	{
		ArrayList thumbnails;
		Thread thread = null;

        public AlbumThumbnailsThread()
        {
			thumbnails = new ArrayList();
		}

		public void StartThread()
		{
			// Only one worker exists at a time; further calls do nothing until StopThread clears
			// the field.
			if(thread != null) return;
			thread = new Thread(new ThreadStart(Start));
			// A background thread does not keep the process running at exit.
			thread.IsBackground = true;
			thread.Start();
		}
		public void StopThread()
		{
			if(thread == null) return;

			lock(this)
			{
				// The true flag tells the catch in Start not to reset the abort, so the loop ends.
				thread.Abort(new SyncBoolean(true));
				thread = null;
			}
		}

		public void ClearList()
		{
			lock(this)
			{
				if(thread != null)
				{
					// The worker is interrupted in its current wait or read, but because the flag
					// is false it resets the abort and goes back to waiting on the emptied list.
					thread.Abort(new SyncBoolean(false));
				}
				foreach(ThumbnailItem item in thumbnails)
				{
					item.PhotoOutOfQueue();
				}
				thumbnails.Clear();
			}
		}

		public void AddThumbnail(ThumbnailItem item)
		{
			lock(this)
			{
				thumbnails.Add(item);
				item.PhotoInQueue();
				// Wakes the worker if it is blocked in Monitor.Wait; Pulse needs the lock to be
				// held.
				Monitor.Pulse(this);
			}
		}

		public void AddThumbnailFirst(ThumbnailItem item)
		{
			lock(this)
			{
				// Index 0 makes this the next item the worker takes.
				thumbnails.Insert(0, item);
				item.PhotoInQueue();
				Monitor.Pulse(this);
			}
		}


		void Start()
		{
			try{
			while(true)
			{
				try{
				ThumbnailItem tbItem = null;
				lock(this)
				{
					// The count is checked again after each wake, so the worker sleeps again if
					// the list is still empty.
					while(thumbnails.Count == 0)
					{
						Monitor.Wait(this);
					}
					tbItem = (ThumbnailItem)thumbnails[0];
					// The item leaves the list under the lock, while the download below runs
					// without it, so callers adding items are not held up.
					thumbnails.Remove(tbItem);
				}
				if(tbItem != null)
				{
					DoRead(tbItem);
				}
				}
				catch(ThreadAbortException e)
				{
					// No state: the runtime ending the thread at exit, which lets it end.
					SyncBoolean f = (SyncBoolean)e.ExceptionState;
					if(f != null && f.GetValue() == false)
					{
						// Cancelling the abort lets the outer while loop go on to the next item.
						Thread.ResetAbort();
					}
				}
				catch{}
			}
			}
			finally
			{
				SymphonyMain.DebugWindow.AddDebug("bye bye");
			}
		}

		void DoRead(ThumbnailItem item)
		{
            System.IO.Stream stream = null;
			try{
            // A Tag that is not an AlbumPhoto makes the cast throw, and the catch below marks the
            // item failed.
            AlbumPhoto photo = (AlbumPhoto)item.Tag;
            int imageLength = 0;
            
            ConnectionStatus status = SymphonyMain.AlbumFunctions.Album_GetImageStream(
                                                                    photo, 
																	AlbumPhotoSize.Small, 
																	out stream,
																	out imageLength);
			// On any non-OK status, a stream that came back is closed and the item is marked
			// failed.
			if(status.Status != ConnectionStatusTypes.StatusOK)
			{
				if(stream != null)
				{
					stream.Close();
					stream = null;
				}
				item.PhotoFailed();
				return;
			}
			// A copy lets the answer be closed, which frees its connection.
			using (System.Drawing.Image streamImage = System.Drawing.Image.FromStream(stream))
			{
				item.Image = new System.Drawing.Bitmap(streamImage);
			}
			stream.Close();
			item.PhotoLoaded();
			}
			catch(System.Exception)
			{
				// Any failure marks the item failed, and errors from closing the stream are
				// ignored.
				item.PhotoFailed();
				try
				{
					if(stream != null)
					{
						stream.Close();
					}
				}
				catch{}
			}
		}
	} // end of class
} // end of namespace
