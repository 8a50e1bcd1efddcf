/*
 * Moves saved printer queue settings onto an installed printer queue through a two-list form. On
 * construction the left list is filled from the exports found in the migration folder, and the
 * right list from the queues the printer controller reports. Picking one entry in each list
 * enables the apply button. Apply shows a marquee progress window and runs ApplyAsync on a task,
 * which reads the chosen export, optionally renames the target queue, writes its settings between
 * spooler restarts and then refreshes both lists. A user close shows a guide dialog, but closes
 * made during load skip it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.Serialization.Json;
using Microsoft.Win32;
using MivaDex.Helpers.ProgressDisplay;
using System.Threading.Tasks;
using MivaDex.Helpers.Registry;

namespace MigrationAssistant
{
    public partial class MigrationForm : Form
    {
        /// <summary>
        /// Set by UpdateList to true when at least one export was found; MigrationForm_Load closes
        /// the form when it is false.
        /// </summary>
        bool IsExportedFile { get; set; }
        /// <summary>
        /// Set by UpdateList when the controller's no-argument GetPrinterNameArray returns any
        /// queue; when false, the load handler starts the setting utility.
        /// </summary>
        bool IsTSP100IVPrinterQueueInstalled { get; set; }

        /// <summary>
        /// Name of the export chosen on the left; ApplyAsync reads the file of that name with a
        /// .json extension from the migration folder.
        /// </summary>
        public string PreviousPrinterQueueName { get; set; }
        /// <summary>
        /// Target queue chosen on the right; after a rename ApplyAsync overwrites it with
        /// PreviousPrinterQueueName, so the later steps address the renamed queue.
        /// </summary>
        public string UserSelectedNewPrinterQueueName { get; set; }
        /// <summary>
        /// Starts true so a user close shows the guide dialog; the load-time paths set it false
        /// before calling Close to skip that dialog.
        /// </summary>
        private bool UserFormClosingFlag { get; set; } = true;
        public MigrationForm()
        {
            // UpdateList runs here, before Load, so both flags are set when MigrationForm_Load
            // checks them.
            this.InitializeComponent();
            this.UpdateList();
        }

        /// <summary>
        /// Called from the constructor and from ApplyAsync's finally block, which runs on a task
        /// thread; the Invoke branch moves the work onto the UI thread in that case.
        /// </summary>
        private void UpdateList()
        {
            MethodInvoker method = delegate {
                var controller = new PrinterControl();

                PreviousPrinterQueuellistBox.Items.Clear();
                var list = controller.GetPrinterNameArray(GetMigrationFolderPath());
                PreviousPrinterQueuellistBox.Items.AddRange(list);
                IsExportedFile = list.Length != 0;

                NewPrinterQueuellistBox.Items.Clear();
                list = controller.GetPrinterNameArray();
                NewPrinterQueuellistBox.Items.AddRange(list);
                IsTSP100IVPrinterQueueInstalled = list.Length != 0;

                // Empty labels make IsApplyButtonEnable false, so the button stays disabled until
                // both lists are chosen from again.
                SelectedPreviousPrinterQueuelabel.Text = string.Empty;
                SelectedNewPrinterQueuelabel.Text = string.Empty;
                Applybutton.Enabled = false;
            };

            if (this.InvokeRequired)
                this.Invoke(method);
            else
                method();
        }

        //ApplyButton Click event
        private void Applybutton_Click(object sender, EventArgs e)
        {
            MessageBox.Show(Properties.Resource.String_Do_Not_Turn_Off_Printer, Properties.Resource.String_Confirm_Title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            IProgressDisplay progressDisplay = MivaDex.Helpers.ProgressDisplay.Factory.I.New_ProgressDisplay();
            progressDisplay.Title = Properties.Resource.String_Sending_data_message;
            progressDisplay.Size = new Size(200, 60);
            progressDisplay.Style = ProgressBarStyle.Marquee;
            progressDisplay.MarqueeAnimationSpeed = 20;

            // The task receives the progress window as its state object. The window is shown after
            // Start, owned by this form, and ApplyAsync closes it in its finally block.
            Task task = new Task(this.ApplyAsync, progressDisplay);
            task.Start();
            progressDisplay.Show(this);
        }
        /// <summary>
        /// Steps run in a fixed order: load the export, rename if requested, restart the spooler,
        /// apply the memory switch, auto-retry, logo, driver and OPOS settings to the target queue,
        /// then restart the spooler again. Any exception skips the remaining steps.
        /// </summary>
        private async void ApplyAsync(object parameter)
        {
            var progressDisplay = parameter as IProgressDisplay;
            var controller = new PrinterControl();

            try
            {
                PrinterQueueSettings PrinterQueueSettings;
                // For a selection named Front this reads Front.json; a missing or unreadable file
                // throws and is handled by the catch below.
                string json = File.ReadAllText(Path.Combine(GetMigrationFolderPath(), PreviousPrinterQueueName + ".json"));
                // The text is turned back into UTF-8 bytes because DataContractJsonSerializer
                // reads from a stream.
                using (MemoryStream mStream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
                {
                    PrinterQueueSettings = (PrinterQueueSettings)new DataContractJsonSerializer(typeof(PrinterQueueSettings)).ReadObject(mStream);
                }

                // The box is checked by default; the target queue then takes the export's name,
                // and every later step uses that name.
                if (UsePreviousPrinterQueueNamecheckBox.Checked)
                {
                    controller.RenamePrinter(UserSelectedNewPrinterQueueName, PreviousPrinterQueueName);
                    UserSelectedNewPrinterQueueName = PreviousPrinterQueueName;
                }

                controller.RestartPrintSpooler();

                MemorySwitchControl ms = new MemorySwitchControl(UserSelectedNewPrinterQueueName);
                ms.SetMemorySwitch(PrinterQueueSettings.configuration);

                PrinterDriverRegistryDataControl pdr = new PrinterDriverRegistryDataControl(UserSelectedNewPrinterQueueName);
                pdr.SetAutoRetrySetting(PrinterQueueSettings.configuration.etb_setting);

                Logo logo = new Logo(UserSelectedNewPrinterQueueName);
                logo.RestoreLogo(PrinterQueueSettings.graphic_data_list, PrinterQueueSettings.logo_settings);

                PrinterDriverRegistryDataControl pddrd = new PrinterDriverRegistryDataControl(UserSelectedNewPrinterQueueName);
                pddrd.SetPrinterDriver(PrinterQueueSettings.printer_driver_settings, PrinterQueueSettings.logo_settings, PrinterQueueSettings.configuration);

                OPOSRegistryDataControl opos = new OPOSRegistryDataControl(UserSelectedNewPrinterQueueName);
                opos.SetOPOSDriver(PrinterQueueSettings.opos, PrinterQueueSettings.configuration.character_set_encoding);

                controller.RestartPrintSpooler();

                MessageBox.Show(Properties.Resource.String_Imported_successfully, Properties.Resource.String_Complete_Title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            catch (Exception ex)
            {
                string message = Properties.Resource.String_Migration_Failure_Message;
                // A message containing ERROR_PRINTER_ALREADY_EXISTS gets the text asking to remove
                // a printer queue; every other failure gets the generic text.
                if (ex.Message.Contains("ERROR_PRINTER_ALREADY_EXISTS"))
                    message = Properties.Resource.String_Remove_Printer_Queue_Message;
                MessageBox.Show(message, Properties.Resource.String_Failure_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // The spooler is also restarted on failure, so a run that stopped between the two
                // restarts still ends with one.
                controller.RestartPrintSpooler();
            }
            finally
            {
                // Runs on success and on failure; the refresh shows any rename and disables the
                // button until new choices are made.
                this.UpdateList();
                progressDisplay.Close();
            }
        }



        /// <summary>
        /// Shows the guide dialog modally on the UI thread and returns its result; the FormClosing
        /// handler ignores that result.
        /// </summary>
        private DialogResult ShowSMSCGuideDialog()
        {
            DialogResult result = DialogResult.OK;
            MethodInvoker method = delegate
            {
                SMCSGuideMsgbox SMCSGuideMsgbox = new SMCSGuideMsgbox();
                result = SMCSGuideMsgbox.ShowDialog(this);
            };

            if(this.InvokeRequired)
                this.Invoke(method);
            else
                method();

            return result;
        }


        /// <summary>
        /// True only when both selection labels hold text, that is, after one entry has been picked
        /// from each list.
        /// </summary>
        private bool IsApplyButtonEnable() //Execution Button
        {
            bool Flag = false;

            if (SelectedPreviousPrinterQueuelabel.Text != string.Empty && SelectedNewPrinterQueuelabel.Text != string.Empty)
                Flag = true;

            return Flag;
        }

        //machine to be imported
        private void PreviousPrinterQueuellistBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With no item selected, SelectedItem is null and ToString throws; the empty catch
            // then leaves the label, name and button unchanged.
            try
            {
                SelectedPreviousPrinterQueuelabel.Text = PreviousPrinterQueuellistBox.SelectedItem.ToString();
                PreviousPrinterQueueName = PreviousPrinterQueuellistBox.SelectedItem.ToString();
                Applybutton.Enabled = IsApplyButtonEnable();
            }
            catch (Exception)
            {

            }
        }

        //Destination Machine
        private void NewPrinterQueuellistBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Same handling as the left list, for the target queue.
            try
            {
                SelectedNewPrinterQueuelabel.Text = NewPrinterQueuellistBox.SelectedItem.ToString();
                UserSelectedNewPrinterQueueName = NewPrinterQueuellistBox.SelectedItem.ToString();
                Applybutton.Enabled = IsApplyButtonEnable();
            }
            catch (Exception)
            {

            }
        }

        //Forms Load Events
        private void MigrationForm_Load(object sender, EventArgs e)
        {
            // Either a missing install-path value or no exports shows the same warning and closes
            // the form without the guide dialog.
            if (!IsStarWindowsSoftwareInstalled()  || !IsExportedFile)
            {
                MessageBox.Show(Properties.Resource.String_Not_Installed_StarWindowsSoftware, Properties.Resource.String_Confirm_Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                UserFormClosingFlag = false;
                Close();
                return;
            }

            MessageBox.Show(Properties.Resource.String_Turn_On_Printer, Properties.Resource.String_Confirm_Title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

            // With no target queue found, the setting utility under Dependencies is started and
            // the form closes; if Process.Start throws, the form stays open with an empty right
            // list.
            if (!IsTSP100IVPrinterQueueInstalled)
            {
                try
                {
                    Process.Start(Path.Combine(Application.StartupPath, "Dependencies", "TSP100SettingUtility.exe"));
                    UserFormClosingFlag = false;
                    Close();
                }
                catch (Exception)
                {

                }
            }
        }

        private void MigrationForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Load-time closes have cleared the flag, so only other closes reach the guide dialog.
            if (UserFormClosingFlag)
                ShowSMSCGuideDialog();
        }

        //Determine whether the Star Windows software is installed
        private bool IsStarWindowsSoftwareInstalled()
        {
            // True only when the InstallPath value under this subkey in the local machine hive
            // reads as non-null; any read exception counts as not installed.
            bool Flag = false;
            string SubKey = @"SOFTWARE\MivaDex\PSAInstaller\mPOP";
            string Key = "InstallPath";

            try
            {
                if ((string)MivaDex.Helpers.Registry.Factory.I.New_RegistryPlumber().ReadKeyValue(Microsoft.Win32.Registry.LocalMachine, SubKey, Key, RegistryValueKind.String) != null)
                    Flag = true;
            }
            catch (Exception)
            {

            }

            return Flag;
        }

        //Get Export Folder Path
        private string GetMigrationFolderPath()
        {
            // The same folder supplies the left list's exports and the file ApplyAsync reads, so
            // both must agree on this path.
            string outputFolderPath = Path.Combine(Util.GetSystemDrive(), "Star", "futurePRNT", "Migration");
            return outputFolderPath;
        }
    }
}
