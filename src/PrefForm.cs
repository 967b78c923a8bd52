namespace elritor
{
	using System;
	using SHDocVw;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	
	public class PrefForm : System.Windows.Forms.Form
	{
		
		private System.ComponentModel.IContainer components;
		public System.Windows.Forms.CheckBox chkNotifyTransfer;
		private System.Windows.Forms.CheckBox chkPopupAutoClose;
		private System.Windows.Forms.Button BtUploadFolder;
		private System.Windows.Forms.CheckBox chkJunk;
		
		private System.Windows.Forms.RadioButton rdLnkInner;
		private System.Windows.Forms.ComboBox cmbDefaultTab;
		public System.Windows.Forms.TextBox txtDownloadFolder;
		private System.Windows.Forms.RadioButton rdPopupNever;
		private System.Windows.Forms.Label lbDownloadFolder;
		private System.Windows.Forms.NumericUpDown popupAutoCloseSecs;
		private System.Windows.Forms.ToolTip toolTip1;
		public System.Windows.Forms.TextBox txtUploadFolder;
		
		private System.Windows.Forms.GroupBox grpLinkLocation;
		private System.Windows.Forms.CheckBox chkStartMin;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.RadioButton rdLnkNewWin;
		private System.Windows.Forms.RadioButton rdPopupTray;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Panel popupAutoClosePanel;
		private System.Windows.Forms.GroupBox grpPopup;
		private System.Windows.Forms.RadioButton rdPopupAlways;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btAccountPref;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lbUploadFolder;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button btDownloadFolder;
		private System.Windows.Forms.Label lbDefaultTab;
		private System.Windows.Forms.NumericUpDown timeoutSecs;
		
		/// <summary>
		/// These field initializers run before the constructor body, so SymphonyMain.Prefs and
		/// SymphonyMain.MainForm must already be set when a PrefForm is created.
		/// </summary>
		public Pref myPref            = SymphonyMain.Prefs;
		public MainForm myProg = SymphonyMain.MainForm;
		
		/// <summary>
		/// Null means no download folder has been picked since the last OK or Cancel; OK writes a
		/// non-null value to Pref.
		/// </summary>
		private string newDefaultDownloadFolderPath;
		private string oldDefaultDownloadFolderTxt;
		
		private string newDefaultUploadFolderID;
		private string oldDefaultUploadFolderTxt;
		
		/// <summary>
		/// Last committed values: the constructor reads them, OK replaces them and Cancel restores
		/// the controls from them.
		/// </summary>
		private bool origStartMin;
		private bool origNotifyTransfer;
        private string origPopup;
        private int origAutoClosePopup;
        private string origDefaultTab;
        private bool origLinksNewWin;
        private bool origPopupOnJunk;
        private int origTimeoutRequests;
		
		public RemoteTreeForm remTree;
		
		/// <summary>
		/// When true, BtUploadFolderClick builds a new RemoteTreeForm before showing it; this class
		/// itself only resets the flag to false.
		/// </summary>
		public bool remoteTreeClosed = false;
		
		
		// constructor
		public PrefForm()
		{
			
			// Required for Windows Form Designer support
			InitializeComponent();
			
			remTree = new RemoteTreeForm(myProg.remoteTreeView, this);

			newDefaultDownloadFolderPath = null;
			oldDefaultDownloadFolderTxt = null;
			
			newDefaultUploadFolderID = null;
			oldDefaultUploadFolderTxt = null;


            // An empty or missing stored text falls back to "Desktop" and is saved at once,
            // without waiting for OK; only the text is saved, not a path.
            txtDownloadFolder.Text = myPref.GetString(PrefStrings.DefaultDownloadFolderTxt);
			if ((txtDownloadFolder.Text == null) || (txtDownloadFolder.Text == "")) {
                txtDownloadFolder.Text = "Desktop";
				myPref.SetString(PrefStrings.DefaultDownloadFolderTxt, txtDownloadFolder.Text);
			}

			txtUploadFolder.Text = myPref.GetString(PrefStrings.DefaultUploadFolderTxt);
			if ((txtUploadFolder.Text == null) || (txtUploadFolder.Text == "")) {
				// The upload folder text falls back to the connection's username and is likewise
				// saved immediately.
				txtUploadFolder.Text = SymphonyMain.Connection.username;
				myPref.SetString(PrefStrings.DefaultUploadFolderTxt, txtUploadFolder.Text);
			}


            origStartMin = myPref.GetBool(PrefStrings.StartMinimized);
			chkStartMin.Checked = origStartMin;

            origNotifyTransfer = myPref.GetBool(PrefStrings.NotifyTransfer);
			chkNotifyTransfer.Checked = origNotifyTransfer;

            origPopup = myPref.GetString(PrefStrings.PopupOnNewMail);
			// Setting Checked raises RdPopupCheckedChanged, which enables or disables the
			// auto-close panel and junk box. A stored value matching none of the three keeps the
			// designer default, "always".
			if ((origPopup == null) || (origPopup.Equals("never"))) {
				rdPopupNever.Checked = true;
			}
			else if (origPopup.Equals("tray")) {
				rdPopupTray.Checked = true;
			}
			else if (origPopup.Equals("always")){
				rdPopupAlways.Checked = true;
			}

            origAutoClosePopup = myPref.GetInt(PrefStrings.PopupAutoClose);
			// Zero stands for auto-close off. Any other value goes into a spin box limited to
			// 1..120, and its Value setter throws for numbers outside that range.
			if (origAutoClosePopup == 0) {
				chkPopupAutoClose.Checked = false;
			}
			else {
				chkPopupAutoClose.Checked = true;
				popupAutoCloseSecs.Value = (decimal) origAutoClosePopup;
			}

            origDefaultTab = myPref.GetString(PrefStrings.DefaultTab);
			if (origDefaultTab == "General") {
				cmbDefaultTab.SelectedIndex = 0;
			}
			else if (origDefaultTab == "Briefcase") {
				cmbDefaultTab.SelectedIndex = 1;
			}
			else if (origDefaultTab == "Album") {
				cmbDefaultTab.SelectedIndex = 2;
			}
			else {
				cmbDefaultTab.SelectedIndex = 0;
                myPref.SetString(PrefStrings.DefaultTab, "General");
			}
			
            origPopupOnJunk = myPref.GetBool(PrefStrings.PopupOnJunk);
			// The checkbox reads "Do not popup on junk mail", so it shows the negation of
			// PopupOnJunk.
			chkJunk.Checked = (! origPopupOnJunk);
			
            origLinksNewWin = myPref.GetBool(PrefStrings.LinksInNewWindow);
			rdLnkNewWin.Checked = origLinksNewWin;
			rdLnkInner.Checked = (! origLinksNewWin);


            origTimeoutRequests = myPref.GetInt(PrefStrings.TimeoutRequests);
			// The spin box has Minimum 10 and no Maximum set, so the default Maximum of 100
			// applies and the stored timeout must fall within 10..100.
			timeoutSecs.Value = (decimal) origTimeoutRequests;
		}
		
		
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PrefForm));
			this.timeoutSecs = new System.Windows.Forms.NumericUpDown();
			this.lbDefaultTab = new System.Windows.Forms.Label();
			this.btDownloadFolder = new System.Windows.Forms.Button();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.lbUploadFolder = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.btAccountPref = new System.Windows.Forms.Button();
			this.btOK = new System.Windows.Forms.Button();
			this.rdPopupAlways = new System.Windows.Forms.RadioButton();
			this.grpPopup = new System.Windows.Forms.GroupBox();
			this.popupAutoClosePanel = new System.Windows.Forms.Panel();
			this.btCancel = new System.Windows.Forms.Button();
			this.rdPopupTray = new System.Windows.Forms.RadioButton();
			this.rdLnkNewWin = new System.Windows.Forms.RadioButton();
			this.label3 = new System.Windows.Forms.Label();
			this.chkStartMin = new System.Windows.Forms.CheckBox();
			this.grpLinkLocation = new System.Windows.Forms.GroupBox();
			this.txtUploadFolder = new System.Windows.Forms.TextBox();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.popupAutoCloseSecs = new System.Windows.Forms.NumericUpDown();
			this.lbDownloadFolder = new System.Windows.Forms.Label();
			this.rdPopupNever = new System.Windows.Forms.RadioButton();
			this.txtDownloadFolder = new System.Windows.Forms.TextBox();
			this.cmbDefaultTab = new System.Windows.Forms.ComboBox();
			this.rdLnkInner = new System.Windows.Forms.RadioButton();
			this.chkJunk = new System.Windows.Forms.CheckBox();
			this.BtUploadFolder = new System.Windows.Forms.Button();
			this.chkPopupAutoClose = new System.Windows.Forms.CheckBox();
			this.chkNotifyTransfer = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.timeoutSecs)).BeginInit();
			this.grpPopup.SuspendLayout();
			this.popupAutoClosePanel.SuspendLayout();
			this.grpLinkLocation.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.popupAutoCloseSecs)).BeginInit();
			this.SuspendLayout();
			// 
			// timeoutSecs
			// 
			this.timeoutSecs.Increment = new System.Decimal(new int[] {
																		  5,
																		  0,
																		  0,
																		  0});
			this.timeoutSecs.Location = new System.Drawing.Point(184, 190);
			this.timeoutSecs.Minimum = new System.Decimal(new int[] {
																		10,
																		0,
																		0,
																		0});
			this.timeoutSecs.Name = "timeoutSecs";
			this.timeoutSecs.Size = new System.Drawing.Size(40, 20);
			this.timeoutSecs.TabIndex = 26;
			this.timeoutSecs.Value = new System.Decimal(new int[] {
																	  100,
																	  0,
																	  0,
																	  0});
			// 
			// lbDefaultTab
			// 
			this.lbDefaultTab.Location = new System.Drawing.Point(120, 104);
			this.lbDefaultTab.Name = "lbDefaultTab";
			this.lbDefaultTab.Size = new System.Drawing.Size(72, 16);
			this.lbDefaultTab.TabIndex = 20;
			this.lbDefaultTab.Text = "Default tab:";
			// 
			// btDownloadFolder
			// 
			this.btDownloadFolder.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btDownloadFolder.Location = new System.Drawing.Point(328, 45);
			this.btDownloadFolder.Name = "btDownloadFolder";
			this.btDownloadFolder.TabIndex = 11;
			this.btDownloadFolder.Text = "choose ...";
			this.toolTip1.SetToolTip(this.btDownloadFolder, "choose default download folder");
			this.btDownloadFolder.Click += new System.EventHandler(this.BtDownloadFolderClick);
			// 
			// label4
			// 
			this.label4.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World);
			this.label4.Location = new System.Drawing.Point(16, 168);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(144, 16);
			this.label4.TabIndex = 23;
			this.label4.Text = "Connection with server:";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(16, 192);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(168, 16);
			this.label5.TabIndex = 24;
			this.label5.Text = "Timeout requests to server after";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(232, 192);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(64, 16);
			this.label6.TabIndex = 25;
			this.label6.Text = "seconds.";
			// 
			// lbUploadFolder
			// 
			this.lbUploadFolder.Location = new System.Drawing.Point(16, 16);
			this.lbUploadFolder.Name = "lbUploadFolder";
			this.lbUploadFolder.Size = new System.Drawing.Size(176, 13);
			this.lbUploadFolder.TabIndex = 6;
			this.lbUploadFolder.Text = "default upload folder at briefcase:";
			this.toolTip1.SetToolTip(this.lbUploadFolder, "default upload folder");
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.label1.Location = new System.Drawing.Point(264, 4);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(48, 16);
			this.label1.TabIndex = 5;
			this.label1.Text = "seconds";
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World);
			this.label2.Location = new System.Drawing.Point(16, 80);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(104, 16);
			this.label2.TabIndex = 18;
			this.label2.Text = "Startup options:";
			// 
			// btAccountPref
			// 
			this.btAccountPref.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btAccountPref.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btAccountPref.Location = new System.Drawing.Point(200, 443);
			this.btAccountPref.Name = "btAccountPref";
			this.btAccountPref.Size = new System.Drawing.Size(200, 23);
			this.btAccountPref.TabIndex = 17;
			this.btAccountPref.Text = "Account preferences";
			this.btAccountPref.Click += new System.EventHandler(this.BtAccountPrefClick);
			// 
			// btOK
			// 
			this.btOK.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.btOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btOK.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.btOK.Location = new System.Drawing.Point(24, 443);
			this.btOK.Name = "btOK";
			this.btOK.TabIndex = 7;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.BtOKClick);
			// 
			// rdPopupAlways
			// 
			this.rdPopupAlways.Checked = true;
			this.rdPopupAlways.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.rdPopupAlways.Location = new System.Drawing.Point(16, 24);
			this.rdPopupAlways.Name = "rdPopupAlways";
			this.rdPopupAlways.Size = new System.Drawing.Size(152, 16);
			this.rdPopupAlways.TabIndex = 0;
			this.rdPopupAlways.TabStop = true;
			this.rdPopupAlways.Text = "Always popup a message";
			this.rdPopupAlways.CheckedChanged += new System.EventHandler(this.RdPopupCheckedChanged);
			// 
			// grpPopup
			// 
			this.grpPopup.Controls.Add(this.chkJunk);
			this.grpPopup.Controls.Add(this.popupAutoClosePanel);
			this.grpPopup.Controls.Add(this.rdPopupNever);
			this.grpPopup.Controls.Add(this.rdPopupTray);
			this.grpPopup.Controls.Add(this.rdPopupAlways);
			this.grpPopup.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World);
			this.grpPopup.Location = new System.Drawing.Point(16, 224);
			this.grpPopup.Name = "grpPopup";
			this.grpPopup.Size = new System.Drawing.Size(384, 152);
			this.grpPopup.TabIndex = 15;
			this.grpPopup.TabStop = false;
			this.grpPopup.Text = "New mail alert";
			// 
			// popupAutoClosePanel
			// 
			this.popupAutoClosePanel.BackColor = System.Drawing.Color.Transparent;
			this.popupAutoClosePanel.Controls.Add(this.label1);
			this.popupAutoClosePanel.Controls.Add(this.popupAutoCloseSecs);
			this.popupAutoClosePanel.Controls.Add(this.chkPopupAutoClose);
			this.popupAutoClosePanel.Location = new System.Drawing.Point(32, 96);
			this.popupAutoClosePanel.Name = "popupAutoClosePanel";
			this.popupAutoClosePanel.Size = new System.Drawing.Size(336, 26);
			this.popupAutoClosePanel.TabIndex = 6;
			// 
			// btCancel
			// 
			this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btCancel.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.btCancel.Location = new System.Drawing.Point(112, 443);
			this.btCancel.Name = "btCancel";
			this.btCancel.TabIndex = 8;
			this.btCancel.Text = "Cancel";
			this.btCancel.Click += new System.EventHandler(this.BtCancelClick);
			// 
			// rdPopupTray
			// 
			this.rdPopupTray.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.rdPopupTray.Location = new System.Drawing.Point(16, 48);
			this.rdPopupTray.Name = "rdPopupTray";
			this.rdPopupTray.Size = new System.Drawing.Size(272, 16);
			this.rdPopupTray.TabIndex = 1;
			this.rdPopupTray.Text = "Popup a message when minimized in system tray";
			this.rdPopupTray.CheckedChanged += new System.EventHandler(this.RdPopupCheckedChanged);
			// 
			// rdLnkNewWin
			// 
			this.rdLnkNewWin.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.rdLnkNewWin.Location = new System.Drawing.Point(144, 16);
			this.rdLnkNewWin.Name = "rdLnkNewWin";
			this.rdLnkNewWin.Size = new System.Drawing.Size(88, 24);
			this.rdLnkNewWin.TabIndex = 1;
			this.rdLnkNewWin.Text = "New window";
			// 
			// label3
			// 
			this.label3.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.label3.Location = new System.Drawing.Point(8, 20);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(112, 16);
			this.label3.TabIndex = 0;
			this.label3.Text = "Open feature links in:";
			// 
			// chkStartMin
			// 
			this.chkStartMin.Location = new System.Drawing.Point(120, 80);
			this.chkStartMin.Name = "chkStartMin";
			this.chkStartMin.Size = new System.Drawing.Size(160, 16);
			this.chkStartMin.TabIndex = 14;
			this.chkStartMin.Text = "Start minimized (tray icon)";
			// 
			// grpLinkLocation
			// 
			this.grpLinkLocation.Controls.Add(this.rdLnkInner);
			this.grpLinkLocation.Controls.Add(this.rdLnkNewWin);
			this.grpLinkLocation.Controls.Add(this.label3);
			this.grpLinkLocation.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World);
			this.grpLinkLocation.Location = new System.Drawing.Point(16, 384);
			this.grpLinkLocation.Name = "grpLinkLocation";
			this.grpLinkLocation.Size = new System.Drawing.Size(384, 48);
			this.grpLinkLocation.TabIndex = 22;
			this.grpLinkLocation.TabStop = false;
			this.grpLinkLocation.Text = "Browser links";
			// 
			// txtUploadFolder
			// 
			this.txtUploadFolder.Location = new System.Drawing.Point(240, 12);
			this.txtUploadFolder.Name = "txtUploadFolder";
			this.txtUploadFolder.ReadOnly = true;
			this.txtUploadFolder.Size = new System.Drawing.Size(75, 20);
			this.txtUploadFolder.TabIndex = 13;
			this.txtUploadFolder.Text = "";
			this.toolTip1.SetToolTip(this.txtUploadFolder, "default upload folder");
			// 
			// popupAutoCloseSecs
			// 
			this.popupAutoCloseSecs.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.popupAutoCloseSecs.Location = new System.Drawing.Point(216, 2);
			this.popupAutoCloseSecs.Maximum = new System.Decimal(new int[] {
																			   120,
																			   0,
																			   0,
																			   0});
			this.popupAutoCloseSecs.Minimum = new System.Decimal(new int[] {
																			   1,
																			   0,
																			   0,
																			   0});
			this.popupAutoCloseSecs.Name = "popupAutoCloseSecs";
			this.popupAutoCloseSecs.Size = new System.Drawing.Size(44, 21);
			this.popupAutoCloseSecs.TabIndex = 4;
			this.popupAutoCloseSecs.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.popupAutoCloseSecs.Value = new System.Decimal(new int[] {
																			 7,
																			 0,
																			 0,
																			 0});
			// 
			// lbDownloadFolder
			// 
			this.lbDownloadFolder.Location = new System.Drawing.Point(16, 48);
			this.lbDownloadFolder.Name = "lbDownloadFolder";
			this.lbDownloadFolder.Size = new System.Drawing.Size(217, 15);
			this.lbDownloadFolder.TabIndex = 7;
			this.lbDownloadFolder.Text = "default download folder at local computer:";
			this.toolTip1.SetToolTip(this.lbDownloadFolder, "default download folder");
			// 
			// rdPopupNever
			// 
			this.rdPopupNever.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.rdPopupNever.Location = new System.Drawing.Point(16, 72);
			this.rdPopupNever.Name = "rdPopupNever";
			this.rdPopupNever.Size = new System.Drawing.Size(152, 16);
			this.rdPopupNever.TabIndex = 2;
			this.rdPopupNever.Text = "Never popup a message";
			this.rdPopupNever.CheckedChanged += new System.EventHandler(this.RdPopupCheckedChanged);
			// 
			// txtDownloadFolder
			// 
			this.txtDownloadFolder.Location = new System.Drawing.Point(240, 46);
			this.txtDownloadFolder.Name = "txtDownloadFolder";
			this.txtDownloadFolder.ReadOnly = true;
			this.txtDownloadFolder.Size = new System.Drawing.Size(75, 20);
			this.txtDownloadFolder.TabIndex = 10;
			this.txtDownloadFolder.Text = "";
			this.toolTip1.SetToolTip(this.txtDownloadFolder, "default download folder");
			// 
			// cmbDefaultTab
			// 
			this.cmbDefaultTab.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbDefaultTab.Items.AddRange(new object[] {
															   "General",
															   "Briefcase",
															   "Album"});
			this.cmbDefaultTab.Location = new System.Drawing.Point(200, 100);
			this.cmbDefaultTab.Name = "cmbDefaultTab";
			this.cmbDefaultTab.Size = new System.Drawing.Size(80, 21);
			this.cmbDefaultTab.TabIndex = 21;
			// 
			// rdLnkInner
			// 
			this.rdLnkInner.Checked = true;
			this.rdLnkInner.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.rdLnkInner.Location = new System.Drawing.Point(240, 16);
			this.rdLnkInner.Name = "rdLnkInner";
			this.rdLnkInner.Size = new System.Drawing.Size(120, 24);
			this.rdLnkInner.TabIndex = 2;
			this.rdLnkInner.TabStop = true;
			this.rdLnkInner.Text = "Inside Symphony";
			// 
			// chkJunk
			// 
			this.chkJunk.BackColor = System.Drawing.Color.Transparent;
			this.chkJunk.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.chkJunk.Location = new System.Drawing.Point(34, 128);
			this.chkJunk.Name = "chkJunk";
			this.chkJunk.Size = new System.Drawing.Size(160, 16);
			this.chkJunk.TabIndex = 7;
			this.chkJunk.Text = "Do not popup on junk mail";
			// 
			// BtUploadFolder
			// 
			this.BtUploadFolder.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.BtUploadFolder.Location = new System.Drawing.Point(328, 11);
			this.BtUploadFolder.Name = "BtUploadFolder";
			this.BtUploadFolder.TabIndex = 12;
			this.BtUploadFolder.Text = "choose ...";
			this.toolTip1.SetToolTip(this.BtUploadFolder, "choose default upload folder");
			this.BtUploadFolder.Click += new System.EventHandler(this.BtUploadFolderClick);
			// 
			// chkPopupAutoClose
			// 
			this.chkPopupAutoClose.Checked = true;
			this.chkPopupAutoClose.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkPopupAutoClose.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.chkPopupAutoClose.Location = new System.Drawing.Point(2, 2);
			this.chkPopupAutoClose.Name = "chkPopupAutoClose";
			this.chkPopupAutoClose.Size = new System.Drawing.Size(222, 20);
			this.chkPopupAutoClose.TabIndex = 3;
			this.chkPopupAutoClose.Text = "Automatically close popup window after";
			this.chkPopupAutoClose.CheckedChanged += new System.EventHandler(this.ChkPopupAutoCloseCheckedChanged);
			// 
			// chkNotifyTransfer
			// 
			this.chkNotifyTransfer.Checked = true;
			this.chkNotifyTransfer.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkNotifyTransfer.Location = new System.Drawing.Point(16, 136);
			this.chkNotifyTransfer.Name = "chkNotifyTransfer";
			this.chkNotifyTransfer.Size = new System.Drawing.Size(243, 16);
			this.chkNotifyTransfer.TabIndex = 16;
			this.chkNotifyTransfer.Text = "Notify when upload/download is starting";
			// 
			// PrefForm
			// 
			this.AcceptButton = this.btOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(418, 480);
			this.Controls.Add(this.timeoutSecs);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.grpLinkLocation);
			this.Controls.Add(this.cmbDefaultTab);
			this.Controls.Add(this.lbDefaultTab);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.btAccountPref);
			this.Controls.Add(this.chkNotifyTransfer);
			this.Controls.Add(this.grpPopup);
			this.Controls.Add(this.chkStartMin);
			this.Controls.Add(this.txtUploadFolder);
			this.Controls.Add(this.BtUploadFolder);
			this.Controls.Add(this.btDownloadFolder);
			this.Controls.Add(this.txtDownloadFolder);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.lbDownloadFolder);
			this.Controls.Add(this.lbUploadFolder);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PrefForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Preferences";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.PrefFormClosing);
			((System.ComponentModel.ISupportInitialize)(this.timeoutSecs)).EndInit();
			this.grpPopup.ResumeLayout(false);
			this.popupAutoClosePanel.ResumeLayout(false);
			this.grpLinkLocation.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.popupAutoCloseSecs)).EndInit();
			this.ResumeLayout(false);
		}
		
		
		/// <summary>
		/// Commits every control to Pref and updates the orig* copies, so a later Cancel restores
		/// these new values.
		/// </summary>
		private void BtOKClick(object sender, System.EventArgs e)
		{
			if (newDefaultDownloadFolderPath != null) {
                myPref.SetString(PrefStrings.DefaultDownloadFolderPath, newDefaultDownloadFolderPath);
                myPref.SetString(PrefStrings.DefaultDownloadFolderTxt, txtDownloadFolder.Text);
				// Clearing the saved text stops a later Cancel from reverting a choice that has
				// now been committed.
				oldDefaultDownloadFolderTxt = null;
			}
			
			if (newDefaultUploadFolderID != null) {
                myPref.SetString(PrefStrings.DefaultUploadFolderId, newDefaultUploadFolderID);
                myPref.SetString(PrefStrings.DefaultUploadFolderTxt, txtUploadFolder.Text);
				oldDefaultUploadFolderTxt = null;
			}
			
			origStartMin = chkStartMin.Checked;
			myPref.SetBool(PrefStrings.StartMinimized, origStartMin);
			
			origNotifyTransfer = chkNotifyTransfer.Checked;
			myPref.SetBool(PrefStrings.NotifyTransfer, origNotifyTransfer);
			
			if (rdPopupNever.Checked) {
				origPopup = "never";
			}
			else if (rdPopupTray.Checked) {
				origPopup = "tray";
			}
			else if (rdPopupAlways.Checked){
				origPopup = "always";
			}
			else {
				origPopup = "always";
			}
            myPref.SetString(PrefStrings.PopupOnNewMail, origPopup);
			
			// For example, checked with 7 in the spin box stores 7, and unchecked stores 0, the
			// value the constructor reads as off.
			if (chkPopupAutoClose.Checked) {
				origAutoClosePopup = (int) popupAutoCloseSecs.Value;
			}
			else {
				origAutoClosePopup = 0;
			}
            myPref.SetInt(PrefStrings.PopupAutoClose, origAutoClosePopup);
			
			// Indexes follow the item order General, Briefcase, Album in cmbDefaultTab.Items.
			switch (cmbDefaultTab.SelectedIndex) {
			case 0:
				origDefaultTab = "General";
				break;
			case 1:
				origDefaultTab = "Briefcase";
				break;
			case 2:
				origDefaultTab = "Album";
				break;
			default:
				origDefaultTab = "General";
				break;
			}
			myPref.SetString(PrefStrings.DefaultTab, origDefaultTab);

			
			origPopupOnJunk = ! chkJunk.Checked;
            myPref.SetBool(PrefStrings.PopupOnJunk, origPopupOnJunk);
			

			origLinksNewWin = rdLnkNewWin.Checked;
            myPref.SetBool(PrefStrings.LinksInNewWindow, origLinksNewWin);

            origTimeoutRequests = (int)timeoutSecs.Value;
            myPref.SetInt(PrefStrings.TimeoutRequests, origTimeoutRequests);
            // The timeout is also copied to the static SymphonyConnection.DefaultTimeOut, not only
            // saved in Pref.
            SymphonyConnection.DefaultTimeOut = origTimeoutRequests;

			// Hiding rather than closing keeps this instance and its remTree for the next time it
			// is shown.
			this.Hide();
		}
		
		
		/// <summary>
		/// Discards all pending edits. Folder texts are put back only if a pick was made, and Pref
		/// is never written here.
		/// </summary>
		private void BtCancelClick(object sender, System.EventArgs e)
		{
			if (oldDefaultDownloadFolderTxt != null) {
				txtDownloadFolder.Text = oldDefaultDownloadFolderTxt;
			}
			
			if (oldDefaultUploadFolderTxt != null) {
				txtUploadFolder.Text = oldDefaultUploadFolderTxt;
			}
			
			newDefaultDownloadFolderPath = null;
			oldDefaultDownloadFolderTxt = null;
			
			newDefaultUploadFolderID = null;
			oldDefaultUploadFolderTxt = null;
			
			
			chkStartMin.Checked = origStartMin;
			chkNotifyTransfer.Checked = origNotifyTransfer;
			
			if ((origPopup == null) || (origPopup.Equals("never"))) {
				rdPopupNever.Checked = true;
			}
			else if (origPopup.Equals("tray")) {
				rdPopupTray.Checked = true;
			}
			else if (origPopup.Equals("always")){
				rdPopupAlways.Checked = true;
			}
			
			if (origAutoClosePopup == 0) {
				chkPopupAutoClose.Checked = false;
			}
			else {
				chkPopupAutoClose.Checked = true;
				popupAutoCloseSecs.Value = (decimal) origAutoClosePopup;
			}
			
			if (origDefaultTab == "General") {
				cmbDefaultTab.SelectedIndex = 0;
			}
			else if (origDefaultTab == "Briefcase") {
				cmbDefaultTab.SelectedIndex = 1;
			}
			else if (origDefaultTab == "Album") {
				cmbDefaultTab.SelectedIndex = 2;
			}
			else {
				// Unlike the constructor, this fallback only selects General and saves nothing.
				cmbDefaultTab.SelectedIndex = 0;
			}
			
			chkJunk.Checked = (! origPopupOnJunk);
			
			rdLnkNewWin.Checked = origLinksNewWin;
			rdLnkInner.Checked = (! origLinksNewWin);
			
			timeoutSecs.Value = (decimal) origTimeoutRequests;
			
			this.Hide();
		}
		
		
		/// <summary>
		/// Every close request, including the title-bar button, is vetoed and turned into a Cancel,
		/// so the form only ever hides.
		/// </summary>
		private void PrefFormClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			e.Cancel = true;
			BtCancelClick(null, null);
		}
		
		
		private void BtDownloadFolderClick(object sender, System.EventArgs e)
		{
			myProg.folderBrowserDialog.Description = "Select a default folder for download at local computer:";
            // The dialog belongs to the main form and is shared. It opens at the committed path
            // from Pref, not at a pending pick.
            myProg.folderBrowserDialog.SelectedPath = myPref.GetString(PrefStrings.DefaultDownloadFolderPath);
			DialogResult dlgRes = myProg.folderBrowserDialog.ShowDialog();
			
			if (dlgRes == DialogResult.Cancel) {
				return;
			}
			
			this.newDefaultDownloadFolderPath = myProg.folderBrowserDialog.SelectedPath;
			
			// The text from before the first choice since the last OK or Cancel is kept so Cancel
			// can put it back; the chosen path reaches Pref only on OK.
			if (this.oldDefaultDownloadFolderTxt == null) {
				this.oldDefaultDownloadFolderTxt = txtDownloadFolder.Text;
			}
			string path = null;
			// Only the last path segment is shown: "C:\Data\Downloads" shows "Downloads". For a
			// drive root such as "C:\", GetFileName returns "", so the root itself is shown.
			path = System.IO.Path.GetFileName(this.newDefaultDownloadFolderPath);
			if (path == "") {
				path = System.IO.Path.GetPathRoot(this.newDefaultDownloadFolderPath);
			}
			
			txtDownloadFolder.Text = path;
		}

		
		private void BtUploadFolderClick(object sender, System.EventArgs e)
		{
			// Replaces the tree form when it has been flagged as closed.
			if (remoteTreeClosed) {
				this.remTree = new RemoteTreeForm(myProg.remoteTreeView, this);
				remoteTreeClosed = false;
			}
			
			// Refreshes the tree, preselects the committed folder ID and shows the tree modally.
			// Cancelled and folderID are read only after the dialog returns.
			this.remTree.UpdateTree();
			this.remTree.setNode(myPref.GetString(PrefStrings.DefaultUploadFolderId));
			this.remTree.ShowDialog();
			
			if (this.remTree.Cancelled) {
				return;
			}
			
			this.newDefaultUploadFolderID = this.remTree.folderID;
			
			// As with the download folder, the ID is written only on OK; Cancel restores the text
			// from before the first choice.
			if (this.oldDefaultUploadFolderTxt == null) {
				this.oldDefaultUploadFolderTxt = txtUploadFolder.Text;
			}
            txtUploadFolder.Text = this.remTree.folderName;
		}

        private void BtAccountPrefClick(object sender, System.EventArgs e)
        {
            // The format adds no separator after website, so the stored website must already end
            // where the path begins; the session id is passed as a bare query item.
            string url = String.Format("{0}usersetup?ShowSetup&{1}&index.html", SymphonyMain.Connection.website, SymphonyMain.Connection.sid);
            myProg.AccessWebSite(url, "Account preferences");
        }


        /// <summary>
        /// Shared by all three popup radio buttons. It fires both for the button that loses its
        /// check and for the one that gains it, and the result depends only on rdPopupNever.
        /// </summary>
        private void RdPopupCheckedChanged(object sender, System.EventArgs e)
		{
			if (rdPopupNever.Checked) {
				popupAutoClosePanel.Enabled = false;
				chkJunk.Enabled = false;
			}
			else {
				popupAutoClosePanel.Enabled = true;
				chkJunk.Enabled = true;
			}
		}
		
		
		/// <summary>
		/// Only the seconds box follows this checkbox; the checkbox itself stays enabled unless its
		/// panel is disabled.
		/// </summary>
		private void ChkPopupAutoCloseCheckedChanged(object sender, System.EventArgs e)
		{
			if (chkPopupAutoClose.Checked) {
				popupAutoCloseSecs.Enabled = true;
			}
			else {
				popupAutoCloseSecs.Enabled = false;
			}
		}
	}
}
