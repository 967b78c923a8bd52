/*
 * Stores a bool whose reads and writes are serialized by locking on the instance itself.
 */
namespace elritor
{
	public class SyncBoolean
	{
		bool val;

		public SyncBoolean()
		{
			val = false;
		}
		public SyncBoolean(bool val)
		{
			this.val = val;
		}
		public bool GetValue()
		{
			lock(this)
			{
				return val;
			}
		}
		public void SetValue(bool val)
		{
			lock(this)
			{
				this.val = val;
			}
		}
	}
}
