namespace USBSerialNumberSettingUtility
{
    partial class USBSerialNumberSettingForm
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(USBSerialNumberSettingForm));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.textBox_CurrentSerialNumber = new System.Windows.Forms.TextBox();
            this.textBox_NewSerialNumber = new System.Windows.Forms.TextBox();
            this.checkBox_UseSerialNumber = new System.Windows.Forms.CheckBox();
            this.label_NotTSP100IIIU = new System.Windows.Forms.Label();
            this.button_Apply = new System.Windows.Forms.Button();
            this.button_Reload = new System.Windows.Forms.Button();
            this.label_8digit = new System.Windows.Forms.Label();
            this.label_16digit = new System.Windows.Forms.Label();
            this.label_notice = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // textBox_CurrentSerialNumber
            // 
            resources.ApplyResources(this.textBox_CurrentSerialNumber, "textBox_CurrentSerialNumber");
            this.textBox_CurrentSerialNumber.Name = "textBox_CurrentSerialNumber";
            this.textBox_CurrentSerialNumber.ReadOnly = true;
            // 
            // textBox_NewSerialNumber
            // 
            resources.ApplyResources(this.textBox_NewSerialNumber, "textBox_NewSerialNumber");
            this.textBox_NewSerialNumber.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.textBox_NewSerialNumber.Name = "textBox_NewSerialNumber";
            this.textBox_NewSerialNumber.ShortcutsEnabled = false;
            this.textBox_NewSerialNumber.TextChanged += new System.EventHandler(this.textBox_NewSerialNumber_TextChanged);
            // 
            // checkBox_UseSerialNumber
            // 
            resources.ApplyResources(this.checkBox_UseSerialNumber, "checkBox_UseSerialNumber");
            this.checkBox_UseSerialNumber.Name = "checkBox_UseSerialNumber";
            this.checkBox_UseSerialNumber.UseVisualStyleBackColor = true;
            this.checkBox_UseSerialNumber.CheckedChanged += new System.EventHandler(this.checkBox_UseSerialNumber_CheckedChanged);
            // 
            // label_NotTSP100IIIU
            // 
            resources.ApplyResources(this.label_NotTSP100IIIU, "label_NotTSP100IIIU");
            this.label_NotTSP100IIIU.ForeColor = System.Drawing.Color.Red;
            this.label_NotTSP100IIIU.Name = "label_NotTSP100IIIU";
            // 
            // button_Apply
            // 
            resources.ApplyResources(this.button_Apply, "button_Apply");
            this.button_Apply.Name = "button_Apply";
            this.button_Apply.UseVisualStyleBackColor = true;
            this.button_Apply.Click += new System.EventHandler(this.button_Apply_Click);
            // 
            // button_Reload
            // 
            resources.ApplyResources(this.button_Reload, "button_Reload");
            this.button_Reload.Name = "button_Reload";
            this.button_Reload.UseVisualStyleBackColor = true;
            this.button_Reload.Click += new System.EventHandler(this.button_Reload_Click);
            // 
            // label_8digit
            // 
            resources.ApplyResources(this.label_8digit, "label_8digit");
            this.label_8digit.Name = "label_8digit";
            // 
            // label_16digit
            // 
            resources.ApplyResources(this.label_16digit, "label_16digit");
            this.label_16digit.Name = "label_16digit";
            // 
            // label_notice
            // 
            resources.ApplyResources(this.label_notice, "label_notice");
            this.label_notice.ForeColor = System.Drawing.Color.Red;
            this.label_notice.Name = "label_notice";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.checkBox_UseSerialNumber);
            this.groupBox1.Controls.Add(this.textBox_NewSerialNumber);
            this.groupBox1.Controls.Add(this.textBox_CurrentSerialNumber);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // USBSerialNumberSettingForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label_notice);
            this.Controls.Add(this.label_16digit);
            this.Controls.Add(this.label_8digit);
            this.Controls.Add(this.button_Reload);
            this.Controls.Add(this.button_Apply);
            this.Controls.Add(this.label_NotTSP100IIIU);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "USBSerialNumberSettingForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.USBSerialNumberSettingForm_FormClosing);
            this.Shown += new System.EventHandler(this.USBSerialNumberSettingForm_Shown);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBox_CurrentSerialNumber;
        private System.Windows.Forms.TextBox textBox_NewSerialNumber;
        private System.Windows.Forms.CheckBox checkBox_UseSerialNumber;
        private System.Windows.Forms.Label label_NotTSP100IIIU;
        private System.Windows.Forms.Button button_Apply;
        private System.Windows.Forms.Button button_Reload;
        private System.Windows.Forms.Label label_8digit;
        private System.Windows.Forms.Label label_16digit;
        private System.Windows.Forms.Label label_notice;
        private System.Windows.Forms.GroupBox groupBox1;
    }
}
