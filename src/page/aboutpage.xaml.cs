/*
 * Shows license text loaded from RTF files in a fixed EULA folder and lets the user switch to a
 * regional variant picked from a drop-down whose items carry the file name. The drop-down is
 * opened either directly or through an overlay button, and the open and close events swap that
 * button with a message. Browser-style navigation commands are swallowed by empty bindings, and
 * the close button returns to the main menu through the shared page control.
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
	/// Interaction logic for AboutPage.xaml
	/// </summary>
	public partial class AboutPage : Page
	{
		/// <summary>
		/// Shared navigator, used here to return to the main menu.
		/// </summary>
		private PageControl page_control_;
		private RxSettings settings_;
		/// <summary>
		/// Drop-down entry: Name is the visible label, and Data is a file name resolved against the
		/// EULA folder by UpdateLicense.
		/// </summary>
		public struct DropDownItemData
		{
			public string Name { get; set; }
			public string Data { get; set; }

			/// <summary>
			/// Gives Name as the entry text wherever the combo box falls back to ToString.
			/// </summary>
			public override string ToString()
			{
				return Name;
			}
		}

		public AboutPage(PageControl page_control, RxSettings settings)
		{
			InitializeComponent();
			page_control_ = page_control;
			settings_ = settings;
			// Default license shown before any region is chosen.
			UpdateLicense("license.rtf");

			EULADropDown.ItemsSource = new ArrayList {
				new DropDownItemData { Name = "United States", Data = "license_north_america.rtf" },
				new DropDownItemData { Name = "Canada (English)", Data = "license_en_canada.rtf" },
				new DropDownItemData { Name = "Canada (Français)",Data = "license_fr_canada.rtf" },
				new DropDownItemData { Name = "Other countries or regions", Data = "license_others.rtf" }
			};

			// An Executed handler on these bindings marks the commands handled, so back, forward,
			// refresh and paging keys cannot navigate the hosting frame away from this page.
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

		/// <summary>
		/// Builds the path from the fixed folder plus filename; when the file does not exist, the
		/// previously shown text is left as it is.
		/// </summary>
		private void UpdateLicense(string filename)
		{
			string licencePath = "C:\\Rx-Server\\EULA\\" + filename;
			if (System.IO.File.Exists(licencePath))
			{
				using (System.IO.FileStream fs = new System.IO.FileStream(licencePath, System.IO.FileMode.Open))
				{
					// 表示位置の先頭合わせ
					EULALabel.ScrollToHome();
					// 表示位置の変更忘れの為にクリア
					EULALabel.Document.Blocks.Clear();
					// The blocks were cleared just above, so loading into the selection replaces
					// the whole document with the file's RTF content.
					EULALabel.Selection.Load(fs, DataFormats.Rtf);
				}
			}
		}

		private void CloseButtonClick(object sender, RoutedEventArgs e)
		{
			// The page control is passed as the single navigation parameter.
			object[] param = { page_control_ };
			page_control_.PageMove(PageId.MAIN_MENU, param);
		}

		private void EULADropDown_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// SelectedItem is null when the selection is cleared, and that case is ignored.
			if (((ComboBox)sender).SelectedItem != null)
			{
				// The cast relies on the items list holding only DropDownItemData, as built in the
				// constructor.
				UpdateLicense(((DropDownItemData)((ComboBox)sender).SelectedItem).Data);
			}
		}

		private void EULADropDown_DropDownOpened(object sender, EventArgs e)
		{
			// While the list is open, the message takes the place of the overlay button.
			ComboBoxMessage.Visibility = System.Windows.Visibility.Visible;
			ComboBoxButton.Visibility = System.Windows.Visibility.Hidden;
		}

		private void EULADropDown_DropDownClosed(object sender, EventArgs e)
		{
			ComboBoxMessage.Visibility = System.Windows.Visibility.Hidden;
			ComboBoxButton.Visibility = System.Windows.Visibility.Visible;
		}

		/// <summary>
		/// Opening the drop-down from code also raises DropDownOpened, which hides this button.
		/// </summary>
		private void ComboBoxButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			EULADropDown.IsDropDownOpen = true;
		}
	}
}
