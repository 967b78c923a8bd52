/*
 * A user control that shows nine link buttons in three group boxes (mail, tools, account), stacked
 * in a panel that fills the control. Each click handler forwards to a parameterless static method
 * on SymphonyMain. Hovering a button makes its font bold and resets every other link button, and
 * leaving resets that button alone. The regular font is read from btMailFoldrs, so
 * InitializeComponent must run first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace elritor
{
	/// <summary>
	/// Description of LinksPanel.
	/// </summary>
	public class LinksPanel : System.Windows.Forms.UserControl
	{
	    private System.Windows.Forms.Button btJotter;
		private System.Windows.Forms.Button btMailFoldrs;
		private System.Windows.Forms.Button btUpgrade;
		private System.Windows.Forms.Button btMsgBoard;
		private System.Windows.Forms.Button btCompose;
		private System.Windows.Forms.Button btUserInfo;
		private System.Windows.Forms.Panel linkMenuPanel;
		private System.Windows.Forms.GroupBox grpAccessUtils;
		private System.Windows.Forms.GroupBox grpAccessAccount;
		private System.Windows.Forms.Button btCalendar;
		private System.Windows.Forms.GroupBox grpAccessMail;
		private System.Windows.Forms.Button btAddrBook;
		private System.Windows.Forms.Button btAccountPref;
		
		/// <summary>
		/// The regular font is the designer font of btMailFoldrs, which every link button shares.
		/// The hover font is a bold copy of it.
		/// </summary>
		private Font fntLinkButton, fntLinkButtonHover;
		/// <summary>
		/// MouseEnter resets fonts only on buttons in this array, so a new link button must be
		/// listed here as well as wired to both hover handlers.
		/// </summary>
		private Button[] linkButtons;
		
		public LinksPanel()
		{
			// The InitializeComponent() call is required for Windows Forms designer support.
			InitializeComponent();
			
			// This style must be set before BackColor is set to Transparent, which WinForms
			// otherwise rejects. It overrides the Control colour that InitializeComponent sets.
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			BackColor = Color.Transparent;
			fntLinkButton = this.btMailFoldrs.Font;
			fntLinkButtonHover = new Font(fntLinkButton, FontStyle.Bold);
			
			this.linkButtons = new Button[] {
				this.btCalendar,
				this.btMsgBoard,
				this.btJotter,
				this.btAccountPref,
				this.btUpgrade,
				this.btUserInfo,
				this.btAddrBook,
				this.btMailFoldrs,
				this.btCompose
			};
		}
		
		
		
		#region Windows Forms Designer generated code
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LinksPanel));
			this.btAccountPref = new System.Windows.Forms.Button();
			this.btAddrBook = new System.Windows.Forms.Button();
			this.grpAccessMail = new System.Windows.Forms.GroupBox();
			this.btCalendar = new System.Windows.Forms.Button();
			this.grpAccessAccount = new System.Windows.Forms.GroupBox();
			this.grpAccessUtils = new System.Windows.Forms.GroupBox();
			this.linkMenuPanel = new System.Windows.Forms.Panel();
			this.btUserInfo = new System.Windows.Forms.Button();
			this.btCompose = new System.Windows.Forms.Button();
			this.btMsgBoard = new System.Windows.Forms.Button();
			this.btUpgrade = new System.Windows.Forms.Button();
			this.btMailFoldrs = new System.Windows.Forms.Button();
			this.btJotter = new System.Windows.Forms.Button();
			this.grpAccessMail.SuspendLayout();
			this.grpAccessAccount.SuspendLayout();
			this.grpAccessUtils.SuspendLayout();
			this.linkMenuPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// btAccountPref
			// 
			this.btAccountPref.BackColor = System.Drawing.Color.Transparent;
			this.btAccountPref.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btAccountPref.BackgroundImage")));
			this.btAccountPref.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btAccountPref.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.btAccountPref.ForeColor = System.Drawing.Color.Black;
			this.btAccountPref.Location = new System.Drawing.Point(0, 52);
			this.btAccountPref.Name = "btAccountPref";
			this.btAccountPref.Size = new System.Drawing.Size(126, 18);
			this.btAccountPref.TabIndex = 57;
			this.btAccountPref.Text = "Account preferences";
			this.btAccountPref.Click += new System.EventHandler(this.BtAccountPrefClick);
			this.btAccountPref.MouseEnter += new System.EventHandler(this.BtLinksMouseEnter);
			this.btAccountPref.MouseLeave += new System.EventHandler(this.BtLinksMouseLeave);
			// 
			// btAddrBook
			// 
			this.btAddrBook.BackColor = System.Drawing.Color.Transparent;
			this.btAddrBook.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btAddrBook.BackgroundImage")));
			this.btAddrBook.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btAddrBook.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.btAddrBook.ForeColor = System.Drawing.Color.Black;
			this.btAddrBook.Location = new System.Drawing.Point(0, 34);
			this.btAddrBook.Name = "btAddrBook";
			this.btAddrBook.Size = new System.Drawing.Size(126, 18);
			this.btAddrBook.TabIndex = 60;
			this.btAddrBook.Text = "Address Book";
			this.btAddrBook.Click += new System.EventHandler(this.BtAddrBookClick);
			this.btAddrBook.MouseEnter += new System.EventHandler(this.BtLinksMouseEnter);
			this.btAddrBook.MouseLeave += new System.EventHandler(this.BtLinksMouseLeave);
			// 
			// grpAccessMail
			// 
			this.grpAccessMail.BackColor = System.Drawing.Color.Transparent;
			this.grpAccessMail.Controls.Add(this.btAddrBook);
			this.grpAccessMail.Controls.Add(this.btMailFoldrs);
			this.grpAccessMail.Controls.Add(this.btCompose);
			this.grpAccessMail.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World);
			this.grpAccessMail.Location = new System.Drawing.Point(4, 0);
			this.grpAccessMail.Name = "grpAccessMail";
			this.grpAccessMail.Size = new System.Drawing.Size(128, 72);
			this.grpAccessMail.TabIndex = 62;
			this.grpAccessMail.TabStop = false;
			this.grpAccessMail.Text = "Mail utilities";
			// 
			// btCalendar
			// 
			this.btCalendar.BackColor = System.Drawing.Color.Transparent;
			this.btCalendar.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btCalendar.BackgroundImage")));
			this.btCalendar.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btCalendar.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.btCalendar.ForeColor = System.Drawing.Color.Black;
			this.btCalendar.Location = new System.Drawing.Point(0, 34);
			this.btCalendar.Name = "btCalendar";
			this.btCalendar.Size = new System.Drawing.Size(126, 18);
			this.btCalendar.TabIndex = 57;
			this.btCalendar.Text = "Calendar";
			this.btCalendar.Click += new System.EventHandler(this.BtCalendarClick);
			this.btCalendar.MouseEnter += new System.EventHandler(this.BtLinksMouseEnter);
			this.btCalendar.MouseLeave += new System.EventHandler(this.BtLinksMouseLeave);
			// 
			// grpAccessAccount
			// 
			this.grpAccessAccount.BackColor = System.Drawing.Color.Transparent;
			this.grpAccessAccount.Controls.Add(this.btAccountPref);
			this.grpAccessAccount.Controls.Add(this.btUpgrade);
			this.grpAccessAccount.Controls.Add(this.btUserInfo);
			this.grpAccessAccount.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World);
			this.grpAccessAccount.Location = new System.Drawing.Point(4, 144);
			this.grpAccessAccount.Name = "grpAccessAccount";
			this.grpAccessAccount.Size = new System.Drawing.Size(128, 72);
			this.grpAccessAccount.TabIndex = 64;
			this.grpAccessAccount.TabStop = false;
			this.grpAccessAccount.Text = "Account options";
			// 
			// grpAccessUtils
			// 
			this.grpAccessUtils.BackColor = System.Drawing.Color.Transparent;
			this.grpAccessUtils.Controls.Add(this.btCalendar);
			this.grpAccessUtils.Controls.Add(this.btMsgBoard);
			this.grpAccessUtils.Controls.Add(this.btJotter);
			this.grpAccessUtils.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World);
			this.grpAccessUtils.Location = new System.Drawing.Point(4, 72);
			this.grpAccessUtils.Name = "grpAccessUtils";
			this.grpAccessUtils.Size = new System.Drawing.Size(128, 72);
			this.grpAccessUtils.TabIndex = 63;
			this.grpAccessUtils.TabStop = false;
			this.grpAccessUtils.Text = "Tools";
			// 
			// linkMenuPanel
			// 
			this.linkMenuPanel.Controls.Add(this.grpAccessMail);
			this.linkMenuPanel.Controls.Add(this.grpAccessAccount);
			this.linkMenuPanel.Controls.Add(this.grpAccessUtils);
			this.linkMenuPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.linkMenuPanel.Location = new System.Drawing.Point(0, 0);
			this.linkMenuPanel.Name = "linkMenuPanel";
			this.linkMenuPanel.Size = new System.Drawing.Size(136, 266);
			this.linkMenuPanel.TabIndex = 69;
			// 
			// btUserInfo
			// 
			this.btUserInfo.BackColor = System.Drawing.Color.Transparent;
			this.btUserInfo.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btUserInfo.BackgroundImage")));
			this.btUserInfo.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btUserInfo.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.btUserInfo.ForeColor = System.Drawing.Color.Black;
			this.btUserInfo.Location = new System.Drawing.Point(0, 34);
			this.btUserInfo.Name = "btUserInfo";
			this.btUserInfo.Size = new System.Drawing.Size(126, 18);
			this.btUserInfo.TabIndex = 56;
			this.btUserInfo.Text = "User Information";
			this.btUserInfo.Click += new System.EventHandler(this.BtUserInfoClick);
			this.btUserInfo.MouseEnter += new System.EventHandler(this.BtLinksMouseEnter);
			this.btUserInfo.MouseLeave += new System.EventHandler(this.BtLinksMouseLeave);
			// 
			// btCompose
			// 
			this.btCompose.BackColor = System.Drawing.Color.Transparent;
			this.btCompose.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btCompose.BackgroundImage")));
			this.btCompose.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btCompose.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.btCompose.ForeColor = System.Drawing.Color.Black;
			this.btCompose.Location = new System.Drawing.Point(0, 16);
			this.btCompose.Name = "btCompose";
			this.btCompose.Size = new System.Drawing.Size(126, 18);
			this.btCompose.TabIndex = 54;
			this.btCompose.Text = "Compose new mail";
			this.btCompose.Click += new System.EventHandler(this.BtComposeClick);
			this.btCompose.MouseEnter += new System.EventHandler(this.BtLinksMouseEnter);
			this.btCompose.MouseLeave += new System.EventHandler(this.BtLinksMouseLeave);
			// 
			// btMsgBoard
			// 
			this.btMsgBoard.BackColor = System.Drawing.Color.Transparent;
			this.btMsgBoard.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btMsgBoard.BackgroundImage")));
			this.btMsgBoard.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btMsgBoard.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.btMsgBoard.ForeColor = System.Drawing.Color.Black;
			this.btMsgBoard.Location = new System.Drawing.Point(0, 52);
			this.btMsgBoard.Name = "btMsgBoard";
			this.btMsgBoard.Size = new System.Drawing.Size(126, 18);
			this.btMsgBoard.TabIndex = 59;
			this.btMsgBoard.Text = "Message Board";
			this.btMsgBoard.Click += new System.EventHandler(this.BtMsgBoardClick);
			this.btMsgBoard.MouseEnter += new System.EventHandler(this.BtLinksMouseEnter);
			this.btMsgBoard.MouseLeave += new System.EventHandler(this.BtLinksMouseLeave);
			// 
			// btUpgrade
			// 
			this.btUpgrade.BackColor = System.Drawing.Color.Transparent;
			this.btUpgrade.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btUpgrade.BackgroundImage")));
			this.btUpgrade.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btUpgrade.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.btUpgrade.ForeColor = System.Drawing.Color.Black;
			this.btUpgrade.Location = new System.Drawing.Point(0, 16);
			this.btUpgrade.Name = "btUpgrade";
			this.btUpgrade.Size = new System.Drawing.Size(126, 18);
			this.btUpgrade.TabIndex = 55;
			this.btUpgrade.Text = "Upgrade your account";
			this.btUpgrade.Click += new System.EventHandler(this.BtUpgradeClick);
			this.btUpgrade.MouseEnter += new System.EventHandler(this.BtLinksMouseEnter);
			this.btUpgrade.MouseLeave += new System.EventHandler(this.BtLinksMouseLeave);
			// 
			// btMailFoldrs
			// 
			this.btMailFoldrs.BackColor = System.Drawing.Color.Transparent;
			this.btMailFoldrs.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btMailFoldrs.BackgroundImage")));
			this.btMailFoldrs.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btMailFoldrs.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.btMailFoldrs.ForeColor = System.Drawing.Color.Black;
			this.btMailFoldrs.Location = new System.Drawing.Point(0, 52);
			this.btMailFoldrs.Name = "btMailFoldrs";
			this.btMailFoldrs.Size = new System.Drawing.Size(126, 18);
			this.btMailFoldrs.TabIndex = 61;
			this.btMailFoldrs.Text = "Mail folders";
			this.btMailFoldrs.Click += new System.EventHandler(this.BtMailFoldrsClick);
			this.btMailFoldrs.MouseEnter += new System.EventHandler(this.BtLinksMouseEnter);
			this.btMailFoldrs.MouseLeave += new System.EventHandler(this.BtLinksMouseLeave);
			// 
			// btJotter
			// 
			this.btJotter.BackColor = System.Drawing.Color.Transparent;
			this.btJotter.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btJotter.BackgroundImage")));
			this.btJotter.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btJotter.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.btJotter.ForeColor = System.Drawing.Color.Black;
			this.btJotter.Location = new System.Drawing.Point(0, 16);
			this.btJotter.Name = "btJotter";
			this.btJotter.Size = new System.Drawing.Size(126, 18);
			this.btJotter.TabIndex = 58;
			this.btJotter.Text = "Jotter (Quick notes)";
			this.btJotter.Click += new System.EventHandler(this.BtJotterClick);
			this.btJotter.MouseEnter += new System.EventHandler(this.BtLinksMouseEnter);
			this.btJotter.MouseLeave += new System.EventHandler(this.BtLinksMouseLeave);
			// 
			// LinksPanel
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.linkMenuPanel);
			this.Name = "LinksPanel";
			this.Size = new System.Drawing.Size(136, 266);
			this.grpAccessMail.ResumeLayout(false);
			this.grpAccessAccount.ResumeLayout(false);
			this.grpAccessUtils.ResumeLayout(false);
			this.linkMenuPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
		
		void BtComposeClick(object sender, System.EventArgs e) {
			SymphonyMain.BtComposeClick();
		}
		
		void BtUpgradeClick(object sender, System.EventArgs e) {
			SymphonyMain.BtUpgradeClick();
		}
		
		void BtUserInfoClick(object sender, System.EventArgs e) {
			SymphonyMain.BtUserInfoClick();
		}
		
		void BtCalendarClick(object sender, System.EventArgs e) {
			SymphonyMain.BtCalendarClick();
		}
		
		void BtJotterClick(object sender, System.EventArgs e) {
			SymphonyMain.BtJotterClick();
		}
		
		void BtMsgBoardClick(object sender, System.EventArgs e) {
			SymphonyMain.BtMsgBoardClick();
		}
		
		void BtAddrBookClick(object sender, System.EventArgs e) {
			SymphonyMain.BtAddrBookClick();
		}
		
		void BtMailFoldrsClick(object sender, System.EventArgs e) {
			SymphonyMain.BtMailFoldrsClick();
		}
		
		void BtAccountPrefClick(object sender, System.EventArgs e) {
			SymphonyMain.BtAccountPrefClick();
		}
		
		void BtLinksMouseEnter(object sender, System.EventArgs e) {
			// Every button is reset rather than just the previous one, so exactly one bold button
			// remains even if a MouseLeave was missed.
			foreach (Button linkButton in this.linkButtons) {
				if (linkButton.Equals(sender)) {
					linkButton.Font = this.fntLinkButtonHover;
				} else {
					linkButton.Font = this.fntLinkButton;
				}
			}
		}
		
		void BtLinksMouseLeave(object sender, System.EventArgs e) {
			Button btLink = (Button) sender;
			btLink.Font = this.fntLinkButton;
		}
	}
}
