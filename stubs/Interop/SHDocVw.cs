// Stands in for the Windows COM library "Microsoft Internet Controls" (shdocvw.dll, namespace
// SHDocVw): the browser application interface and the Internet Explorer window. No page is
// rendered: the window shows the address it was sent to and any posted data and headers.
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace SHDocVw
{
	/// <summary>
	/// A browser application that can be shown and sent to an address.
	/// </summary>
	public interface IWebBrowserApp
	{
		/// <summary>
		/// Shows or hides the browser window.
		/// </summary>
		bool Visible { set; }

		/// <summary>
		/// Goes to URL; PostData (a byte[] or string) is sent as the request body, Headers as extra
		/// request headers. Flags and TargetFrameName are ignored.
		/// </summary>
		void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers);
	}

	/// <summary>
	/// A separate browser window: shows the address, posted data and headers it was sent to.
	/// </summary>
	public class InternetExplorer : Form, IWebBrowserApp
	{
		private TextBox _address;
		private TextBox _details;

		/// <summary>
		/// A hidden, empty window; Visible shows it.
		/// </summary>
		public InternetExplorer()
		{
			_address = new TextBox();
			_address.Dock = DockStyle.Top;
			_address.ReadOnly = true;
			_details = new TextBox();
			_details.Dock = DockStyle.Fill;
			_details.Multiline = true;
			_details.ReadOnly = true;
			_details.ScrollBars = ScrollBars.Both;
			_details.WordWrap = false;
			Controls.Add(_details);
			Controls.Add(_address);
			ClientSize = new Size(480, 240);
			Text = "Internet Explorer";
		}

		/// <summary>
		/// See <see cref="IWebBrowserApp.Navigate"/>.
		/// </summary>
		public void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
		{
			_address.Text = URL;
			Text = URL + " - Internet Explorer";
			_details.Text = Describe(PostData, Headers);
		}

		/// <summary>
		/// The posted data and headers as display text: "" when there are none.
		/// </summary>
		internal static string Describe(object postData, object headers)
		{
			StringBuilder text = new StringBuilder();
			if (headers != null)
			{
				text.Append("Headers:\r\n").Append(headers.ToString().TrimEnd()).Append("\r\n");
			}
			if (postData != null)
			{
				byte[] bytes = postData as byte[];
				string body = bytes != null ? Encoding.UTF8.GetString(bytes) : postData.ToString();
				text.Append("Posted data:\r\n").Append(body.Replace("\r\n", "\n").Replace("\n", "\r\n"));
			}
			return text.ToString();
		}
	}

	/// <summary>
	/// The creatable Internet Explorer object.
	/// </summary>
	public class InternetExplorerClass : InternetExplorer
	{
	}
}
