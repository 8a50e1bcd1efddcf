/*
 * A user control for editing printer-controller options: watch mode with auto-retry, a job
 * progress timeout, background status polling and its interval, and which paper near-end status to
 * use. Initialize must run first, because it stores the Settings object that RestoreDefaults,
 * SaveSettings and UpdateUI read and write. Initialize fills the controls from stored values, or
 * from defaults when loading fails. SaveSettings copies the control values back into the Settings
 * object. The event handlers enable dependent controls only while their parent option is chosen.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using MivaDex.Helpers;

namespace MivaDex.WindowsPrintingController.Configuration3
{
    public partial class SettingsDisplay : UserControl
    {
        /// <summary>
        /// Assigned only in Initialize; every method that reads or writes settings depends on that
        /// call having happened.
        /// </summary>
        private Settings settings;
        ToolTip tooltip;
        ToolTip tooltip2;

        public SettingsDisplay()
        {
            InitializeComponent();

            // Two tooltips, each attached to one info link label, appear after 500 ms on hover and
            // stay for 10 s; ShowAlways lets them show even when the parent form is not active.
            tooltip = new ToolTip();
            tooltip.InitialDelay = 500;
            tooltip.ReshowDelay = 1000;
            tooltip.AutoPopDelay = 10000;
            tooltip.ShowAlways = true;
            tooltip.SetToolTip(this.linkLabel_BusyTimeout, Properties.Resources.String_JobProgressTimeout_Info);

            tooltip2 = new ToolTip();
            tooltip2.InitialDelay = 500;
            tooltip2.ReshowDelay = 1000;
            tooltip2.AutoPopDelay = 10000;
            tooltip2.ShowAlways = true;
            tooltip2.SetToolTip(this.linkLabel_PrinterStatus, Properties.Resources.String_PrinterStatusUpdateInterval_Info);

            this.textBox_Description1.BackColor = Color.White;
            this.textBox_Description2.BackColor = Color.White;
            this.textBox_Description3.BackColor = Color.White;

            // Item order matters: index 0 and index 1 map directly to PaperNearEndStatusName
            // values 0 and 1 in Initialize, SaveSettings and UpdateUI.
            this.comboBox_PaperNearEndStatus.Items.Add(Properties.Resources.String_PaperNearEndStatusName1);
            this.comboBox_PaperNearEndStatus.Items.Add(Properties.Resources.String_PaperNearEndStatusName2);
        }

        public void Initialize(Settings settings)
        {
            this.settings = settings;
            // Visibility is set before any branch, so the near-end controls are hidden whenever
            // the printer reports no near-end sensor, whether stored or default values load.
            SetVisibleNearEndStatusSetting();

            // When settings.Initialize returns false, the controls show defaults, except the
            // near-end choice, which still reads the stored value. The early return is covered
            // because RestoreDefaults already refreshes the monitoring controls.
            if (settings.Initialize() == false)
            {
                RestoreDefaults();
                // This overrides the 0 set by RestoreDefaults with the stored value when it is 1;
                // any other value keeps 0, because the combo holds only two items.
                comboBox_PaperNearEndStatus.SelectedIndex = settings.PaperNearEndStatusName == 1 ? 1 : 0;
                return;
            }
            else
            {
                // NumericUpDown.Value throws ArgumentOutOfRangeException outside Minimum and
                // Maximum (2 to 600 for the timeout, 1 to 600 for the interval), so stored values
                // must fall in those ranges.
                numericUpDown.Value = settings.JobProgressTimeout;
                monitoringStatusCheckBox.Checked = settings.BackgroundStatusIsEnabled;
                StatusUpDown.Value = settings.BackgroundStatusInterval;

                bool doCheckedBlockPrinting = settings.DoCheckedBlockPrinting;
                bool autoRestartFailedJobs = settings.AutoRestartFailedJobs;
                int interval = settings.BackgroundStatusInterval;

                // Auto-retry applies only in watch mode. In no-watch mode it is shown unchecked
                // whatever the stored value is.
                if (doCheckedBlockPrinting == true)
                {
                    radioButton_Watch.Checked = true;
                    checkBox_AutoRetry.Checked = autoRestartFailedJobs;
                }
                else
                {
                    radioButton_NoWatch.Checked = true;
                    checkBox_AutoRetry.Checked = false;
                }

                if (settings.PaperNearEndStatusName == 1)
                {
                    comboBox_PaperNearEndStatus.SelectedIndex = 1;
                }
                else
                {
                    comboBox_PaperNearEndStatus.SelectedIndex = 0;  // Default.
                }
            }

            // Setting Checked raises CheckedChanged only when the value actually changes, so the
            // enabled state is refreshed explicitly here.
            RefreshMonitoringStatusControl();
        }

        public void RestoreDefaults()
        {
            radioButton_Watch.Checked = true;
            radioButton_NoWatch.Checked = false;
            checkBox_AutoRetry.Checked = true;
            // The timeout default and the monitoring-enabled default come from Settings. Watch
            // mode, auto-retry on and a 3 interval are fixed here.
            numericUpDown.Value = settings.GetJobProgressTimeout(returnDefaultValue: true);
            monitoringStatusCheckBox.Checked = settings.GetBackGroundStatusIsEnabled(returnDefaultValue: true);
            StatusUpDown.Value = 3;
            
            comboBox_PaperNearEndStatus.SelectedIndex = 0;

            RefreshMonitoringStatusControl();
        }

        public void SaveSettings()
        {
            // No-watch mode always stores AutoRestartFailedJobs as false, matching how Initialize
            // displays it.
            if (radioButton_Watch.Checked)
            {
                settings.DoCheckedBlockPrinting = true;
                settings.AutoRestartFailedJobs = checkBox_AutoRetry.Checked;
            }
            else
            {
                settings.DoCheckedBlockPrinting = false;
                settings.AutoRestartFailedJobs = false;
            }
            settings.JobProgressTimeout = (int)numericUpDown.Value;
            settings.BackgroundStatusIsEnabled = monitoringStatusCheckBox.Checked;
            settings.BackgroundStatusInterval = (int)StatusUpDown.Value;

            // Any index other than 1, including -1 when nothing is selected, is saved as 0.
            if (comboBox_PaperNearEndStatus.SelectedIndex == 1)
            {
                settings.PaperNearEndStatusName = 1;
            }
            else
            {
                settings.PaperNearEndStatusName = 0;
            }
        }

        /// <summary>
        /// Reloads the watch mode, auto-retry and timeout controls from settings; its final step
        /// instead copies the combo selection into settings.
        /// </summary>
        private void UpdateUI()
        {
            if (settings.DoCheckedBlockPrinting == true)
            {
                radioButton_Watch.Checked = true;
                radioButton_NoWatch.Checked = false;
                checkBox_AutoRetry.Checked = settings.AutoRestartFailedJobs;
            }
            else
            {
                radioButton_Watch.Checked = false;
                radioButton_NoWatch.Checked = true;
                checkBox_AutoRetry.Checked = false;
            }
            numericUpDown.Value = settings.JobProgressTimeout;

            if (comboBox_PaperNearEndStatus.SelectedIndex == 1)
            {
                settings.PaperNearEndStatusName = 1;
            }
            else
            {
                settings.PaperNearEndStatusName = 0;
            }
        }

        /// <summary>
        /// Enables auto-retry and its description for watch mode. The no-watch handler below
        /// disables them.
        /// </summary>
        private void radioButton_Watch_CheckedChanged(object sender, EventArgs e)
        {
            checkBox_AutoRetry.Enabled = true;
            textBox_Description2.Enabled = true;
        }

        private void radioButton_NoWatch_CheckedChanged(object sender, EventArgs e)
        {
            checkBox_AutoRetry.Enabled = false;
            textBox_Description2.Enabled = false;
        }

        /// <summary>
        /// The read-only description boxes behave like labels, so clicking one selects its option.
        /// </summary>
        private void textBox_Description1_Click(object sender, EventArgs e)
        {
            radioButton_Watch.Checked = true;
        }

        /// <summary>
        /// Toggles auto-retry only in watch mode, matching the disabled state set in no-watch mode.
        /// </summary>
        private void textBox_Description2_Click(object sender, EventArgs e)
        {
            if (radioButton_Watch.Checked)
            {
                checkBox_AutoRetry.Checked = !checkBox_AutoRetry.Checked;
            }
        }

        private void textBox_Description3_Click(object sender, EventArgs e)
        {
            radioButton_NoWatch.Checked = true;
        }

        private void WhenSettingInfoRequested(object sender, LinkLabelLinkClickedEventArgs e)
        {
        }

        /// <summary>
        /// Checks the raw Text, which can be empty or non-numeric while Value stays in range. It
        /// only shows a warning and leaves e.Cancel unset, so focus can still move away.
        /// </summary>
        private void numericUpDown_Validating(object sender, CancelEventArgs e)
        {
            int value;
            bool isNumeric = int.TryParse(((NumericUpDown)sender).Text, out value);

            if (!isNumeric)
            {
                Helpers.MsgBox.Factory.I.New_MsgBoxProvider().Show(
                    Properties.Resources.String_SettingIsEmpty_Warning,
                    Properties.Resources.String_Failure, MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk);
               
            }
        }


        private void monitoringStatusCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            RefreshMonitoringStatusControl();
        }

        /// <summary>
        /// The interval up-down, its link and its label are enabled only while background status
        /// monitoring is checked.
        /// </summary>
        private void RefreshMonitoringStatusControl()
        {
            this.linkLabel_PrinterStatus.Enabled = this.monitoringStatusCheckBox.Checked;
            this.StatusUpDown.Enabled = this.monitoringStatusCheckBox.Checked;
            this.label1.Enabled = this.monitoringStatusCheckBox.Checked;
        }

        private void SetVisibleNearEndStatusSetting()
        {
            if (settings.HasPaperNearEndSensor())
            {
                this.comboBox_PaperNearEndStatus.Visible = true;
                this.label_NearEndStatus.Visible = true;
            }
            else
            {
                this.comboBox_PaperNearEndStatus.Visible = false;
                this.label_NearEndStatus.Visible = false;
            }
        }
    }
}
