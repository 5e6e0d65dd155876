/*
 * Confirmation page for the settings reset. No returns to the main menu, and Yes moves to the
 * reset progress page with the controller and PageId.RESET in the argument array. The constructor
 * binds refresh, back, forward, next-page and previous-page to an empty handler, so these
 * navigation commands do nothing while this page is shown.
 */
using InitializationTool.src.control;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace InitializationTool.src.page
{
    /// <summary>
    /// SettingResetPage.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingResetPage : Page
    {
        PageControl page_control_ = null;
        RxSettings settings_ = null;
        public SettingResetPage(PageControl page_control, RxSettings settings)
        {
            InitializeComponent();

            page_control_ = page_control;
            settings_ = settings;

            // ナビゲーションコマンドを無効
            this.CommandBindings.Add(new CommandBinding(NavigationCommands.Refresh, DoNothing));
            this.CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseBack, DoNothing));
            this.CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseForward, DoNothing));
            this.CommandBindings.Add(new CommandBinding(NavigationCommands.NextPage, DoNothing));
            this.CommandBindings.Add(new CommandBinding(NavigationCommands.PreviousPage, DoNothing));
        }
        private void DoNothing(object sender, ExecutedRoutedEventArgs e)
        {
            return;
        }
        /// <summary>
        /// いいえボタン（戻る）押下
        /// </summary>
        private void NoButtonClick(object sender, RoutedEventArgs e)
        {
            object[] obj = { page_control_ };
            page_control_.PageMove(PageId.MAIN_MENU, obj);
        }
        /// <summary>
        /// はいボタン（設定初期化実行）押下
        /// </summary>
        private void YesButtonClick(object sender, RoutedEventArgs e)
        {
            object[] obj = { page_control_, PageId.RESET };
            // PageId.RESET goes along in the argument array, next to the controller, for the
            // progress page to receive.
            page_control_.PageMove(PageId.RESET_PROGRESS, obj);
        }
    }
}
