/*
 * Hosts the application's pages in a NavigationWindow, whose navigation service the pages use to
 * move between them.
 */
using System.Windows;
using System.Windows.Controls;

namespace WirelessLANUnitUtility
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : System.Windows.Navigation.NavigationWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
