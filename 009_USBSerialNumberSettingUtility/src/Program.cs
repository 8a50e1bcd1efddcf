using System;
using System.Windows.Forms;
using USBSerialNumberSettingUtility.Properties;

namespace USBSerialNumberSettingUtility
{
    static class Program
    {
        /// <summary>Arguments: the print queue name and its port name.</summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            USBSerialNumberSettingForm form;
            try
            {
                // The form refuses a queue whose driver it has no implementation for.
                form = new USBSerialNumberSettingForm(args[0], args[1]);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Resources.String_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (form.CheckPrinterConnection())
            {
                Application.Run(form);
            }
        }
    }
}
