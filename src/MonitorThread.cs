using System;
using System.Threading;

namespace elritor
{
	/// <summary>
	/// Asks the server for the mail status every SymphonyMain.Monitor.IntervalSecs on a
	/// background thread. The answer is parsed on the UI timer, not here.
	/// </summary>
	public class MonitorThread
	{
		/// <summary>
		/// Wait used while the interval is not known yet (the UI timer parses it every 10 s)
		/// </summary>
		private const int UnknownIntervalSecs = 10;
		/// <summary>
		/// Set to stop the running thread; null when none runs
		/// </summary>
		private ManualResetEvent stopEvent = null;

		/// <summary>
		/// Starts a new monitoring thread, unless one is running
		/// </summary>
		public void Start()
		{
			lock (this)
			{
				if (stopEvent != null)
				{
					return;
				}
				stopEvent = new ManualResetEvent(false);
				Thread thread = new Thread(new ParameterizedThreadStart(Run));
				thread.IsBackground = true;
				thread.Name = "Monitor";
				thread.Start(stopEvent);
			}
		}

		/// <summary>
		/// Tells the running thread to end, without waiting for it
		/// </summary>
		public void Stop()
		{
			lock (this)
			{
				if (stopEvent != null)
				{
					stopEvent.Set();
					stopEvent = null;
				}
			}
		}

		private void Run(object o)
		{
			ManualResetEvent stop = (ManualResetEvent)o;
			int secs;
			do
			{
				ConnectionStatus stat = SymphonyMain.Connection.Monitor();
				if (stop.WaitOne(0))
				{
					return;
				}
				if (stat.Status != ConnectionStatusTypes.StatusOK)
				{
					SymphonyMain.MainForm.ContinueFunc(stat);
				}
				secs = SymphonyMain.Monitor.IntervalSecs;
			}
			while (!stop.WaitOne((secs > 0 ? secs : UnknownIntervalSecs) * 1000));
		}
	}
}
