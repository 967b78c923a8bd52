/*
 * A queue of pending updates shared between threads, with every operation locked on SyncRoot.
 * AddItem enqueues one item update with its parent ID. AddTree drops everything pending and
 * enqueues a whole-tree update. NextUpdate hands updates out in order.
 */
using System;
using System.Collections;

namespace elritor
{
	public class BCaseUpdate
	{
		public BCaseUpdateType type;
		public object update;
		public string parentID;

		public BCaseUpdate()
		{
		}
	}

	public class BCaseUpdateQueue : Queue
	{
		public BCaseUpdateQueue()
		{
		}

		public void AddItem(BCItem item, string parentID)
		{
			lock (SyncRoot)
			{
				BCaseUpdate item_update = new BCaseUpdate();
				item_update.type 	 = BCaseUpdateType.UpdateItem;
				item_update.update 	 = item;
				item_update.parentID = parentID;
				Enqueue(item_update);
			}		
		}

		public void AddTree(ConnectionOutputStream treeData)
		{
			lock (SyncRoot)
			{
				BCaseUpdate tree_update = new BCaseUpdate();
				tree_update.type   = BCaseUpdateType.UpdateTree;
				tree_update.update = treeData;
				// The full tree replaces any item updates still queued, so those are discarded
				// first.
				Clear();
				Enqueue(tree_update);
			}		
		}

		public BCaseUpdate NextUpdate()
		{
			lock (SyncRoot)
				try {
					return (BCaseUpdate)Dequeue();
				} catch (InvalidOperationException) {
					return null;
				}
		}

		public void EmptyQueue()
		{
			lock (SyncRoot)
			{
				Clear();
			}
		}

	}
}
