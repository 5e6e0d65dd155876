/*
 * Shows the preparation screen that comes before a port check, sharing the view model the caller
 * passes in as DataContext. Back returns to the port-check input page with null data, and
 * browser-style navigation commands are bound to an empty handler so they do nothing.
 */
using InitializationTool.src.command;
using InitializationTool.src.control;
using InitializationTool.src.logger;
using System.Windows.Input;
using System.Windows.Controls;

namespace InitializationTool.src.page
{
    /// <summary>
    /// PortCheckPreparePage.xaml の相互作用ロジック
    /// </summary>
    public partial class PortCheckPreparePage : Page
    {
        private PageControl page_control_;

        public PortCheckPreparePage(PageControl page_control, object data_context)
        {
            DataContext = data_context;
            page_control_ = page_control;
            InitializeComponent();

            // Backボタン
            BackButton.Click += (sender, e) =>
            {
                // ポートチェック入力画面に戻る
                page_control_.PageMove(PageId.PORT_CHECK_INPUT, null);
            };

            // 以下、ページ遷移を無くす処理
            CommandBindings.Add(new CommandBinding(NavigationCommands.Refresh, DoNothing));
            CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseBack, DoNothing));
            CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseForward, DoNothing));
            CommandBindings.Add(new CommandBinding(NavigationCommands.NextPage, DoNothing));
            CommandBindings.Add(new CommandBinding(NavigationCommands.PreviousPage, DoNothing));
        }

        /// <summary>
        /// An empty body suffices: the binding marks the routed command handled, which stops it
        /// reaching the frame.
        /// </summary>
        private void DoNothing(object sender, ExecutedRoutedEventArgs e)
        {
            // 何もしない
        }
    }
}
