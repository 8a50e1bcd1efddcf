using System.Windows.Forms;

namespace MigrationAssistant
{
    /// <summary>
    /// Shown when the migration form closes: tells the user that the cloud service (SMCS) settings
    /// are set again in the printer's setting utility.
    /// </summary>
    public partial class SMCSGuideMsgbox : Form
    {
        public SMCSGuideMsgbox()
        {
            InitializeComponent();
        }
    }
}
