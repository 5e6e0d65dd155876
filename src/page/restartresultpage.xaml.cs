/*
 * Shows the outcome of the restart sequence as colored text in a rich text box, built from the
 * shared settings' ProcessResultMap when the page loads. Successful entries use the document's
 * original foreground color and failures use red, all appended as spans to one paragraph. After
 * rendering, the text is logged and the page waits for its window to become active before forcing
 * a redraw. Closing clears the results, including the shared map, and returns to the diagnosis
 * progress page.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using InitializationTool.src.control;
using InitializationTool.src.logger;
using System.Threading.Tasks;

namespace InitializationTool.src.page
{
    /// <summary>
    /// restartresultpage.xaml の相互作用ロジック
    /// </summary>
    public partial class RestartResultPage : Page
    {
        private PageControl page_control_;
        private RxSettings settings_;

        private SolidColorBrush error_brush_;
        private SolidColorBrush success_brush_;

        protected Dictionary<string, string> result_map_;

        public RestartResultPage(PageControl page_control, RxSettings settings)
        {
            InitializeComponent();

            result_map_ = new Dictionary<string, string>();

            page_control_ = page_control;
            settings_ = settings;

            error_brush_ = new SolidColorBrush();
            error_brush_.Color = Color.FromRgb(211, 36, 36);

            success_brush_ = new SolidColorBrush();
            // The success color is copied from the document's default foreground before the
            // designer content is cleared below, so success lines keep the normal text color.
            var brush = resultText.Document.Foreground as SolidColorBrush;
            success_brush_.Color = brush.Color;

            resultText.Document.Blocks.Clear();

            // いらないコマンドを無効にする
            CommandBindings.Add(new CommandBinding(NavigationCommands.Refresh, DoNothing));
            CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseBack, DoNothing));
            CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseForward, DoNothing));
            CommandBindings.Add(new CommandBinding(NavigationCommands.NextPage, DoNothing));
            CommandBindings.Add(new CommandBinding(NavigationCommands.PreviousPage, DoNothing));
        }

        private void DoNothing(object sender, ExecutedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException for a key that is already present, so each key
        /// can be set only once until clearResult runs.
        /// </summary>
        public void SetResult(string key, string value)
        {
            result_map_.Add(key, value);
        }

        private void AddErrorResult(string text)
        {
            AddResult(text, error_brush_);
        }

        private void AddSuccessResult(string text)
        {
            AddResult(text, success_brush_);
        }

        private void AddResult(string text, Brush brush)
        {
            // Every result goes into the last paragraph; a new one is created when the document is
            // empty or ends in another block type. Line breaks come from newlines inside the text,
            // not from new paragraphs.
            Paragraph last_block = resultText.Document.Blocks.LastBlock as Paragraph;
            if (last_block == null)
            {
                last_block = new Paragraph();
                // ブロックを登録
                resultText.Document.Blocks.Add(last_block);
            }

            Span span = new Span();
            span.Foreground = brush;

            span.Inlines.Add(text);

            last_block.Inlines.Add(span);
        }

        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            var range = new TextRange(resultText.Document.ContentStart, resultText.Document.ContentEnd);
            // Existing text means the results were already rendered, so a repeated load does not
            // add them twice.
            if (0 != range.Text.Length)
            {
                return;
            }

            var wnd = Window.GetWindow(this);


            // displayする文字
            foreach (var result in settings_.ProcessResultMap)
            {
                // Only the exact value "Success" counts as success; any other value is shown as an
                // error message. For example, key K with value Timeout renders K, then " Error."
                // and a line break, then the indented line "Timeout.".
                if (result.Value == "Success")
                {
                    AddSuccessResult(result.Key);
                    AddSuccessResult(string.Format(" {0}." + Environment.NewLine, result.Value));
                }
                else
                {
                    AddErrorResult(result.Key);
                    AddErrorResult(string.Format(" {0}." , "Error") + Environment.NewLine);
                    AddErrorResult(string.Format("           {0}." + Environment.NewLine, result.Value));
                }
            }

            // ログにも出力
            Logger.Info(new TextRange(resultText.Document.ContentStart, resultText.Document.ContentEnd).Text);

            // 表示が切り替わるまで待機
            await Task.Run(() =>
            {
                // Polls every 10 ms on a pool thread, asking the UI thread whether the window is
                // active, so the await resumes only once the window is active.
                while (true)
                {
                    System.Threading.Thread.Sleep(10);
                    if (Application.Current.Dispatcher.Invoke(() =>
                     {
                         return wnd.IsActive;
                     }))
                    {
                        break;
                    }
                }
            });
            // 画面のバージョン情報がきれいに表示されないのでリフレッシュ
            resultText.InvalidateVisual();
        }

        private void clearResult()
        {
            result_map_.Clear();
            // Also clears the shared ProcessResultMap, so the next run starts from an empty result
            // set and the next load renders only new results.
            settings_.ProcessResultMap.Clear();
            resultText.Document.Blocks.Clear();
        }

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            clearResult();

            page_control_.PageMove(PageId.DIAGNOSIS_PROGRESS, new object[] { page_control_ });
        }
    }
}
