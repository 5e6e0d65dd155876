/*
 * Shows the same regional license viewer as the about page and gates acceptance behind a fixed
 * order. The agree checkbox unlocks only once a region is selected, and the Accept button unlocks
 * only while that checkbox is ticked. Accepting stores the last-access time of the tool's file in
 * user settings and moves to the main menu, while declining closes the whole window. Navigation
 * commands are swallowed so the page cannot be left any other way.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using InitializationTool.src.control;

namespace InitializationTool.src.page
{
	/// <summary>
	/// AgreementPage.xaml の相互作用ロジック
	/// </summary>
	public partial class AgreementPage : Page
	{
		/// <summary>
		/// Shared navigator, used to reach the main menu after acceptance.
		/// </summary>
		private PageControl page_control_;
		private RxSettings settings_;
		/// <summary>
		/// Drop-down entry: Name is shown, and Data is the RTF file name passed to UpdateLicense.
		/// </summary>
		public struct DropDownItemData
		{
			public string Name { get; set; }
			public string Data { get; set; }

			public override string ToString()
			{
				return Name;
			}
		}

		public AgreementPage(PageControl page_control, RxSettings settings)
		{
			InitializeComponent();
			page_control_ = page_control;
			settings_ = settings;
			// Accept Button
			AcceptButton.IsEnabled = false;
			// Hit testing is turned off together with IsEnabled, and AgreeCheckBox_Click turns
			// both back on as a pair.
			AcceptButton.IsHitTestVisible = false;
			// Agree Checkbox
			AgreeCheckBox.IsEnabled = false;
			// Stays locked until EULADropDown_SelectionChanged sees a region selected, so a user
			// cannot agree before choosing one.
			AgreeCheckBox.IsHitTestVisible = false;
			// License Text
			UpdateLicense("license.rtf");

			EULADropDown.ItemsSource = new ArrayList {
				new DropDownItemData { Name = "United States", Data = "license_north_america.rtf" },
				new DropDownItemData { Name = "Canada (English)", Data = "license_en_canada.rtf" },
				new DropDownItemData { Name = "Canada (Français)",Data = "license_fr_canada.rtf" },
				new DropDownItemData { Name = "Other countries or regions", Data = "license_others.rtf" }
			};

			// Empty handlers mark these commands handled, so the frame cannot be navigated back or
			// refreshed past the agreement.
			this.CommandBindings.Add(new CommandBinding(
				NavigationCommands.Refresh, DoNothing));
			this.CommandBindings.Add(new CommandBinding(
				NavigationCommands.BrowseBack, DoNothing));
			this.CommandBindings.Add(new CommandBinding(
				NavigationCommands.BrowseForward, DoNothing));
			this.CommandBindings.Add(new CommandBinding(
				NavigationCommands.NextPage, DoNothing));
			this.CommandBindings.Add(new CommandBinding(
				NavigationCommands.PreviousPage, DoNothing));
		}

		private void DoNothing(object sender, ExecutedRoutedEventArgs e)
		{
		}

		private void UpdateLicense(string filename)
		{
			// A missing file leaves the currently shown text unchanged.
			string licencePath = "C:\\Rx-Server\\EULA\\" + filename;
			if (System.IO.File.Exists(licencePath))
			{
				using (System.IO.FileStream fs = new System.IO.FileStream(licencePath, System.IO.FileMode.Open))
				{
					// 表示位置の先頭合わせ
					EULALabel.ScrollToHome();
					// 表示位置の変更忘れの為にクリア
					EULALabel.Document.Blocks.Clear();
					// Replaces the cleared document with the file's RTF content.
					EULALabel.Selection.Load(fs, DataFormats.Rtf);
				}
			}
		}

		/// <summary>
		/// Records acceptance before navigating, so the stored timestamp is saved even though the
		/// page is then left.
		/// </summary>
		private void AcceptButtonClick(object sender, RoutedEventArgs e)
		{
			// Uses the last-access time of the file at the resources path, formatted with
			// DateTime.ToString under the current culture.
			string iniTime = GetInitToolAccessTime();
			InitializationTool.Properties.Settings.Default.InitToolAccessTime = iniTime;
			// Save persists the user settings, so the value survives a restart.
			InitializationTool.Properties.Settings.Default.Save();
			object[] param = { page_control_ };
			page_control_.PageMove(PageId.MAIN_MENU, param);
		}

		private void DeclineButtonClick(object sender, RoutedEventArgs e)
		{
			// Declining closes the hosting window instead of navigating.
			Window.GetWindow(this).Close();
		}

		private void AgreeCheckBox_Click(object sender, RoutedEventArgs e)
		{
			bool isEnable;
			// IsChecked is bool?, so both false and null leave the button disabled.
			if (AgreeCheckBox.IsChecked == true)
			{
				isEnable = true;
			}
			else
			{
				isEnable = false;
			}
			// Enabled state and hit testing are kept equal.
			AcceptButton.IsEnabled = isEnable;
			AcceptButton.IsHitTestVisible = isEnable;
		}

		/// <summary>
		/// Returns a culture-formatted string rather than a DateTime, and AcceptButtonClick stores
		/// it as is.
		/// </summary>
		private string GetInitToolAccessTime()
		{
			var fileinfo = new System.IO.FileInfo(InitializationTool.Properties.Resources.kInitToolPath);
			return fileinfo.LastAccessTime.ToString();
		}

		private void EULADropDown_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (((ComboBox)sender).SelectedItem != null)
			{
				// Nothing on this page disables the checkbox again after the first selection.
				AgreeCheckBox.IsEnabled = true;
				AgreeCheckBox.IsHitTestVisible = true;
				// The cast relies on the items being DropDownItemData, as set in the constructor.
				UpdateLicense(((DropDownItemData)((ComboBox)sender).SelectedItem).Data);
			}
		}

		private void EULADropDown_DropDownOpened(object sender, EventArgs e)
		{
			// The message replaces the overlay button while the list is open.
			ComboBoxMessage.Visibility = System.Windows.Visibility.Visible;
			ComboBoxButton.Visibility = System.Windows.Visibility.Hidden;
		}

		private void EULADropDown_DropDownClosed(object sender, EventArgs e)
		{
			ComboBoxMessage.Visibility = System.Windows.Visibility.Hidden;
			ComboBoxButton.Visibility = System.Windows.Visibility.Visible;
		}

		private void ComboBoxButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Opening from code raises DropDownOpened, which hides this button.
			EULADropDown.IsDropDownOpen = true;
		}
	}
}
