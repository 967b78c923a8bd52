/*
 * Holds pairs of an album photo and an integer index in a first-in, first-out queue. Adding,
 * taking and clearing each lock the queue's SyncRoot, so these calls can come from different
 * threads.
 */
using System;

namespace elritor
{
	public class AlbumUpdate
	{
		public AlbumPhoto Photo;
		public int Index;
		
		public AlbumUpdate(AlbumPhoto photo, int index)
		{
			Photo = photo;
			Index = index;
		}
	}
	public class AlbumUpdateQueue : System.Collections.Queue
	{
		public AlbumUpdateQueue()
		{
		}

		public void AddUpdate(AlbumPhoto p, int index)
		{
			lock (this.SyncRoot)
			{
				Enqueue(new AlbumUpdate(p, index));
			}
		}

		/// <summary>
		/// On an empty queue Dequeue throws InvalidOperationException, which becomes a null return.
		/// </summary>
		public AlbumUpdate NextUpdate()
		{
			lock (this.SyncRoot)
			{
				try
				{
					return (AlbumUpdate)Dequeue();
				}
				catch (System.InvalidOperationException)
				{
					return null;
				}
			}
		}

		public void EmptyQueue()
		{
			lock (this.SyncRoot)
			{
				Clear();
			}
		}
	}
}
