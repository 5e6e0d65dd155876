/*
 * Shows the results of three diagnostic checks taken from the result map in the shared settings,
 * and lets the user go home, restart, reset or quit. On load, init sets every indicator to its
 * failure or disabled default. setResult then overwrites only the indicators whose key and value
 * match a known pair, so an unrecognized value leaves the default showing. The Home, Restart and
 * Reset handlers empty the shared result map before moving to another page.
 */
using InitializationTool.src.control;
using InitializationTool.src.logger;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading;
using System.Threading.Tasks;

namespace InitializationTool.src.page
{
	/// <summary>
	/// DiagnosisResultPage.xaml の相互作用ロジック
	/// </summary>
	public partial class DiagnosisResultPage : Page
	{
		private PageControl page_control_;
		private RxSettings settings_;
		/// <summary>
		/// Status brushes, built once in the constructor and reused: red for errors, gray for
		/// disabled, green for running, yellow for offline.
		/// </summary>
		private SolidColorBrush red_color_;
		private SolidColorBrush gray_color_;
		private SolidColorBrush green_color_;
		private SolidColorBrush yellow_color_;

		//コンストラクタ
		public DiagnosisResultPage(PageControl page_control, RxSettings settings)
		{
			InitializeComponent();

			red_color_ = new SolidColorBrush();
			red_color_.Color = Color.FromRgb(0xD3, 0x24, 0x24); // #D32424
			gray_color_ = new SolidColorBrush();
			gray_color_.Color = Color.FromRgb(0x4C, 0x4C, 0x4C);
			green_color_ = new SolidColorBrush();
			green_color_.Color = Color.FromRgb(0x00, 0x82, 0x00);
			yellow_color_ = new SolidColorBrush();
			yellow_color_.Color = Color.FromRgb(0xFF, 0xEC, 0x00);

			page_control_ = page_control;
			settings_ = settings;

			// The empty handler marks these navigation commands as handled, so refresh, back,
			// forward and paging keys do not move the hosting frame away from this page.
			CommandBindings.Add(new CommandBinding(NavigationCommands.Refresh, DoNothing));
			CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseBack, DoNothing));
			CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseForward, DoNothing));
			CommandBindings.Add(new CommandBinding(NavigationCommands.NextPage, DoNothing));
			CommandBindings.Add(new CommandBinding(NavigationCommands.PreviousPage, DoNothing));

		}

		private void DoNothing(object sender, ExecutedRoutedEventArgs e)
		{

		}

		private async void Page_Loaded(object sender, RoutedEventArgs e)
		{
			// The window is captured here on the UI thread because the worker loop below may read
			// it only through the dispatcher.
			Window wnd = Window.GetWindow(this);

			// Defaults must be set before the loop, so checks missing from the map still show a
			// state.
			init();

			foreach (KeyValuePair<string, string> result in settings_.ProcessResultMap){
				Logger.Info(result.Value);
				setResult(result);
			}

			//ウィンドウがアクティブになるまで待機
			await Task.Run(() =>
			{
				// Polls every 10 ms on a worker thread and reads IsActive through the dispatcher;
				// the redraw below runs only once the window is active.
				do
				{
					System.Threading.Thread.Sleep(10);
				} while (!Application.Current.Dispatcher.Invoke(() => wnd.IsActive));
			});

			//画面再描画
			resultText.InvalidateVisual();
		}

		//画面部品の設定
		private void setResult(KeyValuePair<string, string> result) {

			// Keys must match exactly, including the trailing " :".
			if(result.Key == "MSQ Check :") {
				if (result.Value == "OK") {
					msq_color_.Fill = green_color_;
					msq_result.Content = "Working";
				}else if(result.Value == "MSQ Process Error") {
					msq_color_.Fill = red_color_;
					msq_result.Content = result.Value;
				}
			}else if(result.Key == "Streaming Receiver Service Check :") { 
				// Any other value keeps the red "Stopped" default from init.
				if (result.Value == "Running") {
					receiver_service_color_.Fill = green_color_;
					receiver_service_result.Content = "Running";
				} else if(result.Value == "Offline"){
					receiver_service_color_.Fill = yellow_color_;
					receiver_service_result.Content = "Offline";
				}
			}else if(result.Key == "Intercom Service Check :") {
				// Any other value keeps the gray "Disabled" default.
				if (result.Value == "Running") {
					intercom_service_color_.Fill = green_color_;
					intercom_service_result.Content = "Running";
				} else if(result.Value == "Not Running [Stopped]"){
					intercom_service_color_.Fill = red_color_;
					intercom_service_result.Content = "Stopped";
				}
			}
		}

		private void init()
		{
			msq_result.Content = "Can't recognize";
			msq_color_.Fill = red_color_;
			receiver_service_result.Content = "Stopped";
			receiver_service_color_.Fill = red_color_;
			intercom_service_color_.Fill = gray_color_;
			intercom_service_result.Content = "Disabled";
		}

		//リザルト削除
		private void clearResult()
		{
			// The map lives in the shared settings, so clearing it means the next diagnosis starts
			// empty.
			settings_.ProcessResultMap.Clear();
		}

		//ホームボタン動作
		private void HomeButtonClick(object sender, RoutedEventArgs e)
		{
			clearResult();
			page_control_.PageMove(PageId.MAIN_MENU, new object[] { page_control_ });
		}

		//終了ボタン動作
		private void QuitButtonClick(object sender, RoutedEventArgs e)
		{
			// Closing the parent window ends the whole UI, not only this page.
			Window parentWindow = Window.GetWindow(this);
			parentWindow.Close();
		}

		//レスタートボタン動作
		private void RestartButtonClick(object sender, RoutedEventArgs e)
		{
			clearResult();
			page_control_.PageMove(PageId.RESTART_PROGRESS, new object[] { page_control_ });
		}

		//リセットボタン動作
		private void ResetButtonClick(object sender, RoutedEventArgs e)
		{
			clearResult();
			page_control_.PageMove(PageId.RESET, new object[] { page_control_ });
		}
	}
}
