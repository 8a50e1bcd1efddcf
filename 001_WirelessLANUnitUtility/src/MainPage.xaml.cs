/*
 * Shows the top menu as a list with two entries, easy setup (SetupGuide.xaml) and configuration
 * (ConfigurationPage.xaml), each bound through a MenuListView. Clicking an entry, and loading this
 * page, clears the navigation back stack, so Back cannot return past the menu. Loading also
 * records "MainPage" as the previous page in the shared Application properties.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace WirelessLANUnitUtility
{
	/// <summary>
	/// MainPage.xaml の相互作用ロジック
	/// </summary>
	public partial class MainPage : Page
	{
		private ObservableCollection<MenuListView> _menuList = new ObservableCollection<MenuListView>();

		public MainPage()
		{
			InitializeComponent();

			this._menuList.Add(
				new MenuListView
				{
					Content = (string)this.FindResource("TextBlock_Easy_Setup_Title"),
					PageSource = "SetupGuide.xaml"
				});

			this._menuList.Add(
				new MenuListView
				{
					Content = (string)this.FindResource("TextBlock_Configuration_Title"),
					PageSource = "ConfigurationPage.xaml"
				});

			this.mainMenuListView.ItemsSource = this._menuList;
		}

		private void StackPanel_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// The clicked panel's DataContext is the bound MenuListView entry, which supplies the
			// relative page URI.
			StackPanel stackPanel = (StackPanel)sender;
			MenuListView menuListView = (MenuListView)stackPanel.DataContext;

			while(this.NavigationService.CanGoBack)
			{
				this.NavigationService.RemoveBackEntry();
			}

			this.NavigationService.Navigate(new Uri(menuListView.PageSource, UriKind.Relative));
		}

		private void MainPage_Loaded(object sender, RoutedEventArgs e)
		{
			while (this.NavigationService.CanGoBack)
			{
				this.NavigationService.RemoveBackEntry();
			}
			Application.Current.Properties["PreviousPage"] = "MainPage";
		}

	}

	/// <summary>
	/// Holds one menu entry: the text to show and the relative XAML page URI to open.
	/// </summary>
	internal class MenuListView
	{
		public string Content
		{
			set;
			get;
		}

		public string PageSource
		{
			set;
			get;
		}
	}
}
