using System;
using System.Windows.Forms;

namespace USBSerialNumberSettingUtility
{
    static class Program
    {
        /// <summary>Arguments: the print queue name and its port name.</summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            USBSerialNumberSettingForm form = new USBSerialNumberSettingForm(args[0], args[1]);
            if (form.CheckPrinterConnection())
            {
                Application.Run(form);
            }
        }
    }
}
