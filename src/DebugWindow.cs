/*
 * A debug window collects entries, each a list title plus optional detail text. Entries are added
 * only while debugging is switched on. Selecting an entry shows its detail in the text box, and
 * "Save to log" appends that detail to a text file on the desktop. DebugOn and DebugOff set the
 * flag under lock(this) and show or hide the window.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace elritor
{
	/// <summary>
	/// ToString supplies the text the ListBox shows; GetData returns the detail, which stays null
	/// for the title-only constructor.
	/// </summary>
	internal class DebugItem : object
	{
		string Title;
		string Data = null;
		public DebugItem(string name)
		{
			Title = name;
		}
		public DebugItem(string name, string data)
		{
			Title = name;
			Data = data;
		}
		public DebugItem(string name, Stream data)
		{
			Title = name;
			// The whole stream is read into a string, and closing the reader also closes the
			// caller's stream.
			StreamReader sr = new StreamReader(data);
			Data = sr.ReadToEnd();
			sr.Close();
		}
		public DebugItem(Exception e)
		{
			Title = e.GetType().Name;
			Data = e.Message + "\r\n======================\r\n" + e.StackTrace;
		}
		public DebugItem(string name, Exception e)
		{
			Title = name;
			Data = e.GetType().Name + ": " + e.Message + "\r\n======================\r\n" + e.StackTrace;
		}

		public override string ToString()
		{
			return Title;
		}

		public string GetData()
		{
			return Data;
		}
	}

	public class DebugWindow : System.Windows.Forms.Form
	{
		/// <summary>
		/// Read and written only under lock(this), so an AddDebug call on one thread sees a
		/// DebugOff made on another.
		/// </summary>
		private bool debugOn = false;
		private System.Windows.Forms.Button btSave;
		private System.Windows.Forms.Button btClearAll;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.CheckBox chkAutoJump;
		private System.Windows.Forms.ListBox debugList;

		public DebugWindow()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.debugList = new System.Windows.Forms.ListBox();
			this.chkAutoJump = new System.Windows.Forms.CheckBox();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.btClearAll = new System.Windows.Forms.Button();
			this.btSave = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// debugList
			// 
			this.debugList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.debugList.Location = new System.Drawing.Point(0, 0);
			this.debugList.Name = "debugList";
			this.debugList.Size = new System.Drawing.Size(272, 238);
			this.debugList.TabIndex = 0;
			this.debugList.SelectedIndexChanged += new System.EventHandler(this.DebugListSelectedIndexChanged);
			// 
			// chkAutoJump
			// 
			this.chkAutoJump.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.chkAutoJump.Location = new System.Drawing.Point(368, 256);
			this.chkAutoJump.Name = "chkAutoJump";
			this.chkAutoJump.Size = new System.Drawing.Size(152, 16);
			this.chkAutoJump.TabIndex = 4;
			this.chkAutoJump.Text = "Auto-jump to last item";
			// 
			// textBox1
			// 
			this.textBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.textBox1.Location = new System.Drawing.Point(272, 0);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBox1.Size = new System.Drawing.Size(312, 245);
			this.textBox1.TabIndex = 2;
			this.textBox1.Text = "";
			// 
			// btClearAll
			// 
			this.btClearAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btClearAll.Location = new System.Drawing.Point(88, 252);
			this.btClearAll.Name = "btClearAll";
			this.btClearAll.Size = new System.Drawing.Size(88, 24);
			this.btClearAll.TabIndex = 3;
			this.btClearAll.Text = "Clear All";
			this.btClearAll.Click += new System.EventHandler(this.BtClearAllClick);
			// 
			// btSave
			// 
			this.btSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btSave.Enabled = false;
			this.btSave.Location = new System.Drawing.Point(184, 252);
			this.btSave.Name = "btSave";
			this.btSave.Size = new System.Drawing.Size(160, 24);
			this.btSave.TabIndex = 1;
			this.btSave.Text = "Save to log";
			this.btSave.Click += new System.EventHandler(this.BtSaveClick);
			// 
			// DebugWindow
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(584, 286);
			this.ControlBox = false;
			this.Controls.Add(this.chkAutoJump);
			this.Controls.Add(this.btClearAll);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.btSave);
			this.Controls.Add(this.debugList);
			this.Name = "DebugWindow";
			this.Text = "DebugWindow";
			this.ResumeLayout(false);

		}

		public void DebugOn()
		{
			lock (this)
			{
				debugOn = true;
			}
			Show();
		}

		public void DebugOff()
		{
			lock (this)
			{
				debugOn = false;
			}
			Hide();
		}

		/// <summary>
		/// While debugging is off the message is dropped, not buffered.
		/// </summary>
		public void AddDebug(string msg)
		{
			lock (this)
			{
				if (debugOn)
				{
					debugList.Items.Add(new DebugItem(msg));
					debugList.Refresh();
					// Selecting the new last entry raises SelectedIndexChanged, which shows that
					// entry's detail at once.
					AutoSelectLast();
				}
			}
		}

		public void AddDebug(string name, Exception e)
		{
			lock (this)
			{
				if (debugOn)
				{
					debugList.Items.Add(new DebugItem(name, e));
					debugList.Refresh();
					AutoSelectLast();
				}
			}
		}

		public void AddDebug(Exception e)
		{
			lock (this)
			{
				if (debugOn)
				{
					debugList.Items.Add(new DebugItem(e));
					debugList.Refresh();
					AutoSelectLast();
				}
			}
		}

		public void AddDebug(string msg, string data)
		{
			lock (this)
			{
				if (debugOn)
				{
					debugList.Items.Add(new DebugItem(msg, data));
					debugList.Refresh();
					AutoSelectLast();
				}
			}
		}

		public void AddDebug(string msg, Stream data)
		{
			lock (this)
			{
				if (debugOn)
				{
					debugList.Items.Add(new DebugItem(msg, data));
					debugList.Refresh();
					AutoSelectLast();
				}
			}
		}

		private void BtSaveClick(object sender, System.EventArgs e)
		{
			if (debugList.SelectedItem != null)
			{
				DebugItem di = (DebugItem)debugList.SelectedItem;
				if (di.GetData() != null)
				{
					string Desktop = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);	
					// The true argument opens the file in append mode, creating it if absent, so
					// repeated saves accumulate entries.
					StreamWriter sw = new StreamWriter(String.Format("{0}\\virtual_log.txt", Desktop), true);
					sw.Write(di.GetData());
					sw.Close();
				}
			}
		}

		private void AutoSelectLast()
		{
			// Called while AddDebug already holds lock(this); SelectLast takes the same lock
			// again, which C# monitors allow on the same thread.
			if (chkAutoJump.Checked)
				SelectLast();
		}

		public void SelectLast()
		{
			lock (this)
			{
				if (debugList.Items.Count > 0)
					debugList.SelectedIndex = debugList.Items.Count-1;
			}
		}

		/// <summary>
		/// With nothing selected, the text box and the save button keep their current state.
		/// </summary>
		private void DebugListSelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (debugList.SelectedItem != null)
			{
				DebugItem di = (DebugItem)debugList.SelectedItem;
				if (di.GetData() != null)
				{
					textBox1.Text = di.GetData();
					btSave.Enabled = true;
					return;
				}
				// A title-only entry clears the detail pane and disables saving, because there is
				// nothing to write.
				textBox1.Text = "";
				btSave.Enabled = false;
			}
		}

		private void BtClearAllClick(object sender, System.EventArgs e)
		{
			debugList.Items.Clear();
			textBox1.Text = "";
			btSave.Enabled = false;
		}

	}
}
