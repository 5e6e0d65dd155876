/*
 * Shows the outcome of a run as coloured text in the rich text box `resultText`. The constructor
 * builds a red error brush and a success brush in the document's default colour, empties the
 * document and blocks the page's navigation commands. When the page loads, it writes one entry per
 * pair in `settings_.ProcessResultMap`, logs the whole text, then waits for the window to become
 * active before redrawing. Home empties the records and goes back to the main menu; Quit closes
 * the window.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using InitializationTool.src.logger;
using InitializationTool.src.command;
using InitializationTool.src.control;
using System.Threading;

namespace InitializationTool.src.page
{
    /// <summary>
    /// ResultPage.xaml の相互作用ロジック
    /// </summary>
    public partial class ResultPage : Page
    {
        /******************************************************************
                            private member variables
        *******************************************************************/
        PageControl page_control_;
        RxSettings settings_;

        SolidColorBrush error_brush_;
        SolidColorBrush success_brush_;

        protected Dictionary<string, string> result_map_;

        /******************************************************************
                                private methods
        *******************************************************************/
        /**
         * @brief   コンストラクタ
         */
        public ResultPage(PageControl page_control, RxSettings settings)
        {
            InitializeComponent();

            result_map_ = new Dictionary<string, string>();

            page_control_ = page_control;
            settings_ = settings;

            //////////////////////////////////////////////////////
            error_brush_ = new SolidColorBrush();
            error_brush_.Color = Color.FromRgb(211, 36, 36);

            // The success brush takes the document's own default foreground colour, so successful
            // entries look like ordinary text.
            var normal_text_style = resultText.Document.Foreground as SolidColorBrush;
            success_brush_ = new SolidColorBrush();
            success_brush_.Color = normal_text_style.Color;

            //////////////////////////////////////////////////////
            // 文章の描画内容をすべて消去(セットアップウィザードでは不要なフォーマットもあるので)
            resultText.Document.Blocks.Clear();

            // Navigationを無効化する
            this.CommandBindings.Add(new CommandBinding(NavigationCommands.Refresh, DoNothing));
            // Each binding maps a navigation key command to an empty handler, so the keys cannot
            // move the user off this page.
            this.CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseBack, DoNothing));
            this.CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseForward, DoNothing));
            this.CommandBindings.Add(new CommandBinding(NavigationCommands.NextPage, DoNothing));
            this.CommandBindings.Add(new CommandBinding(NavigationCommands.PreviousPage, DoNothing));
        }

        void DoNothing(object sender, ExecutedRoutedEventArgs e) { }

        /**
         * @brief   結果をセットする
         */
        public void SetResult(string key, string value)
        {
            // `Dictionary.Add` throws if the key is already present, so each key can be set only
            // once until the map is cleared.
            result_map_.Add(key, value);
        }

        void AddErrorResult(string text)
        {
            AddResult(text, error_brush_);
        }
        void AddSuccessResult(string text)
        {
            AddResult(text, success_brush_);
        }
        void AddResult(string text, Brush brush)
        {
            // New text joins the last paragraph, so entries flow on as spans, and only the newline
            // characters inside the text start new lines.
            Paragraph para = resultText.Document.Blocks.LastBlock as Paragraph;
            if ( null == para )
            {
                para = new Paragraph();
                resultText.Document.Blocks.Add(para);
            }

            Span span = new Span();
            span.Foreground = brush;
            span.Inlines.Add(text);
            para.Inlines.Add(span);
        }

        /**
         * @brief   表示時の処理
         */
        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // If the document already holds text, the page was shown before without clearing, and
            // rendering again would repeat every entry.
            if ( new TextRange(resultText.Document.ContentStart, resultText.Document.ContentEnd).Text.Length != 0 )
            {
                return;
            }
            Window wnd = Window.GetWindow(this);

            foreach ( KeyValuePair<string, string> result in settings_.ProcessResultMap )
            {
                // A pair ("A", "Success") gives one line, "A Success.", in the normal colour. Any
                // other value v gives "A Error." and then an indented line "v." below it, both in
                // red.
                if ( result.Value == "Success" )
                {
                    AddSuccessResult(result.Key);
                    AddSuccessResult(string.Format(" {0}." + System.Environment.NewLine, result.Value));
                }
                else
                {
                    AddErrorResult(result.Key);
                    AddErrorResult(string.Format(" {0}.", "Error") + System.Environment.NewLine);
                    AddErrorResult(string.Format("           {0}." + System.Environment.NewLine, result.Value));
                }
            }

            Logger.Info(new TextRange(resultText.Document.ContentStart, resultText.Document.ContentEnd).Text);

            // A worker thread checks `wnd.IsActive` through the dispatcher every 10 ms. After the
            // await, the code continues on the UI thread, where the text box is redrawn.
            await Task.Run(() =>
            {
                Thread.Sleep(10);
                while ( false == Application.Current.Dispatcher.Invoke<bool>(() => { return wnd.IsActive; }) )
                {
                    Thread.Sleep(10);
                }
            });
            resultText.InvalidateVisual();
        }

        /**
         * @brief   処理結果記録クリア
         */
        private void clearResult()
        {
            result_map_.Clear();
            // All three records are cleared together, so the check in `Page_Loaded` finds an empty
            // document and the next visit shows fresh results.
            settings_.ProcessResultMap.Clear();
            resultText.Document.Blocks.Clear();
        }

        /**
         * @brief   戻るボタン押下時の処理
         */
        private void HomeButtonClick(object sender, RoutedEventArgs e)
        {
            clearResult();
            // The main menu page receives the page controller as its only argument.
            page_control_.PageMove(PageId.MAIN_MENU, new object[] { page_control_ });
        }

        /**
         * @brief   終了ボタン押下時の処理
         */
        private void QuitButtonClick(object sender, RoutedEventArgs e)
        {
            Window wnd = Window.GetWindow(this);
            wnd.Close();
        }
    }
}
