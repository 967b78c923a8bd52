// Stands in for the Windows Forms wrapper of the Internet Explorer browser control (AxSHDocVw,
// generated from shdocvw.dll). A plain Control rather than an AxHost, whose Mono version throws:
// it renders no page but shows the address it was sent to and any posted data and headers.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace AxSHDocVw
{
	/// <summary>
	/// The embedded browser: shows the address it was last sent to.
	/// </summary>
	public class AxWebBrowser : Control, ISupportInitialize
	{
		private TextBox _address;
		private Label _details;

		/// <summary>
		/// Raised when a navigation starts.
		/// </summary>
		public event EventHandler DownloadBegin;

		/// <summary>
		/// An empty browser.
		/// </summary>
		public AxWebBrowser()
		{
			_address = new TextBox();
			_address.Dock = DockStyle.Top;
			_address.ReadOnly = true;
			_details = new Label();
			_details.Dock = DockStyle.Fill;
			_details.UseMnemonic = false;
			Controls.Add(_details);
			Controls.Add(_address);
		}

		/// <summary>
		/// The form that hosts the control (ignored).
		/// </summary>
		public Control ContainingControl
		{
			set { }
		}

		/// <summary>
		/// The control's saved state from the resources (ignored; may be null).
		/// </summary>
		public AxHost.State OcxState
		{
			set { }
		}

		/// <summary>
		/// Starts initialisation (nothing to do).
		/// </summary>
		public void BeginInit()
		{
		}

		/// <summary>
		/// Ends initialisation (nothing to do).
		/// </summary>
		public void EndInit()
		{
		}

		/// <summary>
		/// Goes to URL: shows it with PostData (a byte[] or string) and Headers, then raises
		/// DownloadBegin. Flags and TargetFrameName are ignored.
		/// </summary>
		public void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
		{
			_address.Text = URL;
			_details.Text = SHDocVw.InternetExplorer.Describe(PostData, Headers);
			if (DownloadBegin != null)
			{
				DownloadBegin(this, EventArgs.Empty);
			}
		}
	}
}
