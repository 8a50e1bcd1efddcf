namespace MigrationAssistant
{
    partial class SMCSGuideMsgbox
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SMCSGuideMsgbox));
            this.Messagelabel = new System.Windows.Forms.Label();
            this.OKbutton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            resources.ApplyResources(this.Messagelabel, "Messagelabel");
            this.Messagelabel.Name = "Messagelabel";
            resources.ApplyResources(this.OKbutton, "OKbutton");
            this.OKbutton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKbutton.Name = "OKbutton";
            this.OKbutton.UseVisualStyleBackColor = true;
            resources.ApplyResources(this, "$this");
            this.AcceptButton = this.OKbutton;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.OKbutton);
            this.Controls.Add(this.Messagelabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SMCSGuideMsgbox";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label Messagelabel;
        private System.Windows.Forms.Button OKbutton;
    }
}
