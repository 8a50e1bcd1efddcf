using System;
using System.Windows.Forms;

namespace MigrationAssistant
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MigrationForm());
        }
    }
}
