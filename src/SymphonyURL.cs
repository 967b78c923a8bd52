using System.Web;

namespace elritor
{
	/// <summary>
	/// postData and headers are untyped and stay null unless set.
	/// </summary>
	public class SymphonyURL
	{
		// fields
		//
		public string url;
		public object postData = null;
		public object headers = null;
	}
} // end of namespace
