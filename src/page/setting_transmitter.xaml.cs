/*
 * Edits the transmitter connection settings (CCM address, port, user name and password) held in
 * the shared RxSettings. Fields are filled from the settings when the page is built and again each
 * time it loads. Back saves the entries without checking them, while Next validates them first and
 * saves only if they pass. The password lives in two controls, a masked PasswordBox and a plain
 * TextBox: the ShowPassword checkbox swaps them, copies the text across on each toggle, and
 * getInputPassword reads whichever one is in use. Placeholder labels appear while the user name or
 * password is empty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using InitializationTool.src.control;
using InitializationTool.src.command;
using InitializationTool.src.logger;
using System.Net;
using System.Net.Sockets;

namespace InitializationTool.src.page
{
	/// <summary>
	/// setting_transmitter.xaml の相互作用ロジック
	/// </summary>
	public partial class SettingTXPage : Page
	{
		private PageControl page_control_;
		/// <summary>
		/// Shared settings object: read in InitText and written on Back and Next.
		/// </summary>
		private RxSettings settings_;

		public SettingTXPage(PageControl page_control, RxSettings settings)
		{
			InitializeComponent();
			page_control_ = page_control;
			settings_ = settings;
			InitText();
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
		/// Reloading on each Loaded makes values saved before leaving reappear when the user
		/// navigates back.
		/// </summary>
		private void Page_Loaded(object sender, RoutedEventArgs e)
		{
			InitText();
		}

		private void InitText()
		{
			CCMAddressTextbox.Text = settings_.TX_CCMAddress;
			CCMPortTextbox.Text = settings_.TX_CCMPort;
			UserNameTextbox.Text = settings_.TX_UserName;
			PasswordBox.Password = settings_.TX_Password;
			// Both password controls get the same value, so either one can be shown.
			PlainPasswordBox.Text = settings_.TX_Password;
			updateUserNameView();
			// Assumes TX_Password is not null.
			updatePasswordView(settings_.TX_Password.Length);
		}

		private void updateUserNameView()
		{
			// The label acts as a placeholder hint while the box is empty.
			if (UserNameTextbox.Text.Length == 0)
			{
				UserNameLabel.Visibility = Visibility.Visible;
			}
			else
			{
				UserNameLabel.Visibility = Visibility.Collapsed;
			}
		}

		/// <summary>
		/// length comes from whichever password control raised the change.
		/// </summary>
		private void updatePasswordView(int length)
		{
			if (length == 0)
			{
				PasswordLabel.Visibility = Visibility.Visible;
			}
			else
			{
				PasswordLabel.Visibility = Visibility.Collapsed;
			}

			// Also shows the plain or the masked control according to the checkbox.
			if (true == ShowPassword.IsChecked)
			{
				PlainPasswordBox.Visibility = Visibility.Visible;
				PasswordBox.Visibility = Visibility.Collapsed;
			}
			else
			{
				PlainPasswordBox.Visibility = Visibility.Collapsed;
				PasswordBox.Visibility = Visibility.Visible;
			}
		}

		private string getInputPassword()
		{
			// Reads the control currently in use, since only that one holds the latest edits.
			if (true == ShowPassword.IsChecked)
			{
				return PlainPasswordBox.Text;
			}
			return PasswordBox.Password;
		}

		/// <summary>
		/// Calls PasswordBox's non-public Select(start, length) through reflection to place the
		/// caret; for example, (box, 5, 0) puts the caret after the fifth character.
		/// </summary>
		private void SetSelection(System.Windows.Controls.PasswordBox passwordBox, int start, int length) {
			passwordBox.GetType().GetMethod("Select", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(passwordBox, new object[] { start, length });
		}

		private bool checkInput()
		{
			bool status = true;
			// Authentication checks are skipped when the CCM checks fail, so at most one error
			// dialog appears.
			status = checkCCMSettingInput();
			if (false == status)
			{
				return status;
			}
			status = checkAuthenticationInput();
			return status;
		}

		private bool checkCCMSettingInput()
		{
			// CCM Address
			try
			{
				// Classifies the text. Empty or malformed input yields a type outside the handled
				// cases and reaches the default branch.
				UriHostNameType nametype = Uri.CheckHostName(CCMAddressTextbox.Text);

				Logger.Debug(string.Format("hostname type: {0}", nametype));

				switch (nametype)
				{
				case UriHostNameType.Dns:
					// A name that cannot be resolved throws here and lands in the catch below.
					var hostEntry = Dns.GetHostAddresses(CCMAddressTextbox.Text);
					break;

				case UriHostNameType.IPv4:
				case UriHostNameType.IPv6:
					IPAddress retIp = null;
					if (false == IPAddress.TryParse(CCMAddressTextbox.Text, out retIp))
					{
						throw new FormatException();
					}
					// The all-zero IPv4 address parses correctly but is still rejected.
					if (CCMAddressTextbox.Text == "0.0.0.0")
					{
						throw new FormatException();
					}
					break;
				default:
					throw new FormatException();
				}
			}
			catch (Exception e)
			{
				// Every failure in this block ends here, with the exception text appended to the
				// dialog.
				showErrorDialog(string.Format("Could not resolve hostname. Please check CCM Address(2).\n{0}", e.Message));
				Logger.Warn(string.Format("Could not resolve hostname. Please check CCM Address(2). msg: {0}", e.Message));
				return false;
			}

			// CCM PORT
			{
				int ccm_port_number = 0;
				try
				{
					// Non-numeric text such as "80a" fails here.
					if (false == Int32.TryParse(CCMPortTextbox.Text, out ccm_port_number))
					{
						throw new FormatException();
					}
					// Accepts 1 to 65535: "0" and "70000" fail, and "8080" passes.
					if ((ccm_port_number <= 0) || (ccm_port_number > 65535))
					{
						throw new FormatException();
					}
				}
				catch (Exception e)
				{
					showErrorDialog(string.Format("CCM port value is invalid. Please check CCM Port(2).\n{0}", e.Message));
					Logger.Warn(string.Format("CCM port value is invalid. Please check CCM Port(2). msg: {0}", e.Message));
					return false;
				}
			}

			return true;
		}

		private bool checkAuthenticationInput()
		{
			// username
			if ((UserNameTextbox.Text.Length < 1) || (UserNameTextbox.Text.Length > 128))
			{
				showErrorDialog(string.Format("Username(2) is too short or too long. Please check Username(2).\n"));
				Logger.Warn(string.Format("Username(2) is too short or too long. Please check Username(2)."));
				return false;
			}
			// Matches any character outside 0x21–0x7E, so a space, tab or non-ASCII letter is
			// rejected; for example, "admin user" fails on its space.
			const string pattern = @"[^\x21-\x7E]";
			System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(pattern);
			var username_match = r.Match(UserNameTextbox.Text);
			if (true == username_match.Success)
			{
				showErrorDialog(string.Format("Username(2) contains invalid characters. Please check Username(2).\n"));
				Logger.Warn(string.Format("Username(2) contains invalid characters. Please check Username(2)."));
				return false;
			}
			// password
			var password = getInputPassword();
			// Password length must be 8 to 255 characters, counted on the control in use.
			if ((password.Length < 8) || (password.Length > 255))
			{
				showErrorDialog(string.Format("Password(2) is too short or too long. Please check Password(2).\n"));
				Logger.Warn(string.Format("Password(2) is too short or too long. Please check Password(2)."));
				return false;
			}
			// The same character rule as for the user name is applied.
			var password_match = r.Match(password);
			if (true == password_match.Success)
			{
				showErrorDialog(string.Format("Password(2) contains invalid characters. Please check Password(2).\n"));
				Logger.Warn(string.Format("Password(2) contains invalid characters. Please check Password(2)."));
				return false;
			}

			return true;
		}

		private void showErrorDialog(string msg)
		{
			MessageBox.Show(msg, "Input Error", MessageBoxButton.OK);
		}

		private void BackButtonClick(object sender, RoutedEventArgs e)
		{
			// Back stores the entries unvalidated, so partly edited values are kept when the user
			// returns.
			settings_.TX_CCMAddress = CCMAddressTextbox.Text;
			settings_.TX_CCMPort = CCMPortTextbox.Text;
			settings_.TX_UserName = UserNameTextbox.Text;
			// セキュアストリング戻すとバグるので
			settings_.TX_Password = getInputPassword();
			object[] param = { page_control_ };
			page_control_.PageMove(PageId.SETTING_SDI, param);
			// Unticking after leaving raises ShowPassword_Unchecked, which copies the plain text
			// into the masked box, so the next visit starts masked.
			ShowPassword.IsChecked = false;
		}

		private void NextButtonClick(object sender, RoutedEventArgs e)
		{
			// Invalid input keeps the user on the page, and the error dialog has already been
			// shown.
			if (false == checkInput())
			{
				return;
			}
			settings_.TX_CCMAddress = CCMAddressTextbox.Text;
			settings_.TX_CCMPort = CCMPortTextbox.Text;
			settings_.TX_UserName = UserNameTextbox.Text;
			// セキュアストリング戻すとバグるので
			settings_.TX_Password = getInputPassword();
			object[] param = { page_control_ };
			page_control_.PageMove(PageId.SETTING_INTERCOM, param);
			ShowPassword.IsChecked = false;
		}

		private void UserNameTextbox_TextChanged(object sender, TextChangedEventArgs e)
		{
			updateUserNameView();
		}

		private void PlainPasswordBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			updatePasswordView(PlainPasswordBox.Text.Length);
		}

		private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
		{
			updatePasswordView(PasswordBox.Password.Length);
		}

		private void ShowPassword_Checked(object sender, RoutedEventArgs e)
		{
			// Copies the masked value across before showing the plain box, then puts the caret at
			// its end.
			PlainPasswordBox.Text = PasswordBox.Password;
			updatePasswordView(PlainPasswordBox.Text.Length);
			PlainPasswordBox.Focus();
			PlainPasswordBox.SelectionStart = PlainPasswordBox.Text.Length;
		}

		private void ShowPassword_Unchecked(object sender, RoutedEventArgs e)
		{
			// Copies the plain text back before masking, and SetSelection puts the caret after the
			// last character.
			PasswordBox.Password = PlainPasswordBox.Text;
			updatePasswordView(PasswordBox.Password.Length);
			PasswordBox.Focus();
			SetSelection(PasswordBox, PlainPasswordBox.Text.Length, 0);
		}
	}
}
