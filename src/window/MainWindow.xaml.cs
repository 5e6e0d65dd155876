/*
 * Hosts the application's page frame. The constructor builds the settings and the port-check view
 * model, exits the process if settings fail to initialize, and gives the frame's navigation
 * service to PageControl while disabling the frame's built-in navigation commands. When the frame
 * loads, it chooses the first page by comparing a stored timestamp with a file's last access time.
 * It then removes the system menu, hooks window messages to ignore close keys, and wires the view
 * model's events to page moves.
 */
using System;
using System.Windows.Navigation;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows;
using System.Windows.Input;
using InitializationTool.src.logger;
using InitializationTool.src.setting;
using System.ServiceProcess;
using System.Windows.Controls;
using LoggerLibWrapper;
using InitializationTool.src.control;
using InitializationTool.src.model;

namespace InitializationTool
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        // ウィンドウスタイルを操作するためのメソッド
        [DllImport("user32", EntryPoint = "GetWindowLong")]
        private extern static int GetWindowLong(IntPtr hWnd, int index);

        [DllImport("user32", EntryPoint = "SetWindowLong")]
        private extern static int SetWindowLong(IntPtr hWnd, int index, int dwLong);

        const int GWL_STYLE = -16;
        const int WS_SYSMENU = 0x00080000;

        private NavigationService navi_;
        private PageControl page_control_;
        private RxSettings settings_;
        PortCheckViewModel port_check_vm_;

        public MainWindow()
        {
            InitializeComponent();

            settings_ = new RxSettings();

            port_check_vm_ = new PortCheckViewModel();

            //設定初期化
            if (!settings_.Initialize())  //Ver1.2.2にて変更
            {
                // Environment.Exit ends the process at once with code 0, so none of the frame
                // setup below runs.
                System.Environment.Exit(0);
            }


            // main_frame_ exists only after InitializeComponent, which is why that call comes
            // first.
            navi_ = main_frame_.NavigationService;
            page_control_ = new PageControl(navi_, settings_, port_check_vm_);

            // Binding these navigation commands to an empty handler consumes them, so keyboard or
            // mouse shortcuts cannot move the frame away from the page PageControl chose.
            CommandBindings.Add(new CommandBinding(NavigationCommands.Refresh, DoNothing));
            CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseBack, DoNothing));
            CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseForward, DoNothing));
            CommandBindings.Add(new CommandBinding(NavigationCommands.NextPage, DoNothing));
            CommandBindings.Add(new CommandBinding(NavigationCommands.PreviousPage, DoNothing));
        }

        private void DoNothing(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
        }

        private void main_frame_Loaded(object sender, RoutedEventArgs e)
        {
            var obj_array = new object[] { page_control_ };

            string accessTime = GetInitToolAccessTime();

            // SettingsのアクセスタイムとInstallerのアクセスタイムが一致しない場合は免責事項を表示する。
            PageId initialPage = PageId.MAIN_MENU;
            // The stored setting defaults to "", which never equals a formatted time, so a first
            // run with no saved value opens the agreement page.
            if(Properties.Settings.Default.InitToolAccessTime != accessTime)
            {
                initialPage = PageId.AGREEMENT;
            }

            page_control_.PageMove(initialPage, obj_array);

            //システムメニューを非表示
            var hWnd = new WindowInteropHelper(this).Handle;
            // The hook and the style change need the native handle, which the window has by the
            // time the frame is loaded.
            var source = HwndSource.FromHwnd(hWnd);
            source.AddHook(WndProc);

            var style = GetWindowLong(hWnd, GWL_STYLE);
            // Clearing WS_SYSMENU removes the title-bar system menu together with its caption
            // buttons, including the close button.
            style &= ~WS_SYSMENU;
            SetWindowLong(hWnd, GWL_STYLE, style);

            port_check_vm_.NotifyModelFinalize += new PortCheckViewModel.DelegateNotifyModelFinalize(
                // 戻るボタン押下
                () => page_control_.PageMove(PageId.MAIN_MENU, null)
            );

            port_check_vm_.NotifyPortCheckStart += new PortCheckViewModel.DelegateNotifyPortCheckStart(
                // 設定保存ボタン押下
                () => page_control_.PageMove(PageId.PORT_CHECKING, null)
            );


        }

        // 起動したInitialToolが以前起動したInitialToolと同じ時間であるかを確認する。
        private string GetInitToolAccessTime()
        {
            System.IO.FileInfo fi = new System.IO.FileInfo(Properties.Resources.kInitToolPath);

            // The time is formatted with the current culture, so the stored value matches only
            // when it was formatted the same way.
            return fi.LastAccessTime.ToString();
        }

        private void mainWindowMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            main_window_.DragMove();
        }

        // 【Alt + F4】【Ctrl + F4】を無効化する
        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // 0x0104 is WM_SYSKEYDOWN, the message an Alt+F4 press arrives as, and 0x0112 is
            // WM_SYSCOMMAND; marking either one handled stops WPF from acting on it.
            if ((msg == 0x0104 && wParam.ToInt32() == 115) ||  //115はF4キー
                (msg == 0x0112 && wParam.ToInt32() == 0xF060))  //0xF060はSC_CLOSEキー
            {
                handled = true;
            }

            // For every other message, handled stays false, so the window processes it normally.
            return IntPtr.Zero;
        }
    }
}
