/*
 * Shows an agreement page in an embedded web browser and lets the user continue only after
 * agreeing. The form opens with disagree checked and Next disabled. The radio handlers turn Next
 * on or off, Next hides this form and opens the registration dialog, and Cancel only hides it. A
 * failure to start navigation is shown in a message box instead of being thrown.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using AxSHDocVw;
using Microsoft.Win32;
using SHDocVw;
using elritor;

namespace elritor
{
	public class AgreementForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btNext;
		private System.Windows.Forms.RadioButton radAgree;
		private AxSHDocVw.AxWebBrowser axWebBrowser1;
		private System.Windows.Forms.RadioButton radDisagree;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.LinkLabel lnkReadMore;
		private System.Windows.Forms.Label lbRequest;

		public AgreementForm()
		{
			InitializeComponent();
			try
			{
				string url="https://www.cylerex.net/cgi-bin/Cylerex.net/display?guest/agreement_symphony.html";
				object objNullValue = null;

				// Navigate takes its optional arguments by reference, so one null variable is
				// passed for all four.
				axWebBrowser1.Navigate(url, ref objNullValue, ref objNullValue,
					ref objNullValue, ref objNullValue);}
			catch(Exception e)
			{
				MessageBox.Show(e.Message);
			}
		}

		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AgreementForm));
            this.lbRequest = new System.Windows.Forms.Label();
            this.lnkReadMore = new System.Windows.Forms.LinkLabel();
            this.btCancel = new System.Windows.Forms.Button();
            this.radDisagree = new System.Windows.Forms.RadioButton();
            this.axWebBrowser1 = new AxSHDocVw.AxWebBrowser();
            this.radAgree = new System.Windows.Forms.RadioButton();
            this.btNext = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).BeginInit();
            this.SuspendLayout();
            // 
            // lbRequest
            // 
            this.lbRequest.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbRequest.Location = new System.Drawing.Point(8, 4);
            this.lbRequest.Name = "lbRequest";
            this.lbRequest.Size = new System.Drawing.Size(480, 25);
            this.lbRequest.TabIndex = 23;
            this.lbRequest.Text = "Using Cylerex is subject to the following agreement:";
            // 
            // lnkReadMore
            // 
            this.lnkReadMore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lnkReadMore.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lnkReadMore.Location = new System.Drawing.Point(344, 455);
            this.lnkReadMore.Name = "lnkReadMore";
            this.lnkReadMore.Size = new System.Drawing.Size(88, 24);
            this.lnkReadMore.TabIndex = 21;
            this.lnkReadMore.TabStop = true;
            this.lnkReadMore.Text = "Read more...";
            this.lnkReadMore.Visible = false;
            // 
            // btCancel
            // 
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btCancel.Location = new System.Drawing.Point(464, 456);
            this.btCancel.Name = "btCancel";
            this.btCancel.TabIndex = 24;
            this.btCancel.Text = "Cancel";
            this.btCancel.Click += new System.EventHandler(this.BtCancelClick);
            // 
            // radDisagree
            // 
            this.radDisagree.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.radDisagree.Checked = true;
            this.radDisagree.Location = new System.Drawing.Point(160, 455);
            this.radDisagree.Name = "radDisagree";
            this.radDisagree.Size = new System.Drawing.Size(80, 24);
            this.radDisagree.TabIndex = 20;
            this.radDisagree.TabStop = true;
            this.radDisagree.Text = "I Disagree";
            this.radDisagree.CheckedChanged += new System.EventHandler(this.RadDisagreeCheckedChanged);
            // 
            // axWebBrowser1
            // 
            this.axWebBrowser1.Enabled = true;
            this.axWebBrowser1.Location = new System.Drawing.Point(0, 32);
            this.axWebBrowser1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWebBrowser1.OcxState")));
            this.axWebBrowser1.Size = new System.Drawing.Size(656, 416);
            this.axWebBrowser1.TabIndex = 18;
            // 
            // radAgree
            // 
            this.radAgree.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.radAgree.Location = new System.Drawing.Point(40, 455);
            this.radAgree.Name = "radAgree";
            this.radAgree.Size = new System.Drawing.Size(64, 24);
            this.radAgree.TabIndex = 19;
            this.radAgree.Text = "I Agree";
            this.radAgree.CheckedChanged += new System.EventHandler(this.RadAgreeCheckedChanged);
            // 
            // btNext
            // 
            this.btNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btNext.Enabled = false;
            this.btNext.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btNext.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
            this.btNext.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btNext.Location = new System.Drawing.Point(544, 456);
            this.btNext.Name = "btNext";
            this.btNext.TabIndex = 22;
            this.btNext.Text = "Next >>";
            this.btNext.Click += new System.EventHandler(this.BtNextClick);
            // 
            // AgreementForm
            // 
            this.AcceptButton = this.btNext;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(656, 486);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.lbRequest);
            this.Controls.Add(this.btNext);
            this.Controls.Add(this.lnkReadMore);
            this.Controls.Add(this.radDisagree);
            this.Controls.Add(this.radAgree);
            this.Controls.Add(this.axWebBrowser1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "AgreementForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "New Account Agreement";
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
            this.ResumeLayout(false);
        }

        private void RadAgreeCheckedChanged(object sender, System.EventArgs e)
		{
			if (radAgree.Checked)
			{
				btNext.Enabled = true;
			}
		}

		private void RadDisagreeCheckedChanged(object sender, System.EventArgs e)
		{
			if (radDisagree.Checked)
			{
				btNext.Enabled = false;
			}
		}

		private void BtNextClick(object sender, System.EventArgs e)
		{
			Hide();
			// ShowDialog blocks until SymphonyMain.RegistForm closes, and this form stays hidden
			// afterwards.
			SymphonyMain.RegistForm.ShowDialog();
		}

		private void BtCancelClick(object sender, System.EventArgs e)
		{
			Hide();
		}
	}
}
