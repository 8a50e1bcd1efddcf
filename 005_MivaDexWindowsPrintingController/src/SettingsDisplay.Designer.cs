namespace MivaDex.WindowsPrintingController.Configuration3
{
    partial class SettingsDisplay
    {
        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingsDisplay));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.textBox_Description2 = new System.Windows.Forms.TextBox();
            this.checkBox_AutoRetry = new System.Windows.Forms.CheckBox();
            this.linkLabel2 = new System.Windows.Forms.LinkLabel();
            this.textBox_Description3 = new System.Windows.Forms.TextBox();
            this.textBox_Description1 = new System.Windows.Forms.TextBox();
            this.radioButton_Watch = new System.Windows.Forms.RadioButton();
            this.radioButton_NoWatch = new System.Windows.Forms.RadioButton();
            this.monitoringStatusGroupBox = new System.Windows.Forms.GroupBox();
            this.monitoringStatusCheckBox = new System.Windows.Forms.CheckBox();
            this.StatusUpDown = new System.Windows.Forms.NumericUpDown();
            this.linkLabel_PrinterStatus = new System.Windows.Forms.LinkLabel();
            this.label1 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.linkLabel_BusyTimeout = new System.Windows.Forms.LinkLabel();
            this.numericUpDown = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.label_NearEndStatus = new System.Windows.Forms.Label();
            this.comboBox_PaperNearEndStatus = new System.Windows.Forms.ComboBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.monitoringStatusGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.StatusUpDown)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown)).BeginInit();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.White;
            this.tableLayoutPanel1.Controls.Add(this.groupBox1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.monitoringStatusGroupBox, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.panel2, 0, 3);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.TabStop = true;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.textBox_Description2);
            this.groupBox1.Controls.Add(this.checkBox_AutoRetry);
            this.groupBox1.Controls.Add(this.linkLabel2);
            this.groupBox1.Controls.Add(this.textBox_Description3);
            this.groupBox1.Controls.Add(this.textBox_Description1);
            this.groupBox1.Controls.Add(this.radioButton_Watch);
            this.groupBox1.Controls.Add(this.radioButton_NoWatch);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // textBox_Description2
            // 
            resources.ApplyResources(this.textBox_Description2, "textBox_Description2");
            this.textBox_Description2.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox_Description2.Name = "textBox_Description2";
            this.textBox_Description2.ReadOnly = true;
            this.textBox_Description2.TabStop = false;
            this.textBox_Description2.Click += new System.EventHandler(this.textBox_Description2_Click);
            // 
            // checkBox_AutoRetry
            // 
            resources.ApplyResources(this.checkBox_AutoRetry, "checkBox_AutoRetry");
            this.checkBox_AutoRetry.Checked = true;
            this.checkBox_AutoRetry.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_AutoRetry.Name = "checkBox_AutoRetry";
            this.checkBox_AutoRetry.UseVisualStyleBackColor = true;
            // 
            // linkLabel2
            // 
            resources.ApplyResources(this.linkLabel2, "linkLabel2");
            this.linkLabel2.Name = "linkLabel2";
            this.linkLabel2.TabStop = true;
            // 
            // textBox_Description3
            // 
            resources.ApplyResources(this.textBox_Description3, "textBox_Description3");
            this.textBox_Description3.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox_Description3.Name = "textBox_Description3";
            this.textBox_Description3.ReadOnly = true;
            this.textBox_Description3.TabStop = false;
            this.textBox_Description3.Click += new System.EventHandler(this.textBox_Description3_Click);
            // 
            // textBox_Description1
            // 
            resources.ApplyResources(this.textBox_Description1, "textBox_Description1");
            this.textBox_Description1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox_Description1.Name = "textBox_Description1";
            this.textBox_Description1.ReadOnly = true;
            this.textBox_Description1.TabStop = false;
            this.textBox_Description1.Click += new System.EventHandler(this.textBox_Description1_Click);
            // 
            // radioButton_Watch
            // 
            resources.ApplyResources(this.radioButton_Watch, "radioButton_Watch");
            this.radioButton_Watch.Checked = true;
            this.radioButton_Watch.Name = "radioButton_Watch";
            this.radioButton_Watch.TabStop = true;
            this.radioButton_Watch.UseVisualStyleBackColor = true;
            this.radioButton_Watch.CheckedChanged += new System.EventHandler(this.radioButton_Watch_CheckedChanged);
            // 
            // radioButton_NoWatch
            // 
            resources.ApplyResources(this.radioButton_NoWatch, "radioButton_NoWatch");
            this.radioButton_NoWatch.Name = "radioButton_NoWatch";
            this.radioButton_NoWatch.TabStop = true;
            this.radioButton_NoWatch.UseVisualStyleBackColor = true;
            this.radioButton_NoWatch.CheckedChanged += new System.EventHandler(this.radioButton_NoWatch_CheckedChanged);
            // 
            // monitoringStatusGroupBox
            // 
            resources.ApplyResources(this.monitoringStatusGroupBox, "monitoringStatusGroupBox");
            this.monitoringStatusGroupBox.Controls.Add(this.monitoringStatusCheckBox);
            this.monitoringStatusGroupBox.Controls.Add(this.StatusUpDown);
            this.monitoringStatusGroupBox.Controls.Add(this.linkLabel_PrinterStatus);
            this.monitoringStatusGroupBox.Controls.Add(this.label1);
            this.monitoringStatusGroupBox.Name = "monitoringStatusGroupBox";
            this.monitoringStatusGroupBox.TabStop = false;
            // 
            // monitoringStatusCheckBox
            // 
            resources.ApplyResources(this.monitoringStatusCheckBox, "monitoringStatusCheckBox");
            this.monitoringStatusCheckBox.Checked = true;
            this.monitoringStatusCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.monitoringStatusCheckBox.Name = "monitoringStatusCheckBox";
            this.monitoringStatusCheckBox.UseVisualStyleBackColor = true;
            this.monitoringStatusCheckBox.CheckedChanged += new System.EventHandler(this.monitoringStatusCheckBox_CheckedChanged);
            // 
            // StatusUpDown
            // 
            resources.ApplyResources(this.StatusUpDown, "StatusUpDown");
            this.StatusUpDown.Maximum = new decimal(new int[] {
            600,
            0,
            0,
            0});
            this.StatusUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.StatusUpDown.Name = "StatusUpDown";
            this.StatusUpDown.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            // 
            // linkLabel_PrinterStatus
            // 
            resources.ApplyResources(this.linkLabel_PrinterStatus, "linkLabel_PrinterStatus");
            this.linkLabel_PrinterStatus.Name = "linkLabel_PrinterStatus";
            this.linkLabel_PrinterStatus.TabStop = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.linkLabel_BusyTimeout);
            this.panel1.Controls.Add(this.numericUpDown);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Name = "panel1";
            // 
            // linkLabel_BusyTimeout
            // 
            resources.ApplyResources(this.linkLabel_BusyTimeout, "linkLabel_BusyTimeout");
            this.linkLabel_BusyTimeout.Name = "linkLabel_BusyTimeout";
            this.linkLabel_BusyTimeout.TabStop = true;
            this.linkLabel_BusyTimeout.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.WhenSettingInfoRequested);
            // 
            // numericUpDown
            // 
            resources.ApplyResources(this.numericUpDown, "numericUpDown");
            this.numericUpDown.Maximum = new decimal(new int[] {
            600,
            0,
            0,
            0});
            this.numericUpDown.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.numericUpDown.Name = "numericUpDown";
            this.numericUpDown.Value = new decimal(new int[] {
            15,
            0,
            0,
            0});
            this.numericUpDown.Validating += new System.ComponentModel.CancelEventHandler(this.numericUpDown_Validating);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Controls.Add(this.label_NearEndStatus);
            this.panel2.Controls.Add(this.comboBox_PaperNearEndStatus);
            this.panel2.Name = "panel2";
            // 
            // label_NearEndStatus
            // 
            resources.ApplyResources(this.label_NearEndStatus, "label_NearEndStatus");
            this.label_NearEndStatus.Name = "label_NearEndStatus";
            // 
            // comboBox_PaperNearEndStatus
            // 
            resources.ApplyResources(this.comboBox_PaperNearEndStatus, "comboBox_PaperNearEndStatus");
            this.comboBox_PaperNearEndStatus.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_PaperNearEndStatus.FormattingEnabled = true;
            this.comboBox_PaperNearEndStatus.Name = "comboBox_PaperNearEndStatus";
            // 
            // SettingsDisplay
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "SettingsDisplay";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.monitoringStatusGroupBox.ResumeLayout(false);
            this.monitoringStatusGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.StatusUpDown)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton radioButton_NoWatch;
        private System.Windows.Forms.RadioButton radioButton_Watch;
        private System.Windows.Forms.NumericUpDown numericUpDown;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBox_Description1;
        private System.Windows.Forms.TextBox textBox_Description3;
        private System.Windows.Forms.LinkLabel linkLabel_BusyTimeout;
        private System.Windows.Forms.LinkLabel linkLabel2;
        private System.Windows.Forms.NumericUpDown StatusUpDown;
        private System.Windows.Forms.LinkLabel linkLabel_PrinterStatus;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox monitoringStatusGroupBox;
        private System.Windows.Forms.CheckBox monitoringStatusCheckBox;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TextBox textBox_Description2;
        private System.Windows.Forms.CheckBox checkBox_AutoRetry;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.ComboBox comboBox_PaperNearEndStatus;
        private System.Windows.Forms.Label label_NearEndStatus;
    }
}
