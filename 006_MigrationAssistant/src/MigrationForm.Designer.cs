namespace MigrationAssistant
{
    partial class MigrationForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windowsフォーム デザイナーで生成されたコード

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MigrationForm));
            this.Tool_Description_label = new System.Windows.Forms.Label();
            this.PreviousPrinterQueuelabel = new System.Windows.Forms.Label();
            this.NewPrinterQueuelabel = new System.Windows.Forms.Label();
            this.PreviousPrinterQueuellistBox = new System.Windows.Forms.ListBox();
            this.NewPrinterQueuellistBox = new System.Windows.Forms.ListBox();
            this.MovingDescriptionlabel = new System.Windows.Forms.Label();
            this.SelectedPreviousPrinterQueuelabel = new System.Windows.Forms.Label();
            this.SelectedNewPrinterQueuelabel = new System.Windows.Forms.Label();
            this.UsePreviousPrinterQueueNamecheckBox = new System.Windows.Forms.CheckBox();
            this.Applybutton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // Tool_Description_label
            // 
            resources.ApplyResources(this.Tool_Description_label, "Tool_Description_label");
            this.Tool_Description_label.Name = "Tool_Description_label";
            this.Tool_Description_label.Tag = "1";
            // 
            // PreviousPrinterQueuelabel
            // 
            resources.ApplyResources(this.PreviousPrinterQueuelabel, "PreviousPrinterQueuelabel");
            this.PreviousPrinterQueuelabel.Name = "PreviousPrinterQueuelabel";
            // 
            // NewPrinterQueuelabel
            // 
            resources.ApplyResources(this.NewPrinterQueuelabel, "NewPrinterQueuelabel");
            this.NewPrinterQueuelabel.Name = "NewPrinterQueuelabel";
            // 
            // PreviousPrinterQueuellistBox
            // 
            this.PreviousPrinterQueuellistBox.FormattingEnabled = true;
            resources.ApplyResources(this.PreviousPrinterQueuellistBox, "PreviousPrinterQueuellistBox");
            this.PreviousPrinterQueuellistBox.Name = "PreviousPrinterQueuellistBox";
            this.PreviousPrinterQueuellistBox.SelectedIndexChanged += new System.EventHandler(this.PreviousPrinterQueuellistBox_SelectedIndexChanged);
            // 
            // NewPrinterQueuellistBox
            // 
            this.NewPrinterQueuellistBox.FormattingEnabled = true;
            resources.ApplyResources(this.NewPrinterQueuellistBox, "NewPrinterQueuellistBox");
            this.NewPrinterQueuellistBox.Name = "NewPrinterQueuellistBox";
            this.NewPrinterQueuellistBox.SelectedIndexChanged += new System.EventHandler(this.NewPrinterQueuellistBox_SelectedIndexChanged);
            // 
            // MovingDescriptionlabel
            // 
            resources.ApplyResources(this.MovingDescriptionlabel, "MovingDescriptionlabel");
            this.MovingDescriptionlabel.Name = "MovingDescriptionlabel";
            // 
            // SelectedPreviousPrinterQueuelabel
            // 
            resources.ApplyResources(this.SelectedPreviousPrinterQueuelabel, "SelectedPreviousPrinterQueuelabel");
            this.SelectedPreviousPrinterQueuelabel.Name = "SelectedPreviousPrinterQueuelabel";
            // 
            // SelectedNewPrinterQueuelabel
            // 
            resources.ApplyResources(this.SelectedNewPrinterQueuelabel, "SelectedNewPrinterQueuelabel");
            this.SelectedNewPrinterQueuelabel.Name = "SelectedNewPrinterQueuelabel";
            // 
            // UsePreviousPrinterQueueNamecheckBox
            // 
            resources.ApplyResources(this.UsePreviousPrinterQueueNamecheckBox, "UsePreviousPrinterQueueNamecheckBox");
            this.UsePreviousPrinterQueueNamecheckBox.Checked = true;
            this.UsePreviousPrinterQueueNamecheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.UsePreviousPrinterQueueNamecheckBox.Name = "UsePreviousPrinterQueueNamecheckBox";
            this.UsePreviousPrinterQueueNamecheckBox.UseVisualStyleBackColor = true;
            // 
            // Applybutton
            // 
            resources.ApplyResources(this.Applybutton, "Applybutton");
            this.Applybutton.Name = "Applybutton";
            this.Applybutton.UseVisualStyleBackColor = true;
            this.Applybutton.Click += new System.EventHandler(this.Applybutton_Click);
            // 
            // MigrationForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.Applybutton);
            this.Controls.Add(this.UsePreviousPrinterQueueNamecheckBox);
            this.Controls.Add(this.SelectedNewPrinterQueuelabel);
            this.Controls.Add(this.SelectedPreviousPrinterQueuelabel);
            this.Controls.Add(this.MovingDescriptionlabel);
            this.Controls.Add(this.NewPrinterQueuellistBox);
            this.Controls.Add(this.PreviousPrinterQueuellistBox);
            this.Controls.Add(this.NewPrinterQueuelabel);
            this.Controls.Add(this.PreviousPrinterQueuelabel);
            this.Controls.Add(this.Tool_Description_label);
            this.Name = "MigrationForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MigrationForm_FormClosing);
            this.Load += new System.EventHandler(this.MigrationForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
        private System.Windows.Forms.Label Tool_Description_label;
        private System.Windows.Forms.Label PreviousPrinterQueuelabel;
        private System.Windows.Forms.Label NewPrinterQueuelabel;
        private System.Windows.Forms.ListBox PreviousPrinterQueuellistBox;
        private System.Windows.Forms.ListBox NewPrinterQueuellistBox;
        private System.Windows.Forms.Label MovingDescriptionlabel;
        private System.Windows.Forms.Label SelectedPreviousPrinterQueuelabel;
        private System.Windows.Forms.Label SelectedNewPrinterQueuelabel;
        private System.Windows.Forms.CheckBox UsePreviousPrinterQueueNamecheckBox;
        private System.Windows.Forms.Button Applybutton;
    }
}
