/*
 * A WPF page where the user chooses whether to use a logo image and enters its path. It reads its
 * starting values from a shared RxSettings object and writes the user's choices back to it. Back
 * saves the checkbox and text as they are and moves to the SETTING_RX page. Next first validates
 * the path when the checkbox is on, then saves and moves to SETTING_TX. The checkbox and
 * text-change handlers keep the textbox's enabled state and the label's visibility in step with
 * the input.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

using InitializationTool.src.control;
using InitializationTool.src.logger;
using System.IO;

namespace InitializationTool.src.page
{
    /// <summary>
    /// settingpage2.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingLogoFilePathPage : Page
    {
        private PageControl page_control_;
        private RxSettings settings_;

        public SettingLogoFilePathPage(PageControl page_control, RxSettings settings)
        {
            InitializeComponent();
            this.page_control_ = page_control;
            this.settings_ = settings;
            InitText();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // InitText runs both in the constructor and on every Loaded event, so each visit to
            // the page shows the path currently held in settings_.
            InitText();
            UseLogoFileCheckBox.IsChecked = settings_.IsUseLogoFilePathSetting;
            LogoFilePathTextbox.IsEnabled = UseLogoFileCheckBox.IsChecked == true;
        }

        private void InitText()
        {
            LogoFilePathTextbox.Text = settings_.LogoFilePath;
        }

        /// <summary>
        /// 全角文字チェック
        /// </summary>
        private bool includeFullWidthChar(string txt)
        {
            // The byte count equals the character count only when every character takes one byte
            // in Shift_JIS. For example, "C:\a.jpg" is 8 characters and 8 bytes, so this returns
            // false. A character that Shift_JIS stores in two bytes makes the byte count larger
            // than the length. An empty string gives 0 == 0, so it returns false.
            return !(Encoding.GetEncoding("Shift_JIS").GetByteCount(txt) == txt.Length);
        }

        /// <summary>
        /// 入力をチェックする
        /// </summary>
        private bool checkInput()
        {
            // The checks run in a fixed order and stop at the first failure, each showing a dialog
            // and logging a warning. Empty text passes the first two checks but fails File.Exists.
            var logoFilePath = LogoFilePathTextbox.Text;

            //全角を含んでいないか
            if (includeFullWidthChar(logoFilePath))
            {
                showErrorDialog("The file path contains full-width character. Please input half-width.\n");
                Logger.Warn("The file path string contains full-width character.");
                return false;
            }

            //UNCパスかどうか
            if (logoFilePath.Length >= 2 && logoFilePath.Substring(0, 2) == @"\\")
            {
                showErrorDialog("You can't use UNC path.");
                Logger.Warn("You can't use UNC path");
                return false;
            }

            //ファイルが存在しているか
            if (!File.Exists(logoFilePath))
            {
                showErrorDialog("The file path is invalid. Please enter valid path name.");
                Logger.Warn("The file path is invalid. Please enter valid path name.");
                return false;
            }

            //ファイルの拡張子は.jpgか.bmpか
            string extension = System.IO.Path.GetExtension(logoFilePath);
            // The comparison is exact and case-sensitive, so ".JPG" or ".jpeg" is rejected.
            if (extension != ".jpg" && extension != ".bmp")
            {
                showErrorDialog("The file type is invalid. Please select a .jpg or .bmp file.");
                Logger.Warn("The file type is invalid. Please select a .jpg or .bmp file.");
                return false;
            }

            //ファイルのサイズは1920x1080か
            //ファイルのピクセルフォーマットが24bit or 32bitか
            // FromFile throws OutOfMemoryException for content that is no image it can read.
            System.Drawing.Image img;
            try
            {
                img = System.Drawing.Image.FromFile(logoFilePath);
            }
            catch (System.OutOfMemoryException)
            {
                showErrorDialog("The file type is invalid. Please select a .jpg or .bmp file.");
                Logger.Warn("The file type is invalid. Please select a .jpg or .bmp file.");
                return false;
            }
            // The using block disposes the image on every return below, including the early
            // failures.
            using (img)
            {
                int width = img.Width;
                int height = img.Height;
                // Only an exact 1920x1080 size passes; 1920x1200 or 3840x2160 both fail.
                if (width != 1920 || height != 1080)
                {
                    showErrorDialog("The file size is invalid. Please select a 1920x1080 image.");
                    Logger.Warn("The file size is invalid. Please select a 1920x1080 image.");
                    return false;
                }

                // GetPixelFormatSize gives bits per pixel. Format24bppRgb gives 24 and passes,
                // while Format8bppIndexed gives 8 and is rejected.
                switch (System.Drawing.Image.GetPixelFormatSize(img.PixelFormat))
                {
                    case 24:
                    case 32:
                        break;
                    default:
                        showErrorDialog("The Pixel Format is invalid. Please select a 24bit or 32bit image.");
                        Logger.Warn("The Pixel Format is invalid. Please select a 24bit or 32bit image.");
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// ロゴファイルを使うかどうかの設定を反映する
        /// </summary>
        private void updateUseLogoFilePath()
        {
            if (true == UseLogoFileCheckBox.IsChecked)
            {
                LogoFilePathTextbox.IsEnabled = true;
            }
            else
            {
                LogoFilePathTextbox.IsEnabled = false;
            }

            // The label is visible only while the textbox is empty, and this does not depend on
            // the checkbox.
            if (LogoFilePathTextbox.Text.Length == 0)
            {
                LogoFilePathLabel.Visibility = Visibility.Visible;
            }
            else
            {
                LogoFilePathLabel.Visibility = Visibility.Hidden;
            }
        }

        private void showErrorDialog(string msg)
        {
            MessageBox.Show(msg, "Input Error", MessageBoxButton.OK);
        }

        /// <summary>
        /// Back
        /// </summary>
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            // Back stores the values without running checkInput, so an unchecked box or an invalid
            // path is kept for the next visit.
            settings_.IsUseLogoFilePathSetting = (UseLogoFileCheckBox.IsChecked == true);
            settings_.LogoFilePath = LogoFilePathTextbox.Text;
            object[] objs = { page_control_ };
            page_control_.PageMove(PageId.SETTING_RX, objs);
        }

        /// <summary>
        /// Start
        /// </summary>
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            // The path is saved only when the box is checked and every check passes. When the box
            // is unchecked, LogoFilePath keeps its earlier value.
            bool isUseLogoFilePath = UseLogoFileCheckBox.IsChecked == true;
            if (isUseLogoFilePath)
            {
                if (!checkInput())
                {
                    // Returning here leaves settings_ untouched and keeps the user on this page.
                    return;
                }
                else
                {
                    settings_.LogoFilePath = LogoFilePathTextbox.Text;
                }
            }
            // The flag is written only after validation succeeds or is skipped, so a failed check
            // never reaches this line.
            settings_.IsUseLogoFilePathSetting = isUseLogoFilePath;
            object[] objs = { page_control_ };
            page_control_.PageMove(PageId.SETTING_TX, objs);
        }

        private void UseLogoFileCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            updateUseLogoFilePath();
            LogoFilePathTextbox.Focus();
            // This places the caret at the end of the existing text, so typing appends to it.
            LogoFilePathTextbox.SelectionStart = LogoFilePathTextbox.Text.Length;
        }

        /// <summary>
        /// Unchecking disables the textbox but keeps its text.
        /// </summary>
        private void UseLogoFileCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            updateUseLogoFilePath();
        }

        private void LogoFilePathTextbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            updateUseLogoFilePath();
        }
    }
}
