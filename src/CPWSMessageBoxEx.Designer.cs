namespace De.Torderel.CPWS.Framework.Utils
{
	partial class CPWSMessageBoxEx
	{
		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Verwendete Ressourcen bereinigen.
		/// </summary>
		/// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Vom Windows Form-Designer generierter Code

		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.flpanButtons = new System.Windows.Forms.FlowLayoutPanel();
			this.flPanelContent = new System.Windows.Forms.FlowLayoutPanel();
			this.picIcon = new System.Windows.Forms.PictureBox();
			this.flPanelText = new System.Windows.Forms.FlowLayoutPanel();
			this.lblText = new System.Windows.Forms.Label();
			this.lblLink = new System.Windows.Forms.LinkLabel();
			this.flPanelContent.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picIcon)).BeginInit();
			this.flPanelText.SuspendLayout();
			this.SuspendLayout();
			// 
			// flpanButtons
			// 
			this.flpanButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.flpanButtons.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
			this.flpanButtons.Location = new System.Drawing.Point(7, 126);
			this.flpanButtons.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
			this.flpanButtons.Name = "flpanButtons";
			this.flpanButtons.Padding = new System.Windows.Forms.Padding(3, 3, 0, 3);
			this.flpanButtons.Size = new System.Drawing.Size(370, 36);
			this.flpanButtons.TabIndex = 0;
			// 
			// flPanelContent
			// 
			this.flPanelContent.AutoSize = true;
			this.flPanelContent.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.flPanelContent.Controls.Add(this.picIcon);
			this.flPanelContent.Controls.Add(this.flPanelText);
			this.flPanelContent.Dock = System.Windows.Forms.DockStyle.Fill;
			this.flPanelContent.Location = new System.Drawing.Point(7, 7);
			this.flPanelContent.Margin = new System.Windows.Forms.Padding(0);
			this.flPanelContent.Name = "flPanelContent";
			this.flPanelContent.Size = new System.Drawing.Size(370, 119);
			this.flPanelContent.TabIndex = 5;
			// 
			// picIcon
			// 
			this.picIcon.Image = global::De.Torderel.CPWS.Framework.Utils.Properties.Resources.FI_Information_32x32;
			this.picIcon.Location = new System.Drawing.Point(3, 3);
			this.picIcon.Name = "picIcon";
			this.picIcon.Size = new System.Drawing.Size(80, 50);
			this.picIcon.TabIndex = 6;
			this.picIcon.TabStop = false;
			// 
			// flPanelText
			// 
			this.flPanelText.AutoSize = true;
			this.flPanelText.Controls.Add(this.lblText);
			this.flPanelText.Controls.Add(this.lblLink);
			this.flPanelText.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
			this.flPanelText.Location = new System.Drawing.Point(86, 0);
			this.flPanelText.Margin = new System.Windows.Forms.Padding(0);
			this.flPanelText.Name = "flPanelText";
			this.flPanelText.Size = new System.Drawing.Size(76, 38);
			this.flPanelText.TabIndex = 5;
			// 
			// lblText
			// 
			this.lblText.AutoSize = true;
			this.lblText.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblText.Location = new System.Drawing.Point(3, 3);
			this.lblText.Margin = new System.Windows.Forms.Padding(3);
			this.lblText.MaximumSize = new System.Drawing.Size(330, 0);
			this.lblText.Name = "lblText";
			this.lblText.Size = new System.Drawing.Size(70, 13);
			this.lblText.TabIndex = 3;
			this.lblText.Text = "Meldungstext";
			// 
			// lblLink
			// 
			this.lblLink.AutoSize = true;
			this.lblLink.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.lblLink.Location = new System.Drawing.Point(3, 22);
			this.lblLink.Margin = new System.Windows.Forms.Padding(3);
			this.lblLink.MaximumSize = new System.Drawing.Size(330, 0);
			this.lblLink.Name = "lblLink";
			this.lblLink.Size = new System.Drawing.Size(70, 13);
			this.lblLink.TabIndex = 4;
			this.lblLink.TabStop = true;
			this.lblLink.Text = "linkLabel1";
			this.lblLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblLink_LinkClicked);
			// 
			// CPWSMessageBoxEx
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowOnly;
			this.ClientSize = new System.Drawing.Size(384, 162);
			this.Controls.Add(this.flPanelContent);
			this.Controls.Add(this.flpanButtons);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(350, 190);
			this.Name = "CPWSMessageBoxEx";
			this.Padding = new System.Windows.Forms.Padding(7, 7, 7, 0);
			this.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Activated += new System.EventHandler(this.CPWSMessageBoxEx_Activated);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.CPWSMessageBoxEx_FormClosed);
			this.flPanelContent.ResumeLayout(false);
			this.flPanelContent.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.picIcon)).EndInit();
			this.flPanelText.ResumeLayout(false);
			this.flPanelText.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.FlowLayoutPanel flpanButtons;
		private System.Windows.Forms.FlowLayoutPanel flPanelContent;
		private System.Windows.Forms.FlowLayoutPanel flPanelText;
		private System.Windows.Forms.Label lblText;
		private System.Windows.Forms.LinkLabel lblLink;
		private System.Windows.Forms.PictureBox picIcon;
	}
}
