/*
 * A WPF page where the user enters a CCM connection: an address chosen from a history list or
 * typed, a port, a user name and a password, which can be shown or masked. Values are read from
 * the shared RxSettings object when the page is built and again on each load. Picking a history
 * entry overwrites all four fields. The Back button writes the fields to the settings without
 * checks and returns to the main menu. The Next button writes them only after the address, port
 * and credentials are validated, then moves on to the SDI settings page.
 */
using System;
using System.Text.RegularExpressions;
using System.Net;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

using InitializationTool.src.control;
using InitializationTool.src.logger;

namespace InitializationTool.src.page
{
    /// <summary>
    /// CCM通信設定ページの実装
    /// </summary>
    public partial class SettingCCMPage : Page
    {
        // ページ制御管理
        private PageControl page_control_;
        // 接続情報
        private RxSettings settings_;

        /// <summary>
        /// CCM通信設定ページの実装
        /// </summary>
        /// <param name="page_control">ページ制御</param>
        /// <param name="settings">レシーバーの設定項目</param>
        public SettingCCMPage(PageControl page_control, RxSettings settings)
        {
            InitializeComponent();
            this.page_control_ = page_control;
            this.settings_ = settings;
            // Binding the combo box to the history list supplies its items; selecting one fires
            // CCMAddressComboBox_SelectionChanged, which overwrites every field.
            CCMAddressComboBox.DataContext = settings.SettingHistory;
            // Fills the fields from settings_ at once, so values are shown before Page_Loaded
            // runs.
            InitText();

            // When the effects of the effect display of the control operating in this page is not suppressed
            // Restart of software may occur with a particular device.
            this.CommandBindings.Add(new CommandBinding(NavigationCommands.Refresh, this.DoNothing));
            // Navigation commands are bound to an empty handler, so keyboard or mouse gestures for
            // back, forward, next and previous are taken by the page instead of moving the frame;
            // page changes happen only through the Back and Next buttons.
            this.CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseBack, this.DoNothing));
            this.CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseForward, this.DoNothing));
            this.CommandBindings.Add(new CommandBinding(NavigationCommands.NextPage, this.DoNothing));
            this.CommandBindings.Add(new CommandBinding(NavigationCommands.PreviousPage, this.DoNothing));
        }

        /// <summary>
        /// 何もしない
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DoNothing(object sender, ExecutedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// ページ表示
        /// </summary>
        /// <param name="sender">イベントレシーバ(This argument is ignored.)</param>
        /// <param name="e">イベント発生時の状態(This argument is ignored.)</param>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The history is refreshed before an item is selected, so the search below runs over
            // the current list.
            settings_.UpdateSettingHistory();
            // Reading settings_ again on every load restores values saved by BackButtonClick when
            // the page is shown again.
            InitText();
            // With no saved address, the first history entry is selected, and its SelectionChanged
            // handler fills the fields in place of the empty text.
            if (settings_.RX_CCMAddress == "")
            {
                // 初期化ではないとき(編集) / 初期化中かつ接続情報の初期値を選択してた(初期化)
                // 先頭要素を選択することで、TextboxにもYAMLの値が入る
                this.CCMAddressComboBox.SelectedIndex = 0;
                return;
            }
            // The first entry whose Name equals the saved address is selected; if none matches,
            // nothing is selected and the text set by InitText stays.
            for (int i = 0; i < settings_.SettingHistory.Count; i++)
            {
                // YAMLファイルから取得したデバイス名に対応するインデックスを取得
                if (settings_.SettingHistory[i].Name == settings_.RX_CCMAddress)
                {
                    // SelectionChangedが呼ばれる
                    this.CCMAddressComboBox.SelectedIndex = i;
                    break;
                }
            }
        }

        /// <summary>
        /// 表示文字初期化
        /// </summary>
        private void InitText()
        {
            // Both password controls get the same value, so the ShowPassword toggle can show
            // either without losing the text.
            this.CCMAddressComboBox.Text = settings_.RX_CCMAddress;
            this.CCMPortTextbox.Text = settings_.RX_CCMPort;
            this.UserNameTextbox.Text = settings_.RX_UserName;
            this.PasswordBox.Password = settings_.RX_Password;
            this.PlainPasswordBox.Text = settings_.RX_Password;
            // The placeholder labels and password controls depend on the text just assigned, so
            // these run after the assignments.
            updateUserNameView();
            updatePasswordView(settings_.RX_Password.Length);
        }

        /// <summary>
        /// User Name表示更新
        /// </summary>
        private void updateUserNameView()
        {
            // The label shows only while the box is empty: "" gives Visible and "admin" gives
            // Collapsed.
            if (0 == this.UserNameTextbox.Text.Length) {
                this.UserNameLabel.Visibility = Visibility.Visible;
            }
            else {
                this.UserNameLabel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Password表示更新
        /// </summary>
        private void updatePasswordView(int length)
        {
            // The caller passes the length because the text comes either from PasswordBox.Password
            // or from PlainPasswordBox.Text.
            if (0 == length) {
                this.PasswordLabel.Visibility = Visibility.Visible;
            }
            else {
                this.PasswordLabel.Visibility = Visibility.Collapsed;
            }

            // IsChecked is a nullable bool; comparing it with true treats null like unchecked, and
            // exactly one of the two boxes ends up visible.
            if (true == this.ShowPassword.IsChecked) {
                this.PlainPasswordBox.Visibility = Visibility.Visible;
                this.PasswordBox.Visibility = Visibility.Collapsed;
            }
            else {
                this.PlainPasswordBox.Visibility = Visibility.Collapsed;
                this.PasswordBox.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 入力文字列を取得
        /// パスワード表示時はPlainPasswordBoxで入力した文字列を取得
        /// それ以外はPasswordBoxで入力した文字列を取得
        /// </summary>
        /// <returns>入力文字列</returns>
        private String getInputPassword()
        {
            // Reads whichever box is visible; the hidden one can hold older text, because the two
            // boxes are synced only when the toggle changes.
            if (true == this.ShowPassword.IsChecked) {
                return this.PlainPasswordBox.Text;
            }
            return this.PasswordBox.Password;
        }

        /// <summary>
        /// Passwordの選択範囲を変更
        /// </summary>
        /// <param name="passwordBox">対象パスワード文字列</param>
        /// <param name="start">開始位置</param>
        /// <param name="length">文字数</param>
        /// <remarks>
        ///   PasswordBoxはSelectメソッドは非公開で直接アクセスできないため
        ///   Reflectionを使用して呼び出している
        /// </remarks>
        private void SetSelection(PasswordBox passwordBox, int start, int length)
        {
            // Calls the non-public instance method Select(start, length) through reflection; a
            // length of 0 places the caret at start without selecting any text.
            passwordBox.GetType()
                .GetMethod("Select", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(passwordBox, new object[] { start, length });
        }

        /// <summary>
        /// 入力チェック
        /// </summary>
        /// <returns>結果</returns>
        private Boolean checkInput()
        {
            // CCM設定のチェック
            Boolean ret = true;
            // Authentication is checked only if the address and port pass, so each click shows at
            // most one error dialog.
            ret = checkCCMSettingInput();
            if (false == ret) { 
                return ret;
            }

            // 認証のチェック
            ret = checkAuthenticationInput();

            return ret;
        }

        /// <summary>
        /// CCM設定のチェック
        /// </summary>
        /// <returns>結果</returns>
        private Boolean checkCCMSettingInput()
        {
            // CCM Addressのチェック
            try {
                UriHostNameType hostname = Uri.CheckHostName(this.CCMAddressComboBox.Text);
                Logger.Debug(string.Format("hostname type: {0}", hostname));
                switch (hostname) {
                    // A failed lookup throws and lands in the catch below; the resolved addresses
                    // are not kept.
                    case UriHostNameType.Dns:
                        // 名前解決のみ確認する。
                        // Networkが不調な場合も入力にミスがなくてもエラーになってしまう。
                        Dns.GetHostAddresses(this.CCMAddressComboBox.Text);
                        // Ping反応はダメ。RXでは名前解決を行って問題無い場合正常に終了
                        // (Most RX model respond to ping, but some don't.)
                        break;

                    case UriHostNameType.IPv4:
                    case UriHostNameType.IPv6:
                        IPAddress address;
                        // A parse failure becomes a FormatException, so every address error ends
                        // in the same catch block and dialog.
                        if (IPAddress.TryParse(this.CCMAddressComboBox.Text, out address) == false) {
                            throw new FormatException();
                        }
                        // IPアドレス有効性。有効値か確認。
                        // 特定の値もエラー
                        if (this.CCMAddressComboBox.Text == "0.0.0.0") {
                            // The unspecified address parses but is still rejected.
                            throw new FormatException();
                        }
                        break;

                    default:
                        // Unknown and Basic host types are rejected.
                        throw new FormatException();
                }
            }
            catch (Exception ex) {
                // ex.Message is appended, so the dialog shows the resolver's reason, or the
                // generic FormatException text when the syntax is wrong.
                showErrorDialog(string.Format("Could not resolve hostname. Please check CCM Address.\n{0}", ex.Message));
                Logger.Warn(string.Format("Could not resolve hostname. Please check CCM Address. msg: {0}", ex.Message));
                return false;
            }

            // CCM Portのチェック
            try {
                Int32 port = 0;
                // Non-numeric text, or a number beyond Int32, fails the parse; "8080" passes,
                // while "0" and "65536" fail the range check, so ports 1 to 65535 are accepted.
                if (Int32.TryParse(this.CCMPortTextbox.Text, out port) == false) {
                    throw new FormatException();
                }
                if (0 >= port || 65535 < port) {
                    throw new FormatException();
                }
            }
            catch (Exception ex) {
                showErrorDialog(string.Format("CCM port value is invalid. Please check CCM Port.\n{0}", ex.Message));
                Logger.Warn(string.Format("CCM port value is invalid. Please check CCM Port. msg: {0}", ex.Message));
                return false;
            }

            return true;
        }

        /// <summary>
        /// 認証のチェック
        /// </summary>
        /// <returns>結果</returns>
        private Boolean checkAuthenticationInput()
        {
            // User Nameのチェック
            if (1 > this.UserNameTextbox.Text.Length || 128 < this.UserNameTextbox.Text.Length) {
                // 仕様では1-128文字
                showErrorDialog(string.Format("Username is too short or too long. Please check Username.\n"));
                // Length is counted in UTF-16 characters: an empty name or one of 129 characters
                // is rejected.
                Logger.Warn(string.Format("Username is too short or too long. Please check Username."));
                return false;
            }

            // 禁止文字: 0x21-0x7E以外の文字
            Regex regex = new Regex(@"[^\x21-\x7E]");
            // The pattern matches any character outside printable ASCII 0x21-0x7E, so "user name"
            // fails because of its space, while "user_name" passes.
            if (regex.Match(this.UserNameTextbox.Text).Success) {
                showErrorDialog(string.Format("Username contains invalid characters. Please check Username.\n"));
                Logger.Warn(string.Format("Username contains invalid characters. Please check Username."));
                return false;
            }

            // Passwordのチェック
            var passwordStr = getInputPassword();
            // The password is read from the visible box; 7 characters are rejected and 8 are
            // accepted.
            if (8 > passwordStr.Length || 255 < passwordStr.Length) {
                // 仕様では8-255
                showErrorDialog(string.Format("Password is too short or too long. Please check Password.\n"));
                Logger.Warn(string.Format("Password is too short or too long. Please check Password."));
                return false;
            }

            // The same character rule as for the user name applies to the password.
            if (regex.Match(passwordStr).Success) {
                showErrorDialog(string.Format("Password contains invalid characters. Please check Password.\n"));
                Logger.Warn(string.Format("Password contains invalid characters. Please check Password."));
                return false;
            }
            return true;
        }

        //エラーメッセージダイアログの表示
        private void showErrorDialog(String msg)
        {
            // The dialog is modal, so the calling check returns false only after the user closes
            // it.
            System.Windows.MessageBox.Show(msg, "Input Error", MessageBoxButton.OK);
        }

        /// <summary>
        /// バックボタン押下
        /// </summary>
        /// <param name="sender">発生源</param>
        /// <param name="e">イベント発生時の状態</param>
        private void BackButtonClick(object sender, RoutedEventArgs e)
        {
            // Back saves the current fields without validation, so unfinished input is restored by
            // Page_Loaded when this page is shown again.
            settings_.RX_CCMAddress = CCMAddressComboBox.Text;
            settings_.RX_CCMPort = CCMPortTextbox.Text;
            settings_.RX_UserName = UserNameTextbox.Text;
            settings_.RX_Password = getInputPassword();
            // page_control_ is passed as the only argument to the target page.
            Object[] args = { page_control_ };
            page_control_.PageMove(PageId.MAIN_MENU, args);
            // Unchecking after the move fires ShowPassword_Unchecked, which copies the plain text
            // into PasswordBox, so the page returns masked; settings_ already holds the password.
            this.ShowPassword.IsChecked = false;
        }

        /// <summary>
        /// 次へボタン押下
        /// </summary>
        /// <param name="sender">発生源</param>
        /// <param name="e">イベント発生時の状態</param>
        private void NextButtonClick(object sender, RoutedEventArgs e)
        {
            // Nothing is saved and no navigation happens unless every check passes; the error
            // dialog has already been shown.
            if (this.checkInput() == false) {
                return;
            }

            settings_.RX_CCMAddress = CCMAddressComboBox.Text;
            settings_.RX_CCMPort = CCMPortTextbox.Text;
            settings_.RX_UserName = UserNameTextbox.Text;
            settings_.RX_Password = getInputPassword();
            Object[] args = { page_control_ };
            // The validated values go on to the SDI settings page.
            page_control_.PageMove(PageId.SETTING_SDI, args);
            this.ShowPassword.IsChecked = false;
        }

        //入力文字列が変更されたとき、ラベルの表示処理を行う
        private void UserNameTextbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            updateUserNameView();
        }

        //入力文字列が変更されたとき、ラベルの表示処理を行う
        private void PlainPasswordBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            updatePasswordView(this.PlainPasswordBox.Text.Length);
        }

        //入力文字列が変更されたとき、ラベルの表示処理を行う
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            updatePasswordView(this.PasswordBox.Password.Length);
        }

        //パスワード表示切替
        private void ShowPassword_Checked(object sender, RoutedEventArgs e)
        {
            // Typing in PasswordBox is not mirrored while the box is unchecked, so its text is
            // copied before the plain box is shown.
            this.PlainPasswordBox.Text = this.PasswordBox.Password;
            updatePasswordView(this.PlainPasswordBox.Text.Length);
            this.PlainPasswordBox.Focus();
            // Focusing first and then setting SelectionStart to the text length puts the caret
            // after the last character.
            this.PlainPasswordBox.SelectionStart = this.PlainPasswordBox.Text.Length;
        }

        //パスワード表示切替
        private void ShowPassword_Unchecked(object sender, RoutedEventArgs e)
        {
            // The reverse copy keeps text typed in the plain box when the view switches back to
            // masked.
            this.PasswordBox.Password = this.PlainPasswordBox.Text;
            updatePasswordView(this.PasswordBox.Password.Length);
            this.PasswordBox.Focus();
            // PasswordBox exposes no caret position, so the reflection helper puts the caret at
            // the end; the plain text was just copied, so both lengths match.
            SetSelection(this.PasswordBox, this.PlainPasswordBox.Text.Length, 0);
        }

        //接続先IPコンボボックス変更
        private void CCMAddressComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when the selection is cleared, and the fields are then kept as
            // they are.
            WSettingHistory setting =(WSettingHistory)CCMAddressComboBox.SelectedItem;
            if (setting != null) {
                //YAMLファイルの値が入る
                this.CCMAddressComboBox.Text = setting.streaming_receiver_settings.ccm_address;
                // The stored receiver settings overwrite all user edits, the password included.
                this.CCMPortTextbox.Text = setting.streaming_receiver_settings.ccm_port;
                this.UserNameTextbox.Text = setting.streaming_receiver_settings.ccm_user_name;
                this.PlainPasswordBox.Text = setting.streaming_receiver_settings.ccm_key;
                this.PasswordBox.Password = setting.streaming_receiver_settings.ccm_key;
                // Returns to the masked view; if the toggle was checked, Unchecked copies ccm_key
                // from the plain box into PasswordBox, which already holds the same value.
                this.ShowPassword.IsChecked = false;
            }
        }
    }
}
