/*
 * Collects the CCM and Rx host names and port ranges for a port check, bound to a view model
 * supplied by the caller and navigated through the shared PageControl. When the page loads it
 * casts DataContext to PortCheckViewModel and runs AllValidationCheckCommand, so the view model
 * must be of that type. Start goes to the port-check prepare page and Home to the main menu, both
 * with null data. Both section check boxes start checked, and six color handlers gray the text of
 * a section's inputs whenever its check box is not checked. Refresh, back, forward and page
 * commands are swallowed, so the user can only leave through the buttons.
 */
using InitializationTool.src.command;
using InitializationTool.src.control;
using InitializationTool.src.logger;
using InitializationTool.src.model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace InitializationTool.src.page
{
    /// <summary>
    /// PortCheckInputPage.xaml の相互作用ロジック
    /// </summary>
    public partial class PortCheckInputPage : Page
    {
        /// <summary>
        /// Navigator used by the Start and Home handlers; held for the page's lifetime.
        /// </summary>
        PageControl page_control_;

        /// <summary>
        /// Static brushes shared by every instance: the darker gray (116) marks inputs of a checked
        /// section, the lighter gray (153) marks inputs of an unchecked one.
        /// </summary>
        private static readonly System.Windows.Media.Brush CheckingColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 116, 116, 116));
        private static readonly System.Windows.Media.Brush UnCheckingColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 153, 153, 153));

        public PortCheckInputPage(PageControl page_control, object data_context)
        {
            // DataContext is set before InitializeComponent so the bindings created from the
            // markup see the view model from the start.
            DataContext = data_context;
            page_control_ = page_control;
            InitializeComponent();

            // CheckBoxを初期状態でチェック状態とする
            CheckCCMCheckBox.IsChecked = true;
            CheckRxCheckBox.IsChecked = true;

            // Pageの直接Loadタイミングで呼び出し処理
            this.Loaded += (s, e) =>
            {
                ((PortCheckViewModel)DataContext).AllValidationCheckCommand();
            };

            // Startボタン
            StartButton.Click += (sender, e) =>
            {
                // ポートチェック準備画面
                page_control_.PageMove(PageId.PORT_CHECK_PREPARE, null);
            };

            // Homeボタン
            HomeButton.Click += (sender, e) =>
            {
                page_control_.PageMove(PageId.MAIN_MENU, null);
            };

            // 以下、ページ遷移を無くす処理
            CommandBindings.Add(new CommandBinding(NavigationCommands.Refresh, DoNothing));
            // Each navigation command needs its own binding to the same empty handler; a command
            // left unbound would still reach the frame.
            CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseBack, DoNothing));
            CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseForward, DoNothing));
            CommandBindings.Add(new CommandBinding(NavigationCommands.NextPage, DoNothing));
            CommandBindings.Add(new CommandBinding(NavigationCommands.PreviousPage, DoNothing));
        }

        /// <summary>
        /// Needs no body: once a CommandBinding's Executed handler runs, the routed command is
        /// marked handled, so it never reaches the hosting frame's own navigation.
        /// </summary>
        private void DoNothing(object sender, ExecutedRoutedEventArgs e)
        {
            // 何もしない
        }


        /// <summary>
        /// チェック有無チェックボックス_CCM_checkの状態を確認して、
        /// チェック無し時はテキスト入力ボックスの色をUnChecking状態にする
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CCMTextbox_ColorChange(object sender, DependencyPropertyChangedEventArgs e)
        {
            // IsChecked is a nullable bool, so comparing with true treats both false and the
            // indeterminate null as unchecked; e.g. null gives the lighter gray.
            if (CheckCCMCheckBox.IsChecked != true)
            {
                CCMHostNameTextBox.Foreground = UnCheckingColor;            // 入力ボックスの色をUnCheckingにする
            }
            else{
                CCMHostNameTextBox.Foreground = CheckingColor;              // 入力ボックスの色をCheckingにする
            }

        }
        /// <summary>
        /// チェック有無チェックボックス_CCM_checkの状態を確認して、
        /// チェック無し時はテキスト入力ボックスの色をUnChecking状態にする
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CCMPortNum_ColorChange(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Reads CheckCCMCheckBox rather than the sender, so the color always follows the CCM
            // check box whichever element raised the change.
            if (CheckCCMCheckBox.IsChecked != true)
            {
                CCMPortNumberTextBox.Foreground = UnCheckingColor;              // 入力ボックスの色をUnCheckingにする
            }
            else {
                CCMPortNumberTextBox.Foreground = CheckingColor;
            }
        }
        /// <summary>
        /// チェック有無チェックボックス_CCM_checkの状態を確認して、
        /// チェック無し時はテキスト入力ボックスの色をUnChecking状態にする
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CCMPortNumEnd_ColorChange(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Same rule for the end-of-range port box, keeping all three CCM inputs the same
            // shade.
            if (CheckCCMCheckBox.IsChecked != true)
            {
                CCMPortNumberTextBox_End.Foreground = UnCheckingColor;          // 入力ボックスの色をUnCheckingにする
            }
            else {
                CCMPortNumberTextBox_End.Foreground = CheckingColor;
            }
        }
        /// <summary>
        /// チェック有無チェックボックス_Rx_checkの状態を確認して、
        /// チェック無し時はテキスト入力ボックスの色をUnChecking状態にする
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RxTextbox_ColorChange(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The Rx handlers mirror the CCM ones but read CheckRxCheckBox.
            if (CheckRxCheckBox.IsChecked != true)
            {
                RxHostNameTextBox.Foreground = UnCheckingColor;             // 入力ボックスの色をUnCheckingにする
            }
            else{
                RxHostNameTextBox.Foreground = CheckingColor;               // 入力ボックスの色をCheckingにする
            }
        }
        /// <summary>
        /// チェック有無チェックボックス_Rx_checkの状態を確認して、
        /// チェック無し時はテキスト入力ボックスの色をUnChecking状態にする
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RxPortNum_ColorChange(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (CheckRxCheckBox.IsChecked != true)
            {
                RxPortNumberTextBox.Foreground = UnCheckingColor;               // 入力ボックスの色をUnCheckingにする
            }
            else
            {
                RxPortNumberTextBox.Foreground = CheckingColor;
            }
        }
        /// <summary>
        /// チェック有無チェックボックス_Rx_checkの状態を確認して、
        /// チェック無し時はテキスト入力ボックスの色をUnChecking状態にする
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RxPortNumEnd_ColorChange(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (CheckRxCheckBox.IsChecked != true)
            {
                RxPortNumberTextBox_End.Foreground = UnCheckingColor;           // 入力ボックスの色をUnCheckingにする
            }
            else
            {
                RxPortNumberTextBox_End.Foreground = CheckingColor;
            }
        }
    }
}
