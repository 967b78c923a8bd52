/*
 * Folder preference panel that lays out grouped controls for general, version-control and
 * permission settings. Its event handlers keep each text box or radio usable only while the option
 * that governs it is selected. The read and read-write user boxes follow their "following users"
 * radio, the notification radios follow the notification checkbox, and the address box follows its
 * radio. Every child control is a public field, so its value can be read from outside the class.
 */
using System.Windows.Forms;
using System.Drawing;
using System;

namespace elritor
{
	public class BCFolderPref : UserControl
	{
		public GroupBox grSettings;
		public Label lbReadWriteAuth;
		public RadioButton rdReadAll;
		public GroupBox grRead;
		public CheckBox chUpadteAll;
		public RadioButton rdNotificationsList;
		public GroupBox grVersion;
		public RadioButton rdReadWriteAll;
		public ComboBox cbCheckout;
		public Label lbSave1;
		public Button button1;
		public TextBox txReadList;
		public Label lbSave2;
		public Label lbReadWrite;
		public TextBox txReadWriteList;
		public GroupBox grReadWrite;
		public TextBox txReadAuthList;
		public Label lbCheckout;
		public Label lbReadAuth;
		public Label lbRead;
		public RadioButton rdReadList;
		public CheckBox chNotifications;
		public GroupBox grPermissions;
		public RadioButton rdNotificationsAll;
		public RadioButton rdReadWriteList;
		public TextBox txReadWriteAuthList;
		public TextBox txNotificationsList;
		public CheckBox chStrict;
		public ComboBox cbNumberVersions;

		public BCFolderPref()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.cbNumberVersions = new System.Windows.Forms.ComboBox();
			this.chStrict = new System.Windows.Forms.CheckBox();
			this.txNotificationsList = new System.Windows.Forms.TextBox();
			this.txReadWriteAuthList = new System.Windows.Forms.TextBox();
			this.rdReadWriteList = new System.Windows.Forms.RadioButton();
			this.rdNotificationsAll = new System.Windows.Forms.RadioButton();
			this.grPermissions = new System.Windows.Forms.GroupBox();
			this.chNotifications = new System.Windows.Forms.CheckBox();
			this.rdReadList = new System.Windows.Forms.RadioButton();
			this.lbRead = new System.Windows.Forms.Label();
			this.lbReadAuth = new System.Windows.Forms.Label();
			this.lbCheckout = new System.Windows.Forms.Label();
			this.txReadAuthList = new System.Windows.Forms.TextBox();
			this.grReadWrite = new System.Windows.Forms.GroupBox();
			this.txReadWriteList = new System.Windows.Forms.TextBox();
			this.lbReadWrite = new System.Windows.Forms.Label();
			this.lbSave2 = new System.Windows.Forms.Label();
			this.txReadList = new System.Windows.Forms.TextBox();
			this.button1 = new System.Windows.Forms.Button();
			this.lbSave1 = new System.Windows.Forms.Label();
			this.cbCheckout = new System.Windows.Forms.ComboBox();
			this.rdReadWriteAll = new System.Windows.Forms.RadioButton();
			this.grVersion = new System.Windows.Forms.GroupBox();
			this.rdNotificationsList = new System.Windows.Forms.RadioButton();
			this.chUpadteAll = new System.Windows.Forms.CheckBox();
			this.grRead = new System.Windows.Forms.GroupBox();
			this.rdReadAll = new System.Windows.Forms.RadioButton();
			this.lbReadWriteAuth = new System.Windows.Forms.Label();
			this.grSettings = new System.Windows.Forms.GroupBox();
			this.grPermissions.SuspendLayout();
			this.grReadWrite.SuspendLayout();
			this.grVersion.SuspendLayout();
			this.grRead.SuspendLayout();
			this.grSettings.SuspendLayout();
			this.SuspendLayout();
			// 
			// cbNumberVersions
			// 
			this.cbNumberVersions.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cbNumberVersions.Items.AddRange(new object[] {
																  "1",
																  "2",
																  "3",
																  "4",
																  "5",
																  "6",
																  "7",
																  "8",
																  "9",
																  "10"});
			this.cbNumberVersions.Location = new System.Drawing.Point(58, 20);
			this.cbNumberVersions.Name = "cbNumberVersions";
			this.cbNumberVersions.Size = new System.Drawing.Size(32, 21);
			this.cbNumberVersions.TabIndex = 7;
			this.cbNumberVersions.Text = "1";
			// 
			// chStrict
			// 
			this.chStrict.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.chStrict.Location = new System.Drawing.Point(8, 48);
			this.chStrict.Name = "chStrict";
			this.chStrict.Size = new System.Drawing.Size(136, 16);
			this.chStrict.TabIndex = 3;
			this.chStrict.Text = "Strict version control.";
			// 
			// txNotificationsList
			// 
			this.txNotificationsList.Enabled = false;
			this.txNotificationsList.Location = new System.Drawing.Point(40, 91);
			this.txNotificationsList.MaxLength = 500;
			this.txNotificationsList.Name = "txNotificationsList";
			this.txNotificationsList.Size = new System.Drawing.Size(176, 21);
			this.txNotificationsList.TabIndex = 6;
			this.txNotificationsList.Text = "";
			// 
			// txReadWriteAuthList
			// 
			this.txReadWriteAuthList.Enabled = false;
			this.txReadWriteAuthList.Location = new System.Drawing.Point(48, 289);
			this.txReadWriteAuthList.MaxLength = 500;
			this.txReadWriteAuthList.Name = "txReadWriteAuthList";
			this.txReadWriteAuthList.Size = new System.Drawing.Size(176, 21);
			this.txReadWriteAuthList.TabIndex = 11;
			this.txReadWriteAuthList.Text = "";
			// 
			// rdReadWriteList
			// 
			this.rdReadWriteList.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.rdReadWriteList.Location = new System.Drawing.Point(16, 48);
			this.rdReadWriteList.Name = "rdReadWriteList";
			this.rdReadWriteList.Size = new System.Drawing.Size(128, 16);
			this.rdReadWriteList.TabIndex = 2;
			this.rdReadWriteList.Text = "The following users:";
			this.rdReadWriteList.CheckedChanged += new System.EventHandler(this.RdReadWriteListCheckedChanged);
			// 
			// rdNotificationsAll
			// 
			this.rdNotificationsAll.Enabled = false;
			this.rdNotificationsAll.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.rdNotificationsAll.Location = new System.Drawing.Point(24, 57);
			this.rdNotificationsAll.Name = "rdNotificationsAll";
			this.rdNotificationsAll.Size = new System.Drawing.Size(176, 16);
			this.rdNotificationsAll.TabIndex = 4;
			this.rdNotificationsAll.Text = "All members of this briefcase.";
			// 
			// grPermissions
			// 
			this.grPermissions.Controls.Add(this.txReadWriteAuthList);
			this.grPermissions.Controls.Add(this.grRead);
			this.grPermissions.Controls.Add(this.grReadWrite);
			this.grPermissions.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.grPermissions.Location = new System.Drawing.Point(248, 8);
			this.grPermissions.Name = "grPermissions";
			this.grPermissions.Size = new System.Drawing.Size(264, 336);
			this.grPermissions.TabIndex = 15;
			this.grPermissions.TabStop = false;
			this.grPermissions.Text = "Permissions";
			// 
			// chNotifications
			// 
			this.chNotifications.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.chNotifications.Location = new System.Drawing.Point(7, 37);
			this.chNotifications.Name = "chNotifications";
			this.chNotifications.Size = new System.Drawing.Size(129, 21);
			this.chNotifications.TabIndex = 3;
			this.chNotifications.Text = "Send notifications to:";
			this.chNotifications.CheckedChanged += new System.EventHandler(this.ChNotificationsCheckedChanged);
			// 
			// rdReadList
			// 
			this.rdReadList.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.rdReadList.Location = new System.Drawing.Point(16, 50);
			this.rdReadList.Name = "rdReadList";
			this.rdReadList.Size = new System.Drawing.Size(128, 16);
			this.rdReadList.TabIndex = 2;
			this.rdReadList.Text = "The following users:";
			this.rdReadList.CheckedChanged += new System.EventHandler(this.RdReadListCheckedChanged);
			// 
			// lbRead
			// 
			this.lbRead.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbRead.Location = new System.Drawing.Point(8, 17);
			this.lbRead.Name = "lbRead";
			this.lbRead.Size = new System.Drawing.Size(144, 15);
			this.lbRead.TabIndex = 0;
			this.lbRead.Text = "Enable read only access to:";
			// 
			// lbReadAuth
			// 
			this.lbReadAuth.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbReadAuth.Location = new System.Drawing.Point(32, 95);
			this.lbReadAuth.Name = "lbReadAuth";
			this.lbReadAuth.Size = new System.Drawing.Size(160, 16);
			this.lbReadAuth.TabIndex = 4;
			this.lbReadAuth.Text = "and any user authenticated by:";
			// 
			// lbCheckout
			// 
			this.lbCheckout.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbCheckout.Location = new System.Drawing.Point(8, 72);
			this.lbCheckout.Name = "lbCheckout";
			this.lbCheckout.Size = new System.Drawing.Size(120, 16);
			this.lbCheckout.TabIndex = 5;
			this.lbCheckout.Text = "Cancel check out after";
			// 
			// txReadAuthList
			// 
			this.txReadAuthList.Enabled = false;
			this.txReadAuthList.Location = new System.Drawing.Point(32, 112);
			this.txReadAuthList.MaxLength = 500;
			this.txReadAuthList.Name = "txReadAuthList";
			this.txReadAuthList.Size = new System.Drawing.Size(176, 21);
			this.txReadAuthList.TabIndex = 5;
			this.txReadAuthList.Text = "";
			// 
			// grReadWrite
			// 
			this.grReadWrite.Controls.Add(this.lbReadWriteAuth);
			this.grReadWrite.Controls.Add(this.txReadWriteList);
			this.grReadWrite.Controls.Add(this.rdReadWriteList);
			this.grReadWrite.Controls.Add(this.rdReadWriteAll);
			this.grReadWrite.Controls.Add(this.lbReadWrite);
			this.grReadWrite.Location = new System.Drawing.Point(16, 168);
			this.grReadWrite.Name = "grReadWrite";
			this.grReadWrite.Size = new System.Drawing.Size(232, 152);
			this.grReadWrite.TabIndex = 13;
			this.grReadWrite.TabStop = false;
			this.grReadWrite.Text = "Read and Write";
			// 
			// txReadWriteList
			// 
			this.txReadWriteList.Enabled = false;
			this.txReadWriteList.Location = new System.Drawing.Point(32, 72);
			this.txReadWriteList.MaxLength = 500;
			this.txReadWriteList.Name = "txReadWriteList";
			this.txReadWriteList.Size = new System.Drawing.Size(176, 21);
			this.txReadWriteList.TabIndex = 3;
			this.txReadWriteList.Text = "";
			// 
			// lbReadWrite
			// 
			this.lbReadWrite.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbReadWrite.Location = new System.Drawing.Point(8, 16);
			this.lbReadWrite.Name = "lbReadWrite";
			this.lbReadWrite.Size = new System.Drawing.Size(168, 16);
			this.lbReadWrite.TabIndex = 0;
			this.lbReadWrite.Text = "Enable read and write access to:";
			// 
			// lbSave2
			// 
			this.lbSave2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbSave2.Location = new System.Drawing.Point(94, 24);
			this.lbSave2.Name = "lbSave2";
			this.lbSave2.Size = new System.Drawing.Size(48, 16);
			this.lbSave2.TabIndex = 2;
			this.lbSave2.Text = "versions.";
			// 
			// txReadList
			// 
			this.txReadList.Enabled = false;
			this.txReadList.Location = new System.Drawing.Point(32, 70);
			this.txReadList.MaxLength = 500;
			this.txReadList.Name = "txReadList";
			this.txReadList.Size = new System.Drawing.Size(176, 21);
			this.txReadList.TabIndex = 3;
			this.txReadList.Text = "";
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(48, 32);
			this.button1.Name = "button1";
			this.button1.TabIndex = 0;
			this.button1.Text = "button1";
			// 
			// lbSave1
			// 
			this.lbSave1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbSave1.Location = new System.Drawing.Point(8, 24);
			this.lbSave1.Name = "lbSave1";
			this.lbSave1.Size = new System.Drawing.Size(56, 16);
			this.lbSave1.TabIndex = 0;
			this.lbSave1.Text = "Save last";
			// 
			// cbCheckout
			// 
			this.cbCheckout.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cbCheckout.Items.AddRange(new object[] {
															"1 day",
															"2 days",
															"4 days",
															"1 week"});
			this.cbCheckout.Location = new System.Drawing.Point(121, 69);
			this.cbCheckout.Name = "cbCheckout";
			this.cbCheckout.Size = new System.Drawing.Size(63, 21);
			this.cbCheckout.TabIndex = 8;
			this.cbCheckout.Text = "1 day";
			// 
			// rdReadWriteAll
			// 
			this.rdReadWriteAll.Checked = true;
			this.rdReadWriteAll.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.rdReadWriteAll.Location = new System.Drawing.Point(16, 32);
			this.rdReadWriteAll.Name = "rdReadWriteAll";
			this.rdReadWriteAll.Size = new System.Drawing.Size(120, 16);
			this.rdReadWriteAll.TabIndex = 1;
			this.rdReadWriteAll.TabStop = true;
			this.rdReadWriteAll.Text = "All Cylerex users.";
			// 
			// grVersion
			// 
			this.grVersion.Controls.Add(this.cbCheckout);
			this.grVersion.Controls.Add(this.cbNumberVersions);
			this.grVersion.Controls.Add(this.lbCheckout);
			this.grVersion.Controls.Add(this.chStrict);
			this.grVersion.Controls.Add(this.lbSave2);
			this.grVersion.Controls.Add(this.lbSave1);
			this.grVersion.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.grVersion.Location = new System.Drawing.Point(8, 200);
			this.grVersion.Name = "grVersion";
			this.grVersion.Size = new System.Drawing.Size(233, 100);
			this.grVersion.TabIndex = 14;
			this.grVersion.TabStop = false;
			this.grVersion.Text = "Version Control";
			// 
			// rdNotificationsList
			// 
			this.rdNotificationsList.Enabled = false;
			this.rdNotificationsList.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.rdNotificationsList.Location = new System.Drawing.Point(24, 74);
			this.rdNotificationsList.Name = "rdNotificationsList";
			this.rdNotificationsList.Size = new System.Drawing.Size(176, 16);
			this.rdNotificationsList.TabIndex = 5;
			this.rdNotificationsList.Text = "The folowing email addresses:";
			this.rdNotificationsList.CheckedChanged += new System.EventHandler(this.RdNotificationsListCheckedChanged);
			// 
			// chUpadteAll
			// 
			this.chUpadteAll.Checked = true;
			this.chUpadteAll.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chUpadteAll.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.chUpadteAll.Location = new System.Drawing.Point(8, 16);
			this.chUpadteAll.Name = "chUpadteAll";
			this.chUpadteAll.Size = new System.Drawing.Size(223, 24);
			this.chUpadteAll.TabIndex = 0;
			this.chUpadteAll.Text = "Update all sub folders and files settings.";
			// 
			// grRead
			// 
			this.grRead.Controls.Add(this.txReadAuthList);
			this.grRead.Controls.Add(this.lbReadAuth);
			this.grRead.Controls.Add(this.txReadList);
			this.grRead.Controls.Add(this.rdReadList);
			this.grRead.Controls.Add(this.rdReadAll);
			this.grRead.Controls.Add(this.lbRead);
			this.grRead.Location = new System.Drawing.Point(16, 16);
			this.grRead.Name = "grRead";
			this.grRead.Size = new System.Drawing.Size(232, 144);
			this.grRead.TabIndex = 12;
			this.grRead.TabStop = false;
			this.grRead.Text = "Read Only";
			// 
			// rdReadAll
			// 
			this.rdReadAll.Checked = true;
			this.rdReadAll.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.rdReadAll.Location = new System.Drawing.Point(16, 33);
			this.rdReadAll.Name = "rdReadAll";
			this.rdReadAll.Size = new System.Drawing.Size(120, 16);
			this.rdReadAll.TabIndex = 1;
			this.rdReadAll.TabStop = true;
			this.rdReadAll.Text = "All Cylerex users.";
			// 
			// lbReadWriteAuth
			// 
			this.lbReadWriteAuth.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbReadWriteAuth.Location = new System.Drawing.Point(32, 96);
			this.lbReadWriteAuth.Name = "lbReadWriteAuth";
			this.lbReadWriteAuth.Size = new System.Drawing.Size(160, 16);
			this.lbReadWriteAuth.TabIndex = 4;
			this.lbReadWriteAuth.Text = "and any user authenticated by:";
			// 
			// grSettings
			// 
			this.grSettings.Controls.Add(this.txNotificationsList);
			this.grSettings.Controls.Add(this.rdNotificationsList);
			this.grSettings.Controls.Add(this.rdNotificationsAll);
			this.grSettings.Controls.Add(this.chNotifications);
			this.grSettings.Controls.Add(this.chUpadteAll);
			this.grSettings.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.grSettings.Location = new System.Drawing.Point(8, 40);
			this.grSettings.Name = "grSettings";
			this.grSettings.Size = new System.Drawing.Size(233, 128);
			this.grSettings.TabIndex = 13;
			this.grSettings.TabStop = false;
			this.grSettings.Text = "General Settings";
			// 
			// BCFolderPref
			// 
			this.Controls.Add(this.grPermissions);
			this.Controls.Add(this.grVersion);
			this.Controls.Add(this.grSettings);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Name = "BriefcasePref";
			this.Size = new System.Drawing.Size(520, 360);
			this.grPermissions.ResumeLayout(false);
			this.grReadWrite.ResumeLayout(false);
			this.grVersion.ResumeLayout(false);
			this.grRead.ResumeLayout(false);
			this.grSettings.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private void ChNotificationsCheckedChanged(object sender, System.EventArgs e)
		{
			// Unchecking also clears both radios. If the list radio was checked, that change fires
			// RdNotificationsListCheckedChanged, which disables the address box as well.
			if (chNotifications.Checked)
			{
				this.rdNotificationsAll.Enabled = true;
				this.rdNotificationsList.Enabled = true;
			}
			else 
			{
				this.rdNotificationsAll.Enabled = false;
				this.rdNotificationsList.Enabled = false;
				this.rdNotificationsAll.Checked = false;
				this.rdNotificationsList.Checked = false;
			}
		}

		private void RdNotificationsListCheckedChanged(object sender, System.EventArgs e)
		{
			// CheckedChanged fires on unchecking too, so picking the other radio in the group
			// lands in the else branch and disables the box.
			if (rdNotificationsList.Checked)
				this.txNotificationsList.Enabled = true;
			else
				this.txNotificationsList.Enabled = false;
		}

		private void RdReadListCheckedChanged(object sender, System.EventArgs e)
		{
			// The user list box and the authenticated-by box are enabled together and disabled
			// together when the other radio is picked.
			if (rdReadList.Checked)
			{
				this.txReadList.Enabled = true;
				this.txReadAuthList.Enabled = true;
			}
			else
			{
				this.txReadList.Enabled = false;
				this.txReadAuthList.Enabled = false;

			}

		}

		private void RdReadWriteListCheckedChanged(object sender, System.EventArgs e)
		{
			if (rdReadWriteList.Checked)
			{
				this.txReadWriteList.Enabled = true;
				this.txReadWriteAuthList.Enabled = true;
			}
			else
			{
				this.txReadWriteList.Enabled = false;
				this.txReadWriteAuthList.Enabled = false;
			}
		}

		public void BtSaveClick(object sender, System.EventArgs e)
		{
			
		}

		public void BtCancelClick(object sender, System.EventArgs e)
		{
			// Hides the control rather than disposing it, so entered values remain in the fields.
			this.Hide();
		}

	}

	public class UpdateEventArgs : System.EventArgs
	{
		/// <summary>
		/// Stays true unless something sets it to false.
		/// </summary>
		public bool Success = true;
	}

}
