namespace elritor
{
	/// <summary>
	/// Status and Message are fixed when built. Tag may be set afterwards.
	/// </summary>
	public class ConnectionStatus
	{
		public readonly ConnectionStatusTypes Status;
		public readonly string Message;
		public object Tag = null;

		public ConnectionStatus(ConnectionStatusTypes status, string message)
		{
			Message = message;
			Status = status;
		}
	}
		// end of class
} // end of namespace
