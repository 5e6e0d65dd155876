/*
 * Base page for long-running work: a subclass sets CurrentId and overrides execute_internal, and
 * when the page loads that work runs on a thread-pool thread through an asynchronous delegate
 * call. Progress text is built in cache_text_ under a lock and copied to prog_text_ through the
 * dispatcher. Inside the work, executeCommand starts a factory command in the background while a
 * display callback such as displayProgress animates dots until is_running_ clears. Afterwards the
 * page moves to the result page matching CurrentId, passing the page control, the id and the
 * boolean result.
 */
using InitializationTool.src.command;
using InitializationTool.src.control;
using InitializationTool.src.logger;
using InitializationTool.src.model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace InitializationTool.src.page
{
    /// <summary>
    /// ProgressPage.xaml の相互作用ロジック
    /// </summary>
    public partial class ProgressPage : Page
    {
        /// <summary>
        /// How updateText merges new text into cache_text_: Add appends as is, OverWrite replaces
        /// everything, OneLineOverWrite replaces only the last line, and LineBreak appends on a new
        /// line unless the cache is empty.
        /// </summary>
        public enum eTextMode : int
        {
            Add             = 1,
            OverWrite       = 2,
            OneLineOverWrite= 3,
            LineBreak       = 4,
        }
        protected RxSettings settings_ { get; set; }
        /// <summary>
        /// Set true on the calling thread before a command starts and cleared on the UI thread
        /// after it finishes; displayProgress polls it.
        /// </summary>
        protected bool is_running_ = false;         // コマンド実行中か否かのフラグ

        /// <summary>
        /// Static, so all ProgressPage instances serialise text updates on this one lock.
        /// </summary>
        private static object lock_obj_ = new object();

        /// <summary>
        /// Label for each command's result line; the CCM entry embeds settings.RX_CCMAddress as
        /// read at construction, so a later change to the address is not reflected.
        /// </summary>
        Dictionary<CommandId, string> result_key_list;
        private CommandFactory factory_;
        private PageControl page_control_;
        /// <summary>
        /// Full text shown in prog_text_; starts null, which the string concatenations treat as
        /// empty.
        /// </summary>
        private string cache_text_;

        public ProgressPage(PageControl page_control, RxSettings settings)
        {
            InitializeComponent();
            factory_ = new CommandFactory();
            page_control_ = page_control;
            settings_ = settings;

            // 設定/初期化/診療の結果出力項目表記を定義
            result_key_list = new Dictionary<CommandId, string> 
            {
                { CommandId.CMD_ID_SETTING_GET_SERIAL_NUM,      "GetSerialNo :"                         },
                { CommandId.CMD_ID_SETTING_REGISTRY,            "SettingConfig :"                       },
                { CommandId.CMD_ID_SETTING_START_SERVICE,       "Service Start :"                       },
                { CommandId.CMD_ID_SETTING_CONNECT_CCM,         string.Format("Connect to CCM ({0}) :", settings.RX_CCMAddress)},
                { CommandId.CMD_ID_SETTING_CHECK_MSQ,           "MSQ Check :"                           },
                { CommandId.CMD_ID_RESET_INIT_RX_SETTING,       "Initialize Rx Setting :"               },
                { CommandId.CMD_ID_RESET_DELETE_CACHE,          "CacheFile(Log) Delete :"               },
                { CommandId.CMD_ID_RESET_STOP_SERVICE,          "RxServer Stop :"                       },
            };

            // 以下、ページ遷移を無くす処理
            CommandBindings.Add(new CommandBinding(NavigationCommands.Refresh, DoNothing));
            CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseBack, DoNothing));
            CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseForward, DoNothing));
            CommandBindings.Add(new CommandBinding(NavigationCommands.NextPage, DoNothing));
            CommandBindings.Add(new CommandBinding(NavigationCommands.PreviousPage, DoNothing));
        }

        private void DoNothing(object sender, ExecutedRoutedEventArgs e)
        {
            // 何もしない
        }

        private void updateText(string text, eTextMode mode)
        {
            lock (lock_obj_)
            {
                switch (mode)
                {
                    case eTextMode.Add:
                        cache_text_ += text;
                        break;

                    case eTextMode.OverWrite:
                        cache_text_ = text;
                        break;

                    case eTextMode.LineBreak:
                        // Only adds a newline when something is already there, so the first line
                        // has no leading break.
                        if (cache_text_ != null && cache_text_.Length > 0)
                        {
                            cache_text_ += Environment.NewLine + text;
                        }
                        else
                        {
                            cache_text_ += text;
                        }
                        break;

                    case eTextMode.OneLineOverWrite:
                        // Example: cache "A" + newline + "B" with text "B.." splits to [A, B], the
                        // last item becomes "B.." and the rejoin gives "A" + newline + "B..".
                        // RemoveEmptyEntries drops blank lines, so they vanish on rebuild.
                        string[] strArray = cache_text_.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                        if (strArray.Length > 0)
                        {
                            strArray[strArray.Length - 1] = text;
                            cache_text_ = "";
                            for (int loop = 0; loop < strArray.Length; loop++)
                            {
                                if (loop > 0)
                                {
                                    cache_text_ += Environment.NewLine;
                                }

                                cache_text_ += strArray[loop];
                            }
                        }
                        else
                        {
                            cache_text_ += text;
                        }
                        break;
                }
            }
        }

        public string NotifyText(string notify_str, eTextMode mode)
        {
            var dispatcher = Dispatcher;

            updateText(notify_str, mode);                           // テキスト格納処理を分離（Invoke内だと画面が落ちる）

            Action update_process = () => {
                dispatcher.Invoke(() => {
                    prog_text_.Text = cache_text_;
                });
            };
            // The UI write is queued asynchronously so the caller is not blocked; it copies
            // cache_text_ as it stands when the dispatcher runs, which may already include later
            // updates.
            update_process.BeginInvoke(null, null);

            return cache_text_;
        }

        /// <summary>
        /// Default does no work and reports success; subclasses put their steps here.
        /// </summary>
        protected virtual bool execute_internal(object[] param)
        {
            return true;
        }

        protected bool executeCommand(object[] param, CommandId id, Action<string> func, string msg)
        {
            // 別スレッドで処理
            var dispatcher = Dispatcher;
            bool ret = false;
            Action process = () =>
            {
                // ret is assigned before the flag is cleared, so a caller that waits for
                // is_running_ to become false then sees the command's result.
                ret = factory_.Execute(id, param);

                // 実行中の表示を抑止する為にフラグクリア
                dispatcher.Invoke(() => {
                    is_running_ = false;
                });
            };

            // Set before the command starts so func's loop cannot see a stale false and return at
            // once.
            is_running_ = true;
            process.BeginInvoke(null, null);
            // func runs on the calling thread; because the flag is cleared through
            // dispatcher.Invoke, a blocking func like displayProgress must run off the UI thread,
            // and ret holds the command's result only if func waited for completion.
            func(msg);
            return ret;
        }


        /// <summary>
        /// 現在の行頭から処理継続中の表示を行う。
        /// </summary>
        /// <param name="base_str"></param>
        protected void displayProgress(string base_str)
        {
            Logger.Debug("displayProgress enter.");
            NotifyText(base_str, eTextMode.LineBreak);

            // Rewrites the last line every 500 ms as base_str plus one, two, then three dots, then
            // restarts at one, e.g. "Service Start :." to "Service Start :...". The inner check
            // stops at the next step once the flag clears.
            while (is_running_)
            {
                string add_str = "";

                for (int loop = 0; loop < 3; ++loop)
                {
                    if (false == is_running_)
                    {
                        break;
                    }

                    add_str += ".";
                    NotifyText(base_str + add_str, eTextMode.OneLineOverWrite);      // 不完全の場合は0.5秒毎に0.5秒ループ
                    System.Threading.Thread.Sleep(500);
                }
            }

            Logger.Debug("displayProgress exit.");
        }

        protected void notifyResultText(bool ret)
        {
            Logger.Debug("notifyResultText enter.");
            // Appends a separate indented line reading OK. or NG.
            NotifyText("       " + (ret ? "OK" : "NG") + ".", eTextMode.LineBreak);
            Logger.Debug("notifyResultText exit.");
        }

        /// <summary>
        /// Set by subclasses; selects the result page in Page_Loaded.
        /// </summary>
        protected PageId CurrentId { get; set; }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Skips a load when the page already shows text; the cleanup at the end empties it, so
            // a later load of the same instance runs the work again.
            if (prog_text_.Text.Length > 0)
            {
                return;
            }

            // 別スレッドで処理
            var dispatcher = Dispatcher;
            Action process = () =>
            {
                object[] param = new object[] { settings_ };
                bool ret = execute(param);

                dispatcher.Invoke(() => {
                    // 処理終了後の画面遷移先を出し分けて遷移する。
                    object[] _par = new object[] { page_control_, CurrentId, ret };
                    // Any CurrentId outside the four progress pages falls back to the main menu.
                    PageId page_id = PageId.MAIN_MENU;
                    if (CurrentId == PageId.SETTING_PROGRESS)           // from setting.
                    {
                        Logger.Debug(string.Format("setting ret: {0}", ret));
                        page_id = PageId.SETTING_RESULT;
                    }
                    else if (CurrentId == PageId.RESET_PROGRESS)        // from reset.
                    {
                        page_id = PageId.RESET_RESULT;
                    }
                    else if (CurrentId == PageId.DIAGNOSIS_PROGRESS)    // from diagnosis.
                    {
                        page_id = PageId.DIAGNOSIS_RESULT;
                    }
                    else if (CurrentId == PageId.RESTART_PROGRESS)    // from restart.
                    {
                        page_id = PageId.RESTART_RESULT;
                    }

                    page_control_.PageMove(page_id, _par);
                    cache_text_ = "";
                    NotifyText("", eTextMode.OverWrite);
                });
            };
            process.BeginInvoke(null, null);
        }

        private bool execute(object[] param)
        {
            return execute_internal(param);
        }
    }
}
