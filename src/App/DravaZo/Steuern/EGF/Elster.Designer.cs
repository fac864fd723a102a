namespace Dorrinex.App.DravaZo.Steuern.EGF
{
    partial class Elster
   {
      /// <summary> 
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components = null;

      /// <summary> 
      /// Clean up any resources being used.
      /// </summary>
      /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      #region Component Designer generated code

      /// <summary> 
      /// Required method for Designer support - do not modify 
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
            this.radioGroupElster = new DevExpress.XtraEditors.RadioGroup();
            this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.radioGroupElster.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // radioGroupElster
            // 
            this.radioGroupElster.Location = new System.Drawing.Point(9, 15);
            this.radioGroupElster.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.radioGroupElster.Name = "radioGroupElster";
            this.radioGroupElster.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.radioGroupElster.Properties.Appearance.Options.UseBackColor = true;
            this.radioGroupElster.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.radioGroupElster.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.XtraEditors.Controls.RadioGroupItem(null, "Belege werden nachgereicht"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(null, "Belege werden nicht nachgereicht")});
            this.radioGroupElster.Size = new System.Drawing.Size(415, 70);
            this.radioGroupElster.TabIndex = 3;
            // 
            // panelControl1
            // 
            this.panelControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.panelControl1.Controls.Add(this.radioGroupElster);
            this.panelControl1.Location = new System.Drawing.Point(14, 15);
            this.panelControl1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new System.Drawing.Size(520, 112);
            this.panelControl1.TabIndex = 4;
            // 
            // labelControl1
            // 
            this.labelControl1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.labelControl1.Location = new System.Drawing.Point(23, 6);
            this.labelControl1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(122, 16);
            this.labelControl1.TabIndex = 5;
            this.labelControl1.Text = "ELSTER-Übertragung";
            // 
            // Elster
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelControl1);
            this.Controls.Add(this.panelControl1);
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "Elster";
            this.Size = new System.Drawing.Size(551, 207);
            ((System.ComponentModel.ISupportInitialize)(this.radioGroupElster.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.ResumeLayout(false);

      }

      #endregion

      private DevExpress.XtraEditors.RadioGroup radioGroupElster;
      private DevExpress.XtraEditors.PanelControl panelControl1;
      private DevExpress.XtraEditors.LabelControl labelControl1;
   }
}
