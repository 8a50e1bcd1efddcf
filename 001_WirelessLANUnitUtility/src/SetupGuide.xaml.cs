/*
 * Steps through five wiring-guide images in the current UI language. Next advances and, from the
 * last image, navigates to EasySetupPage; Back steps back and, from the first image, clears the
 * history and returns to MainPage. Page_Loaded reads and then resets two application-wide
 * properties that record the previous page and the image to resume at.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;

namespace WirelessLANUnitUtility

{
    /// <summary>
    /// SetupGuide.xaml の相互作用ロジック
    /// </summary>
    public partial class SetupGuide : Page
    {
        /// <summary>
        /// Index of the shown image, 1 to 5, which forms the resource name
        /// MCW10_{imageNum}_{lang}.png.
        /// </summary>
        int imageNum = 1;
        String lang = "en";

        public SetupGuide()
        {
            // lang must be set before the first image URI is built below.
            SelectUILanguage();
            InitializeComponent();

            BitmapImage bitmapImage = new BitmapImage(new Uri(String.Format("pack://application:,,,/Resources/MCW10_1_{0}.png",lang)));
            wiringInstallationImage.Source = bitmapImage;
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            this.backButton.IsEnabled = true;

            // At 5 the last image is already shown, so another click leaves the guide; going from
            // 4 to 5 also relabels the button.
            if (imageNum < 5)
            {
                imageNum++;
                BitmapImage bitmapImage = new BitmapImage(new Uri(String.Format("pack://application:,,,/Resources/MCW10_{0}_{1}.png", imageNum, lang)));
                wiringInstallationImage.Source = bitmapImage;
                
                if (imageNum == 5)
                {
                    nextButton.Content = Properties.Resources.String_WirelessLAN_Setup;
                }
                return;
            }
            else
            {
                // EasySetupPageに遷移
                this.NavigationService.Navigate(new Uri("EasySetupPage.xaml", UriKind.Relative));
            }
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            if (imageNum == 1)
            {
                // Empties the back stack so that MainPage has no guide pages behind it.
                while (NavigationService.CanGoBack)
                {
                    NavigationService.RemoveBackEntry();
                }
                NavigationService.Navigate(new Uri("MainPage.xaml", UriKind.Relative));
                return;
            }
            imageNum--;
            BitmapImage bitmapImage = new BitmapImage(new Uri(String.Format("pack://application:,,,/Resources/MCW10_{0}_{1}.png", imageNum, lang)));
            wiringInstallationImage.Source = bitmapImage;
          
            // Restores the Next label, which was replaced when image 5 was reached.
            nextButton.Content = Properties.Resources.String_Setup_Guide_Next_Button;
        }

        private void SelectUILanguage()
        {
            // Any culture name containing 'ja', such as ja-JP, selects the jp images; all others
            // use en.
            if (System.Globalization.CultureInfo.CurrentCulture.Name.Contains("ja"))
            {
                lang = "jp";
            }
            else
            {
                lang = "en";
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            string prevPage = Application.Current.Properties["PreviousPage"] as string;
            // The unboxing cast needs this key to hold an int before the page loads; a missing key
            // throws.
            imageNum = (int)Application.Current.Properties["EasySetupGuidePageCount"];
            // Setting the index to 4 and simulating Next shows image 5 with the setup label, for
            // example when returning from EasySetupPage.
            if (imageNum == 4 || prevPage == "EasySetupPage")
            {
                imageNum = 4;
                NextButton_Click(null, null);
            }

            Application.Current.Properties["EasySetupGuidePageCount"] = 1;
            Application.Current.Properties["PreviousPage"] = "SetupGuide";
        }
    }
}
