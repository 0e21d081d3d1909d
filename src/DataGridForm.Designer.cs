namespace De.Torderel.CPWS.Framework.Utils
{
  partial class DataGridForm
  {
    /// <summary>
    /// Erforderliche Designervariable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Verwendete Ressourcen bereinigen.
    /// </summary>
    /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Vom Windows Form-Designer generierter Code

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataGridForm));
      this.btn_Select = new System.Windows.Forms.Button();
      this.btn_Save = new System.Windows.Forms.Button();
      this.dataGridControl = new De.Torderel.CPWS.Framework.Utils.DataGridControl();
      this.SuspendLayout();
      //
      // btn_Select
      //
      this.btn_Select.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btn_Select.Location = new System.Drawing.Point(767, 404);
      this.btn_Select.Name = "btn_Select";
      this.btn_Select.Size = new System.Drawing.Size(110, 31);
      this.btn_Select.TabIndex = 2;
      this.btn_Select.Text = "Auswählen";
      this.btn_Select.UseVisualStyleBackColor = true;
      this.btn_Select.Click += new System.EventHandler(this.btn_Select_Click);
      //
      // btn_Save
      //
      this.btn_Save.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.btn_Save.Location = new System.Drawing.Point(13, 404);
      this.btn_Save.Name = "btn_Save";
      this.btn_Save.Size = new System.Drawing.Size(113, 30);
      this.btn_Save.TabIndex = 3;
      this.btn_Save.Text = "Speichern";
      this.btn_Save.UseVisualStyleBackColor = true;
      this.btn_Save.Click += new System.EventHandler(this.btn_Save_Click);
      //
      // dataGridControl
      //
      this.dataGridControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.dataGridControl.GridEditMode = De.Torderel.CPWS.Framework.Utils.EditMode.view;
      this.dataGridControl.IsDirty = false;
      this.dataGridControl.Location = new System.Drawing.Point(12, 12);
      this.dataGridControl.Name = "dataGridControl";
      this.dataGridControl.Size = new System.Drawing.Size(866, 386);
      this.dataGridControl.TabIndex = 4;
      //
      // DataGridForm
      //
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(890, 440);
      this.Controls.Add(this.dataGridControl);
      this.Controls.Add(this.btn_Save);
      this.Controls.Add(this.btn_Select);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Name = "DataGridForm";
      this.Text = "DataGridForm";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DataGridForm_FormClosing);
      this.ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.Button btn_Select;
    private System.Windows.Forms.Button btn_Save;
    private DataGridControl dataGridControl;
  }
}
