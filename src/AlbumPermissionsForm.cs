/*
 * Lets the user edit read and write permissions for one album or for the album defaults, and
 * converts those permissions between XML, form controls and URL-encoded post data.
 * SymphonyPermissions carries the state. FromXml builds it from a permissions node,
 * PermissionsPanel loads it into its controls with UpdateFromPerms and reads it back with
 * UpdateToPerms, and ToPostData renders it as form fields. AlbumPermissionsForm hosts the panel
 * and records which album is being edited. Its buttons each build a fresh permissions object from
 * the panel and hand it to SymphonyMain.AlbumFunctions. The form hides instead of closing, so one
 * instance and its control state can be reused.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Text;
using System.Web;

namespace elritor {
	/// <summary>
	/// Two identical groups, read-only and read/write, each with an enable check box, an "all
	/// users" or "following users" radio pair, and two joiners for users and authenticators.
	/// </summary>
	public class PermissionsPanel : UserControl {
		private System.Windows.Forms.CheckBox chkWrite;
		private System.Windows.Forms.RadioButton rdReadWriteList;
		/// <summary>
		/// A joiner is enabled only while its group's check box and its "following users" radio are
		/// both checked; the four handlers below keep that rule.
		/// </summary>
		private StringJoiner readUsers;
		private System.Windows.Forms.RadioButton rdReadAll;
		private System.Windows.Forms.Label lbReadAuth;
		private StringJoiner writeUsers;
		private StringJoiner readAuth;
		private StringJoiner writeAuth;
		private System.Windows.Forms.RadioButton rdReadWriteAll;
		private System.Windows.Forms.RadioButton rdReadList;
		private System.Windows.Forms.CheckBox chkRead;
		private System.Windows.Forms.GroupBox grReadWrite;
		private System.Windows.Forms.Label lbReadWriteAuth;
		private System.Windows.Forms.GroupBox grRead;

		public PermissionsPanel() {
			InitializeComponent();
		}

		/// <summary>
		/// This method is called by the constructor when initializing the object. It configures
		/// all the controls that will be used by the object.
		/// </summary>
		private void InitializeComponent() {
			this.grRead = new System.Windows.Forms.GroupBox();
			this.lbReadWriteAuth = new System.Windows.Forms.Label();
			this.grReadWrite = new System.Windows.Forms.GroupBox();
			this.chkRead = new System.Windows.Forms.CheckBox();
			this.rdReadList = new System.Windows.Forms.RadioButton();
			this.rdReadWriteAll = new System.Windows.Forms.RadioButton();
			this.writeAuth = new elritor.StringJoiner();
			this.readAuth = new elritor.StringJoiner();
			this.writeUsers = new elritor.StringJoiner();
			this.lbReadAuth = new System.Windows.Forms.Label();
			this.rdReadAll = new System.Windows.Forms.RadioButton();
			this.readUsers = new elritor.StringJoiner();
			this.rdReadWriteList = new System.Windows.Forms.RadioButton();
			this.chkWrite = new System.Windows.Forms.CheckBox();
			this.grRead.SuspendLayout();
			this.grReadWrite.SuspendLayout();
			this.SuspendLayout();
			//
			// grRead
			//
			this.grRead.Controls.Add(this.chkRead);
			this.grRead.Controls.Add(this.readAuth);
			this.grRead.Controls.Add(this.readUsers);
			this.grRead.Controls.Add(this.lbReadAuth);
			this.grRead.Controls.Add(this.rdReadList);
			this.grRead.Controls.Add(this.rdReadAll);
			this.grRead.Location = new System.Drawing.Point(0, 0);
			this.grRead.Name = "grRead";
			this.grRead.Size = new System.Drawing.Size(240, 152);
			this.grRead.TabIndex = 14;
			this.grRead.TabStop = false;
			this.grRead.Text = "Read Only";
			//
			// lbReadWriteAuth
			//
			this.lbReadWriteAuth.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbReadWriteAuth.Location = new System.Drawing.Point(32, 104);
			this.lbReadWriteAuth.Name = "lbReadWriteAuth";
			this.lbReadWriteAuth.Size = new System.Drawing.Size(160, 16);
			this.lbReadWriteAuth.TabIndex = 4;
			this.lbReadWriteAuth.Text = "and any user authenticated by:";
			//
			// grReadWrite
			//
			this.grReadWrite.Controls.Add(this.chkWrite);
			this.grReadWrite.Controls.Add(this.writeAuth);
			this.grReadWrite.Controls.Add(this.writeUsers);
			this.grReadWrite.Controls.Add(this.lbReadWriteAuth);
			this.grReadWrite.Controls.Add(this.rdReadWriteList);
			this.grReadWrite.Controls.Add(this.rdReadWriteAll);
			this.grReadWrite.Location = new System.Drawing.Point(248, 0);
			this.grReadWrite.Name = "grReadWrite";
			this.grReadWrite.Size = new System.Drawing.Size(240, 152);
			this.grReadWrite.TabIndex = 15;
			this.grReadWrite.TabStop = false;
			this.grReadWrite.Text = "Read and Write";
			//
			// chkRead
			//
			this.chkRead.Location = new System.Drawing.Point(16, 16);
			this.chkRead.Name = "chkRead";
			this.chkRead.Size = new System.Drawing.Size(176, 20);
			this.chkRead.TabIndex = 7;
			this.chkRead.Text = "Enable read only access to:";
			this.chkRead.CheckedChanged += new System.EventHandler(this.ChkReadCheckedChanged);
			//
			// rdReadList
			//
			this.rdReadList.Checked = true;
			this.rdReadList.Enabled = false;
			this.rdReadList.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.rdReadList.Location = new System.Drawing.Point(16, 56);
			this.rdReadList.Name = "rdReadList";
			this.rdReadList.Size = new System.Drawing.Size(128, 16);
			this.rdReadList.TabIndex = 2;
			this.rdReadList.TabStop = true;
			this.rdReadList.Text = "The following users:";
			this.rdReadList.CheckedChanged += new System.EventHandler(this.RdReadListCheckedChanged);
			//
			// rdReadWriteAll
			//
			this.rdReadWriteAll.Enabled = false;
			this.rdReadWriteAll.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.rdReadWriteAll.Location = new System.Drawing.Point(16, 40);
			this.rdReadWriteAll.Name = "rdReadWriteAll";
			this.rdReadWriteAll.Size = new System.Drawing.Size(120, 16);
			this.rdReadWriteAll.TabIndex = 1;
			this.rdReadWriteAll.Text = "All Cylerex users.";
			//
			// writeAuth
			//
			this.writeAuth.DataList = new string[0];
			this.writeAuth.DataString = "";
			this.writeAuth.Delimeter = ' ';
			this.writeAuth.Enabled = false;
			this.writeAuth.Location = new System.Drawing.Point(32, 120);
			this.writeAuth.Name = "writeAuth";
			this.writeAuth.ParsingDelimeters = " ,;\t";
			this.writeAuth.Size = new System.Drawing.Size(200, 21);
			this.writeAuth.TabIndex = 6;
			this.writeAuth.Title = "Read/Write Authentications";
			//
			// readAuth
			//
			this.readAuth.DataList = new string[0];
			this.readAuth.DataString = "";
			this.readAuth.Delimeter = ' ';
			this.readAuth.Enabled = false;
			this.readAuth.Location = new System.Drawing.Point(32, 120);
			this.readAuth.Name = "readAuth";
			this.readAuth.ParsingDelimeters = " ,;\t";
			this.readAuth.Size = new System.Drawing.Size(200, 21);
			this.readAuth.TabIndex = 6;
			this.readAuth.Title = "Read Only Authentications";
			//
			// writeUsers
			//
			this.writeUsers.DataList = new string[0];
			this.writeUsers.DataString = "";
			this.writeUsers.Delimeter = ' ';
			this.writeUsers.Enabled = false;
			this.writeUsers.Location = new System.Drawing.Point(32, 80);
			this.writeUsers.Name = "writeUsers";
			this.writeUsers.ParsingDelimeters = " ,;\t";
			this.writeUsers.Size = new System.Drawing.Size(200, 21);
			this.writeUsers.TabIndex = 5;
			this.writeUsers.Title = "Read/Write Users";
			//
			// lbReadAuth
			//
			this.lbReadAuth.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbReadAuth.Location = new System.Drawing.Point(32, 104);
			this.lbReadAuth.Name = "lbReadAuth";
			this.lbReadAuth.Size = new System.Drawing.Size(160, 16);
			this.lbReadAuth.TabIndex = 4;
			this.lbReadAuth.Text = "and any user authenticated by:";
			//
			// rdReadAll
			//
			this.rdReadAll.Enabled = false;
			this.rdReadAll.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.rdReadAll.Location = new System.Drawing.Point(16, 40);
			this.rdReadAll.Name = "rdReadAll";
			this.rdReadAll.Size = new System.Drawing.Size(120, 16);
			this.rdReadAll.TabIndex = 1;
			this.rdReadAll.Text = "All Cylerex users.";
			//
			// readUsers
			//
			this.readUsers.DataList = new string[0];
			this.readUsers.DataString = "";
			this.readUsers.Delimeter = ' ';
			this.readUsers.Enabled = false;
			this.readUsers.Location = new System.Drawing.Point(32, 80);
			this.readUsers.Name = "readUsers";
			this.readUsers.ParsingDelimeters = " ,;\t";
			this.readUsers.Size = new System.Drawing.Size(200, 21);
			this.readUsers.TabIndex = 5;
			this.readUsers.Title = "Read Only Users";
			//
			// rdReadWriteList
			//
			this.rdReadWriteList.Checked = true;
			this.rdReadWriteList.Enabled = false;
			this.rdReadWriteList.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.rdReadWriteList.Location = new System.Drawing.Point(16, 56);
			this.rdReadWriteList.Name = "rdReadWriteList";
			this.rdReadWriteList.Size = new System.Drawing.Size(128, 16);
			this.rdReadWriteList.TabIndex = 2;
			this.rdReadWriteList.TabStop = true;
			this.rdReadWriteList.Text = "The following users:";
			this.rdReadWriteList.CheckedChanged += new System.EventHandler(this.RdReadWriteListCheckedChanged);
			//
			// chkWrite
			//
			this.chkWrite.Location = new System.Drawing.Point(16, 16);
			this.chkWrite.Name = "chkWrite";
			this.chkWrite.Size = new System.Drawing.Size(200, 20);
			this.chkWrite.TabIndex = 7;
			this.chkWrite.Text = "Enable read and write access to:";
			this.chkWrite.CheckedChanged += new System.EventHandler(this.ChkWriteCheckedChanged);
			//
			// PermissionsPanel
			//
			this.Controls.Add(this.grRead);
			this.Controls.Add(this.grReadWrite);
			this.Name = "PermissionsPanel";
			this.Size = new System.Drawing.Size(504, 152);
			this.grRead.ResumeLayout(false);
			this.grReadWrite.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#region interface events
		/// <summary>
		/// Fires for both check and uncheck of the list radio, because checking its sibling in the
		/// same group box unchecks it, so choosing "All" greys the joiners out.
		/// </summary>
		private void RdReadListCheckedChanged(object sender, EventArgs e) {
			readUsers.Enabled	= rdReadList.Checked && chkRead.Checked;
			readAuth.Enabled	= rdReadList.Checked && chkRead.Checked;
		}

		private void RdReadWriteListCheckedChanged(object sender, EventArgs e) {
			writeUsers.Enabled	= rdReadWriteList.Checked && chkWrite.Checked;
			writeAuth.Enabled	= rdReadWriteList.Checked && chkWrite.Checked;
		}

		private void ChkReadCheckedChanged(object sender, EventArgs e) {
			// The joiners follow the same rule as in RdReadListCheckedChanged, so with "All" chosen
			// they stay greyed out.
			readUsers.Enabled		= chkRead.Checked && rdReadList.Checked;
			readAuth.Enabled		= chkRead.Checked && rdReadList.Checked;
			// The radios follow only the check box, so the user can still switch between "All" and
			// the list once reading is enabled.
			rdReadList.Enabled		= chkRead.Checked;
			rdReadAll.Enabled		= chkRead.Checked;
		}

		private void ChkWriteCheckedChanged(object sender, EventArgs e) {
			writeUsers.Enabled		= chkWrite.Checked && rdReadWriteList.Checked;
			writeAuth.Enabled		= chkWrite.Checked && rdReadWriteList.Checked;
			rdReadWriteList.Enabled	= chkWrite.Checked;
			rdReadWriteAll.Enabled	= chkWrite.Checked;
		}
		#endregion
		#region read/write functions
		public void UpdateFromPerms(SymphonyPermissions perms) {
			// Both boxes are forced on first so that the radio changes below are made while the
			// groups are enabled. CheckedChanged only fires on a real change, so a box already on
			// triggers nothing here.
			chkRead.Checked	= true;		//the chk_Read's event-handler will set the radio buttons and string joiners.
			chkWrite.Checked	= true;		//the chk_Write's event-handler will set the radio buttons and string joiners.
			if (perms.ReadAll) {
				rdReadList.Checked		= false;
				rdReadAll.Checked		= true;
			} else {
				rdReadList.Checked		= true;
				rdReadAll.Checked		= false;
			}
			if (perms.WriteAll) {
				rdReadWriteList.Checked	= false;
				rdReadWriteAll.Checked	= true;
			} else {
				rdReadWriteList.Checked = true;
				rdReadWriteAll.Checked	= false;
			}
			readUsers.DataList			= perms.ReadingUsers;
			readAuth.DataList			= perms.ReadingAuthenticaters;
			writeUsers.DataList			= perms.WritingUsers;
			writeAuth.DataList			= perms.WritingAuthenticaters;
			// Applying the real flags last re-runs the check box handlers, and those disable the
			// whole group when the flag is false. Reordering these lines would leave the enabled
			// state wrong.
			chkRead.Checked				= perms.EnableRead;
			chkWrite.Checked				= perms.EnableWrite;
		}

		public void UpdateToPerms(SymphonyPermissions perms) {
			// Everything is copied whatever is enabled, so the user lists survive even when access
			// is off or "All" is chosen.
			perms.EnableRead			= chkRead.Checked;
			perms.EnableWrite		= chkWrite.Checked;
			perms.ReadAll			= rdReadAll.Checked;
			perms.WriteAll			= rdReadWriteAll.Checked;
			perms.ReadingUsers		= readUsers.DataList;
			perms.ReadingAuthenticaters		= readAuth.DataList;
			perms.WritingUsers		= writeUsers.DataList;
			perms.WritingAuthenticaters		= writeAuth.DataList;
		}
		#endregion
	}

	/// <summary>
	/// This stores data about spesific permissions, can load from XML and save to XML too
	/// (well... not save yet, but that shoulden't be hard I hope)
	/// </summary>
	public class SymphonyPermissions {
		//delimeters for StringJoiners
		private static char[] parsingDelimeters = {' ', ',', ';', '\t'};

		//info, all values set to 'off' by default
		public bool EnableRead				= false;
		public bool ReadAll					= false;
		/// <summary>
		/// Empty arrays rather than null, so string.Join in ToPostData and the joiners get a usable
		/// value by default.
		/// </summary>
		public string[] ReadingUsers		= new string[0];
		public string[] ReadingAuthenticaters= new string[0];
		public bool EnableWrite				= false;
		public bool WriteAll					= false;
		public string[] WritingUsers			= new string[0];
		public string[] WritingAuthenticaters = new string[0];

		/// <summary>
		/// Reports only the four flags; the user and authenticator lists are left out.
		/// </summary>
		public override string ToString() {
			StringBuilder str = new StringBuilder();
			str.AppendFormat("Enable read? {0}\r\n",	EnableRead);
			str.AppendFormat("Read all? {0}\r\n",		ReadAll);
			str.AppendFormat("Enable write? {0}\r\n",	EnableWrite);
			str.AppendFormat("Write all? {0}\r\n",		WriteAll);
			return str.ToString();
		}

		/// <summary>
		/// Recives an xml data and interpert it to album permissions.
		/// </summary>
		public static SymphonyPermissions FromXml(XmlNode permsXml) {
			//if there is no data pass an EMPTY permissions structure (all 'off')
			if (permsXml == null) return new SymphonyPermissions();
			SymphonyMain.DebugWindow.AddDebug("Permissions data", permsXml.OuterXml);
			SymphonyPermissions perm = new SymphonyPermissions();
			//first, get the read/write permissions xml data
			XmlNode readPerms		= SF_utils.getSon(permsXml, "ReadPermissions"),
				writePerms	= SF_utils.getSon(permsXml, "WritePermissions");
			//and using them, get the read/write type - the relevant string
			string read = SF_utils.getSonInnerText(readPerms, "Type"),
				write	= SF_utils.getSonInnerText(writePerms, "Type");
			// A missing Type counts as "None", so read access stays off. Any other value, such as
			// "List", enables it, and only the exact value "All" sets ReadAll.
			if (read == null) read = "None";
			if (write == null) write = "None";

			//and from it, we decide what to enable/disable
			perm.EnableRead			= (read != "None");
			perm.EnableWrite			= (write != "None");
			perm.ReadAll				= (read == "All");
			perm.WriteAll			= (write == "All");
			//second, get the read/write data, and convert it to string[]'s
			string reading_users		= SF_utils.getSonInnerText(readPerms,		"ReadList"),
				reading_auth		= SF_utils.getSonInnerText(readPerms,		"ReadAuth"),
				writing_users		= SF_utils.getSonInnerText(writePerms,		"WriteList"),
				writing_auth		= SF_utils.getSonInnerText(writePerms,		"WriteAuth");
			//the XML doesn't return an empty string, but null.
			if (reading_users == null)	reading_users = "";
			if (reading_auth == null)	reading_auth = "";
			if (writing_users == null)	writing_users = "";
			if (writing_auth == null)	writing_auth = "";
			// Splits on space, comma, semicolon and tab, the same characters the panel's joiners
			// use for ParsingDelimeters. For example, "ann, bob;cid" would give three names.
			perm.ReadingUsers		= SF_utils.SplitString(reading_users,parsingDelimeters);
			perm.ReadingAuthenticaters	= SF_utils.SplitString(reading_auth,parsingDelimeters);
			perm.WritingUsers		= SF_utils.SplitString(writing_users,parsingDelimeters);
			perm.WritingAuthenticaters	= SF_utils.SplitString(writing_auth,parsingDelimeters);

			return perm;
		}

		///<summary>
		/// Creates a page-ready data.
		///</summary>
		public string ToPostData() {
			// Every field starts with '&', so the result is meant to be appended after other post
			// fields, not sent on its own.
			StringBuilder data = new StringBuilder();
			// Disabled access is sent as a list type with both lists empty, so no one is named,
			// whatever the stored arrays hold.
			if (!EnableRead)
				data.Append("&Album.Item.Read=List&Album.Item.ReadList=&Album.Item.ReadAuth=");
			else {
				// ReadAll is sent as the value "Registered", while FromXml sets it only from
				// "All". The lists are still sent alongside it.
				if (ReadAll) 
					data.AppendFormat("&Album.Item.Read=Registered");
				else
					data.AppendFormat("&Album.Item.Read=List");
				// Names are joined with single spaces before encoding. For example, {"ann","bob"}
				// becomes "ann bob", which UrlEncode turns into "ann+bob".
				data.AppendFormat("&Album.Item.ReadList={0}&Album.Item.ReadAuth={1}",
					HttpUtility.UrlEncode(string.Join(" ",ReadingUsers)),
					HttpUtility.UrlEncode(string.Join(" ",ReadingAuthenticaters)));
			}
			if (!EnableWrite)
				data.Append("&Album.Item.Write=List&Album.Item.WriteList=&Album.Item.WriteAuth=");
			else {
				if (WriteAll)	
					data.AppendFormat("&Album.Item.Write=Registered");
				else	
					data.AppendFormat("&Album.Item.Write=List");
				data.AppendFormat("&Album.Item.WriteList={0}&Album.Item.WriteAuth={1}",
					HttpUtility.UrlEncode(string.Join(" ",WritingUsers)),
					HttpUtility.UrlEncode(string.Join(" ",WritingAuthenticaters)));
			}
			return data.ToString();
		}
	}

	public class AlbumPermissionsForm : System.Windows.Forms.Form {
		private System.Windows.Forms.Button btDefault;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btApplyAll;
		private elritor.PermissionsPanel permissionsPanel1;
		private System.Windows.Forms.Button btOk;
		private System.Windows.Forms.Button btCancel;
		/// <summary>
		/// Null means the form is editing the default permissions rather than one album's.
		/// </summary>
		private AlbumData curAlbum;

		public AlbumPermissionsForm() {
			InitializeComponent();
		}

		/// <summary>
		/// OK and Cancel carry DialogResult values and are also the form's Accept and Cancel
		/// buttons. The title label's text is replaced in ShowDialog.
		/// </summary>
		private void InitializeComponent() {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AlbumPermissionsForm));
			this.btCancel = new System.Windows.Forms.Button();
			this.btOk = new System.Windows.Forms.Button();
			this.permissionsPanel1 = new elritor.PermissionsPanel();
			this.btApplyAll = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.btDefault = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// btCancel
			//
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btCancel.Location = new System.Drawing.Point(384, 192);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(56, 24);
			this.btCancel.TabIndex = 3;
			this.btCancel.Text = "Cancel";
			//
			// btOk
			//
			this.btOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btOk.Location = new System.Drawing.Point(440, 192);
			this.btOk.Name = "btOk";
			this.btOk.Size = new System.Drawing.Size(56, 24);
			this.btOk.TabIndex = 2;
			this.btOk.Text = "OK";
			this.btOk.Click += new System.EventHandler(this.BtOkClick);
			//
			// permissionsPanel1
			//
			this.permissionsPanel1.Location = new System.Drawing.Point(8, 32);
			this.permissionsPanel1.Name = "permissionsPanel1";
			this.permissionsPanel1.Size = new System.Drawing.Size(496, 152);
			this.permissionsPanel1.TabIndex = 6;
			//
			// btApplyAll
			//
			this.btApplyAll.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btApplyAll.Location = new System.Drawing.Point(88, 192);
			this.btApplyAll.Name = "btApplyAll";
			this.btApplyAll.Size = new System.Drawing.Size(104, 24);
			this.btApplyAll.TabIndex = 5;
			this.btApplyAll.Text = "Apply to all Albums";
			this.btApplyAll.Click += new System.EventHandler(this.BtApplyAllClick);
			//
			// label1
			//
			this.label1.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World);
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(488, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "Edit permissions for the album ''";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			//
			// btDefault
			//
			this.btDefault.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btDefault.Location = new System.Drawing.Point(8, 192);
			this.btDefault.Name = "btDefault";
			this.btDefault.Size = new System.Drawing.Size(80, 24);
			this.btDefault.TabIndex = 4;
			this.btDefault.Text = "Make Default";
			this.btDefault.Click += new System.EventHandler(this.BtDefaultClick);
			//
			// AlbumPermissionsForm
			//
			this.AcceptButton = this.btOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(506, 224);
			this.Controls.Add(this.permissionsPanel1);
			this.Controls.Add(this.btApplyAll);
			this.Controls.Add(this.btDefault);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btOk);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AlbumPermissionsForm";
			this.Text = "Edit album permissions";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.AlbumPermissionsFormClosing);
			this.ResumeLayout(false);
		}

		private void AlbumPermissionsFormClosing(object sender, System.ComponentModel.CancelEventArgs e) {
			// Cancelling and hiding keeps the controls alive, so the same instance can be shown
			// again with its last values.
			e.Cancel = true; //the form shoudn't be really closed because we use it as an object, not as a stand-alone form.
			Hide();
		}
		#region read/write functions
		public void UpdateFromPerms(SymphonyPermissions perms) {
			permissionsPanel1.UpdateFromPerms(perms);
		}

		public void UpdateToPerms(SymphonyPermissions perms) {
			permissionsPanel1.UpdateToPerms(perms);
		}

		#endregion

		/// <summary>
		/// Passing null switches the form to default-permissions mode and hides "Make Default",
		/// which would otherwise just repeat what OK does in that mode.
		/// </summary>
		public void ShowDialog(AlbumData album) {
			curAlbum = album;
			if (album != null) {
				label1.Text			= "Edit permissions for the album '" + album.title + "'";
				btDefault.Visible	= true;
			} else {
				label1.Text			= "Edit default album permissions";
				btDefault.Visible	= false;
			}
			base.ShowDialog();
		}
		#region interface events
		private void BtOkClick(object sender, System.EventArgs e) {
			// Reads the panel into a new object rather than editing the shown permissions in
			// place.
			SymphonyPermissions perms = new SymphonyPermissions();
			permissionsPanel1.UpdateToPerms(perms);
			if (curAlbum != null)
				SymphonyMain.AlbumFunctions.Album_UpdatePermissions(curAlbum, perms);
			else
				SymphonyMain.AlbumFunctions.Album_UpdateDefaultPermissions(perms, false);
		}
		private void BtDefaultClick(object sender, System.EventArgs e) {
			SymphonyPermissions perms = new SymphonyPermissions();
			permissionsPanel1.UpdateToPerms(perms);
			SymphonyMain.AlbumFunctions.Album_UpdateDefaultPermissions(perms, false);
		}
		private void BtApplyAllClick(object sender, System.EventArgs e) {
			SymphonyPermissions perms = new SymphonyPermissions();
			permissionsPanel1.UpdateToPerms(perms);
			// This is the only call that passes true. Unlike the other buttons, it hides the form
			// directly, since it has no DialogResult.
			SymphonyMain.AlbumFunctions.Album_UpdateDefaultPermissions(perms, true);
			Hide();
		}
		#endregion
	}
}
