namespace MivaDex.WindowsPrintingController.Configuration3
{
	partial class MainForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.label1 = new System.Windows.Forms.Label();
			this.panel2 = new System.Windows.Forms.Panel();
			this.groupBox_Settings = new System.Windows.Forms.GroupBox();
			this.panel3 = new System.Windows.Forms.Panel();
			this.label_SettingsStoreFailure = new System.Windows.Forms.Label();
			this.settingsDisplay = new SettingsDisplay();
			this.label_Printer = new System.Windows.Forms.Label();
			this.comboBox_PrinterName = new System.Windows.Forms.ComboBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.button_Cancel = new System.Windows.Forms.Button();
			this.button_RestoreDefaults = new System.Windows.Forms.Button();
			this.button_OK = new System.Windows.Forms.Button();
			this.tableLayoutPanel.SuspendLayout();
			this.panel2.SuspendLayout();
			this.groupBox_Settings.SuspendLayout();
			this.panel3.SuspendLayout();
			this.panel1.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel
			// 
			resources.ApplyResources(this.tableLayoutPanel, "tableLayoutPanel");
			this.tableLayoutPanel.Controls.Add(this.label1, 1, 0);
			this.tableLayoutPanel.Controls.Add(this.panel2, 1, 2);
			this.tableLayoutPanel.Controls.Add(this.label_Printer, 1, 1);
			this.tableLayoutPanel.Controls.Add(this.comboBox_PrinterName, 2, 1);
			this.tableLayoutPanel.Controls.Add(this.panel1, 2, 3);
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.tableLayoutPanel.SetColumnSpan(this.label1, 2);
			this.label1.Name = "label1";
			// 
			// panel2
			// 
			resources.ApplyResources(this.panel2, "panel2");
			this.tableLayoutPanel.SetColumnSpan(this.panel2, 2);
			this.panel2.Controls.Add(this.groupBox_Settings);
			this.panel2.Name = "panel2";
			// 
			// groupBox_Settings
			// 
			resources.ApplyResources(this.groupBox_Settings, "groupBox_Settings");
			this.groupBox_Settings.Controls.Add(this.panel3);
			this.groupBox_Settings.Name = "groupBox_Settings";
			this.groupBox_Settings.TabStop = false;
			// 
			// panel3
			// 
			resources.ApplyResources(this.panel3, "panel3");
			this.panel3.Controls.Add(this.label_SettingsStoreFailure);
			this.panel3.Controls.Add(this.settingsDisplay);
			this.panel3.Name = "panel3";
			// 
			// label_SettingsStoreFailure
			// 
			resources.ApplyResources(this.label_SettingsStoreFailure, "label_SettingsStoreFailure");
			this.label_SettingsStoreFailure.Name = "label_SettingsStoreFailure";
			// 
			// settingsDisplay
			// 
			resources.ApplyResources(this.settingsDisplay, "settingsDisplay");
			this.settingsDisplay.Name = "settingsDisplay";
			// 
			// label_Printer
			// 
			resources.ApplyResources(this.label_Printer, "label_Printer");
			this.label_Printer.Name = "label_Printer";
			// 
			// comboBox_PrinterName
			// 
			resources.ApplyResources(this.comboBox_PrinterName, "comboBox_PrinterName");
			this.comboBox_PrinterName.FormattingEnabled = true;
			this.comboBox_PrinterName.Name = "comboBox_PrinterName";
			this.comboBox_PrinterName.SelectedIndexChanged += new System.EventHandler(this.comboBox_PrinterName_SelectedIndexChanged);
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.tableLayoutPanel1);
			this.panel1.Name = "panel1";
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.button_Cancel, 3, 0);
			this.tableLayoutPanel1.Controls.Add(this.button_RestoreDefaults, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.button_OK, 2, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// button_Cancel
			// 
			resources.ApplyResources(this.button_Cancel, "button_Cancel");
			this.button_Cancel.AutoEllipsis = true;
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.UseVisualStyleBackColor = true;
			this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
			// 
			// button_RestoreDefaults
			// 
			resources.ApplyResources(this.button_RestoreDefaults, "button_RestoreDefaults");
			this.button_RestoreDefaults.AutoEllipsis = true;
			this.tableLayoutPanel1.SetColumnSpan(this.button_RestoreDefaults, 2);
			this.button_RestoreDefaults.Name = "button_RestoreDefaults";
			this.button_RestoreDefaults.UseVisualStyleBackColor = true;
			this.button_RestoreDefaults.Click += new System.EventHandler(this.button_RestoreDefaults_Click);
			// 
			// button_OK
			// 
			resources.ApplyResources(this.button_OK, "button_OK");
			this.button_OK.AutoEllipsis = true;
			this.button_OK.Name = "button_OK";
			this.button_OK.UseVisualStyleBackColor = true;
			this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
			// 
			// MainForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.tableLayoutPanel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MainForm";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
			this.Shown += new System.EventHandler(this.MainForm_Shown);
			this.tableLayoutPanel.ResumeLayout(false);
			this.tableLayoutPanel.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.groupBox_Settings.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.panel3.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label_Printer;
		private System.Windows.Forms.ComboBox comboBox_PrinterName;
		private System.Windows.Forms.Button button_Cancel;
		private System.Windows.Forms.Button button_OK;
		private System.Windows.Forms.Button button_RestoreDefaults;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.GroupBox groupBox_Settings;
		private System.Windows.Forms.Panel panel3;
		private SettingsDisplay settingsDisplay;
		private System.Windows.Forms.Label label_SettingsStoreFailure;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
	}
}
