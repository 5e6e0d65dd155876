/*
 * Main menu navigation: each button asks the shared PageControl to move to a page chosen by
 * PageId, and the quit button closes the hosting window. Most moves pass a one-element array
 * holding that same PageControl. The port check move passes null instead. The constructor stores
 * its collaborators and binds the built-in navigation commands to an empty handler so they stop at
 * this page.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using InitializationTool.src.control;

namespace InitializationTool.src.page
{
    // ツール実行時に立ち上がる画面のコードビハインド.
    public partial class MainMenuPage : Page
    {
        /// <summary>
        /// Shared navigator that every button handler goes through to change pages.
        /// </summary>
        private PageControl page_control_;
        private RxSettings settings_;

        public MainMenuPage(PageControl page_control, RxSettings settings)
        {
            this.InitializeComponent();
            this.page_control_ = page_control;
            this.settings_ = settings;

            // A binding with an Executed handler and no CanExecute handler reports the command as
            // executable and marks it handled, so refresh, back, forward and page commands end
            // here instead of reaching the hosting navigation.
            this.CommandBindings.Add(new CommandBinding(NavigationCommands.Refresh, this.DoNothing));
            this.CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseBack, this.DoNothing));
            this.CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseForward, this.DoNothing));
            this.CommandBindings.Add(new CommandBinding(NavigationCommands.NextPage, this.DoNothing));
            this.CommandBindings.Add(new CommandBinding(NavigationCommands.PreviousPage, this.DoNothing));
        }

        private void DoNothing(object sender, ExecutedRoutedEventArgs e) { }

        private void SettingsButtonClick(object sender, RoutedEventArgs e)
        {
            object[] obj_array = { page_control_ };
            page_control_.PageMove(PageId.SETTING_RX, obj_array);
        }

        private void ResetButtonClick(object sender, RoutedEventArgs e)
        {
            object[] obj_array = { page_control_ };
            page_control_.PageMove(PageId.RESET, obj_array);
        }

        private void DiagnosisButtonClick(object sender, RoutedEventArgs e)
        {
            object[] obj_array = {page_control_ };
            page_control_.PageMove(PageId.DIAGNOSIS_PROGRESS, obj_array);
        }

        /// <summary>
        /// Unlike the other buttons, this move sends no argument array.
        /// </summary>
        private void PortCheckButtonClick(object sender, RoutedEventArgs e)
        {
            page_control_.PageMove(PageId.PORT_CHECK_INPUT, null);
        }

        private void AboutButtonClick(object sender, RoutedEventArgs e)
        {
            object[] obj_array = { page_control_ };
            page_control_.PageMove(PageId.ABOUT, obj_array);
        }

        private void QuitButtonClick(object sender, RoutedEventArgs e)
        {
            // GetWindow finds the window that contains this page, and closing that window ends the
            // menu.
            Window.GetWindow(this).Close();
        }
    }
}
