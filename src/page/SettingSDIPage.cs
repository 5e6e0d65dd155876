/*
 * Page where the user picks the SDI input/output mode and can choose a logo image. The constructor
 * and Page_Loaded fill the controls from the shared RxSettings. The list of modes depends on
 * whether P2P is used and on the model name reported by HkpcControl. The Back button writes the
 * current choices back without checking them. The Next button checks the logo file only when its
 * checkbox is ticked, then stores the settings and moves to the intercom page or the TX page
 * depending on the chosen mode.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using InitializationTool.src.control;
using InitializationTool.src.logger;


namespace InitializationTool.src.page
{
	/// <summary>
	/// setting_sdi.xaml の相互作用ロジック
	/// </summary>
	public partial class SettingSDIPage : Page
	{
		private PageControl page_control_;
		private RxSettings settings_;
		/// <summary>
		/// Gray brush used when the mode combo box is locked to its single entry.
		/// </summary>
		static readonly Brush disable_color = new SolidColorBrush(Color.FromArgb(255, 153, 153, 153));
		/// <summary>
		/// Display names for the combo box entries, while the matching Ids come from RxSettings
		/// constants.
		/// </summary>
		const string two_output = "Use both SDI 1/2 connectors and SDI 3/4 connectors as outputs";
		const string one_input_one_output = "1-stream to output SDI-3/4 pair, and input from SDI-1 and output 1-stream";
		const string two_input_one_output = "1-stream to output SDI-3/4 pair, and input from SDI-1/2 and output 2-streams";
		const string two_input_one_output_sg = "1-stream to output SDI-3/4 pair, and output color bars to 2-streams";
		const string one_input_one_output_sg = "1-stream to output SDI-3/4 pair, and output color bars to 1-streams";

		public SettingSDIPage(PageControl page_control, RxSettings settings)
		{
			InitializeComponent();
			this.page_control_ = page_control;
			this.settings_ = settings;
			this.InitText();

			// These navigation commands are bound to a no-op handler, so the frame's own back,
			// forward and refresh actions do nothing on this page.
			this.CommandBindings.Add(new CommandBinding(NavigationCommands.Refresh, DoNothing));
			this.CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseBack, DoNothing));
			this.CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseForward, DoNothing));
			this.CommandBindings.Add(new CommandBinding(NavigationCommands.NextPage, DoNothing));
			this.CommandBindings.Add(new CommandBinding(NavigationCommands.PreviousPage, DoNothing));
        }

        private void DoNothing(object sender, ExecutedRoutedEventArgs e)
        {
            // No Operation.
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // InitText runs again on each load, so the controls show the current settings whenever
            // the page is shown again.
            this.InitText();
            
            UseLogoFileCheckBox.IsChecked = settings_.IsUseLogoFilePathSetting;
            LogoFilePathTextbox.IsEnabled = UseLogoFileCheckBox.IsChecked == true;
        }

		private void InitText()
		{
			this.LogoFilePathTextbox.Text = settings_.LogoFilePath;
            this.initComboBoxItemList();
		}

        private void initComboBoxItemList()
        {
            // The list is cleared first because this runs from both the constructor and
            // Page_Loaded, and without clearing the entries would be added twice.
            SdiIO.Items.Clear();
            SdiIO.Items.Add(new { Id = RxSettings.two_output, Name = two_output });

            bool isUse2013 = false;
            // The extra modes are offered only when P2P is in use and the reported model name
            // matches exactly; in every other case isUse2013 stays false.
            if (settings_.IsUseP2P)
            {
                HkpcControl hkpc_ctrl = new HkpcControl();
                string model = hkpc_ctrl.GetModelName();
                if (model == "PWS-110RX1A") isUse2013 = true;
            }
            if (isUse2013)
            {
                SdiIO.Items.Add(new { Id = RxSettings.one_output_one_input, Name = one_input_one_output });
                SdiIO.Items.Add(new { Id = RxSettings.one_output_one_input_sg, Name = one_input_one_output_sg });

                // The entries are anonymous objects, so dynamic is used to read their Id. If the
                // saved IO_Config matches no listed Id, the selection falls back to two_output.
                if (SdiIO.Items.Cast<dynamic>().Where(item => item.Id == settings_.IO_Config).Count() == 0)
                    SdiIO.SelectedValue = RxSettings.two_output;
                else
                    SdiIO.SelectedValue = settings_.IO_Config;
            }
            else
            {
                SdiIO.SelectedIndex = RxSettings.two_output;
                // Without the extra modes, the combo box is made read-only, skipped by Tab,
                // ignores the mouse and is grayed out.
                SdiIO.IsReadOnly = true;
                SdiIO.IsTabStop = false;
                SdiIO.IsHitTestVisible = false;
                SdiIO.Foreground = disable_color;
            }
        }

        private void SdiIO_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // nothing to do
        }

        /// <summary>
        /// Under Shift_JIS, half-width characters take one byte and full-width characters take two.
        /// Any difference between the byte count and the character count therefore means a
        /// full-width character is present. For example, "C:\a.jpg" has 8 characters and 8 bytes,
        /// so the result is false.
        /// </summary>
        private bool includeFullWidthChar(string txt)
        {
            int byteCount = Encoding.GetEncoding("Shift_JIS").GetByteCount(txt);
            if (byteCount == txt.Length)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// The checks run in order and stop at the first failure, which shows a dialog and logs a
        /// warning. They cover full-width characters, a UNC prefix, whether the file exists, the
        /// extension, whether the file opens as an image, a size of 1920x1080 and a depth of 24 or
        /// 32 bits. The result is true only when all of them pass.
        /// </summary>
        private bool checkInput()
        {
            string file_path = this.LogoFilePathTextbox.Text;

            if (includeFullWidthChar(file_path))
            {
                //不正な名前の場合、エラー表示
                showErrorDialog(String.Format("The file path contains full-width character. Please input half-width.\n"));
                Logger.Warn(String.Format("The file path string contains full-width character."));

                return false;
            }
            else if (file_path.Length >= 2 && file_path.Substring(0, 2) == "\\\\")
            {
                //UNCのパスの場合、エラー表示
                showErrorDialog(String.Format("You can't use UNC path."));
                Logger.Warn(String.Format("You can't use UNC path"));

                return false;
            }
            else if (System.IO.File.Exists(file_path) == false)
            {
                //そもそもファイルが存在しない場合、エラー表示
                showErrorDialog(String.Format("The file path is invalid. Please enter valid path name."));
                Logger.Warn(String.Format("The file path is invalid. Please enter valid path name."));

                return false;
            }
            else
            {
                //拡張子が対応したフォーマットになっているかチェック
                String ext = System.IO.Path.GetExtension(file_path);
                // The comparison is case-sensitive, so a file ending in ".JPG" is rejected.
                if (ext != ".jpg" && ext != ".bmp")
                {
                    showErrorDialog(String.Format("The file type is invalid. Please select a .jpg or .bmp file."));
                    Logger.Warn(String.Format("The file type is invalid. Please select a .jpg or .bmp file."));

                    return false;
                }


                //ファイルサイズチェック
                // FromFile throws OutOfMemoryException for content that is no image it can read.
                System.Drawing.Image image;
                try
                {
                    image = System.Drawing.Image.FromFile(file_path);
                }
                catch (OutOfMemoryException)
                {
                    showErrorDialog(String.Format("The file type is invalid. Please select a .jpg or .bmp file."));
                    Logger.Warn(String.Format("The file type is invalid. Please select a .jpg or .bmp file."));

                    return false;
                }
                // Disposing the image releases the file on every return path, including the early
                // returns for size and pixel format.
                using (image)
                {
                    int width = image.Width;
                    int height = image.Height;
                    if (width != 1920 || height != 1080)
                    {
                        showErrorDialog(String.Format("The file size is invalid. Please select a 1920x1080 image."));
                        Logger.Warn(String.Format("The file size is invalid. Please select a 1920x1080 image."));

                        return false;
                    }

                    // The pixel format size is given in bits per pixel. A 24bpp RGB image gives 24
                    // and is accepted, while an 8bpp indexed image gives 8 and is rejected.
                    switch (System.Drawing.Image.GetPixelFormatSize(image.PixelFormat))
                    {
                        case 24:
                        case 32:
                            break;
                        default:
                            //24bit, 32bit以外はエラー
                            showErrorDialog(String.Format("The Pixel Format is invalid. Please select a 24bit or 32bit image."));
                            Logger.Warn(String.Format("The Pixel Format is invalid. Please select a 24bit or 32bit image."));

                            return false;
                    }
                }
            }



            return true;
        }

        /// <summary>
        /// The text box is enabled to match the checkbox, and LogoFilePathLabel is visible only
        /// while the path text is empty.
        /// </summary>
        private void updateUseLogoFilePath()
        {
            if (UseLogoFileCheckBox.IsChecked == true)
            {
                LogoFilePathTextbox.IsEnabled = true;
            }
            else
            {
                LogoFilePathTextbox.IsEnabled = false;
            }


            if (LogoFilePathTextbox.Text.Length == 0)
            {
                LogoFilePathLabel.Visibility = Visibility.Visible;
            }
            else
            {
                LogoFilePathLabel.Visibility = Visibility.Collapsed;
            }
        }


        #region events

        private void showErrorDialog(string msg)
        {
            MessageBox.Show(msg, "Input Error", MessageBoxButton.OK);
        }

        /// <summary>
        /// Going back saves the mode and the logo fields without validation, so an unchecked path
        /// is kept for a later visit.
        /// </summary>
        private void BackButtonClick(object sender, RoutedEventArgs e)
        {
            dynamic item = SdiIO.SelectedItem;
            settings_.SetSdiIoInfo(item.Id);
            settings_.IsUseLogoFilePathSetting = UseLogoFileCheckBox.IsChecked == true;
            settings_.LogoFilePath = LogoFilePathTextbox.Text;

            object[] page_param = { page_control_ };

            page_control_.PageMove(PageId.SETTING_RX, page_param);
        }

        /// <summary>
        /// The SDI mode is stored before validation, so it is kept even if the logo check fails and
        /// the page stays. The logo path is written only after it passes the check, and it is left
        /// untouched when the checkbox is unticked.
        /// </summary>
        private void NextButtonClick(object sender, RoutedEventArgs e)
        {
            dynamic item = SdiIO.SelectedItem;
            settings_.SetSdiIoInfo(item.Id);

            bool isUseLogoFile = UseLogoFileCheckBox.IsChecked == true;
            if (isUseLogoFile)
            {
                if(!checkInput()) return;

                settings_.LogoFilePath = LogoFilePathTextbox.Text;
            }

            settings_.IsUseLogoFilePathSetting = isUseLogoFile;

            object[] page_param = { page_control_ };
            // Only the two_output mode leads to the intercom page, and every other mode goes to
            // the TX page.
            if (item.Id == RxSettings.two_output)
                page_control_.PageMove(PageId.SETTING_INTERCOM, page_param);
            else
                page_control_.PageMove(PageId.SETTING_TX, page_param);
        }

        private void UseLogoFileCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            updateUseLogoFilePath();

            // The caret is placed at the end of the existing path so the user can continue typing
            // right away.
            LogoFilePathTextbox.Focus();
            LogoFilePathTextbox.SelectionStart = LogoFilePathTextbox.Text.Length;
        }

        private void UseLogoFileCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            updateUseLogoFilePath();
        }

        private void LogoFilePathTextbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            updateUseLogoFilePath();
        }
        #endregion
    }
}
