/*
 * Hosts a progress page that runs a command sequence off the UI thread and shows a growing text
 * log of each step. Page_Loaded starts execute on a worker, which calls the overridable
 * execute_internal. Subclasses chain executeCommand calls: each starts a command through
 * CommandFactory on another worker, then blocks in displayProgress until the UI thread clears
 * is_running_. All text goes through NotifyText, which edits cache_text_ under a lock and then
 * marshals the redraw onto the dispatcher. When the sequence ends, the page moves to the restart
 * result page with the overall result and resets its text.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using InitializationTool.src.command;
using InitializationTool.src.control;
using InitializationTool.src.logger;
using System.Threading;
using System.Windows.Threading;



namespace InitializationTool.src.page
{
    /// <summary>
    /// restartprogresspage.xaml の相互作用ロジック
    /// </summary>
    public partial class RestartProgressPage : Page
    {

        /// <summary>
        /// Label text for each command id, covering both the setting and reset commands. The CCM
        /// label embeds the address as it was when the page was constructed.
        /// </summary>
        private Dictionary<CommandId, string> result_key_list;

        /// <summary>
        /// True while a command started by executeCommand is running. It is set on the calling
        /// thread before the worker starts and cleared on the UI thread after the command returns.
        /// </summary>
        protected bool is_running_;
        private CommandFactory factory_;
        private PageControl page_control_;
        /// <summary>
        /// Full text of the progress box. It starts null, which the Add and LineBreak modes treat
        /// as empty.
        /// </summary>
        private string cache_text_;
        protected RxSettings settings_ { get; set; }

        /// <summary>
        /// Static, so text updates from every instance of this page are serialized through one
        /// lock.
        /// </summary>
        private static object lock_obj_ = new object();

        //モード設定用Enum
        public enum eTextMode : int
        {
            /// <summary>
            /// 追加
            /// </summary>
            Add = 1,
            /// <summary>
            /// 上書き
            /// </summary>
            OverWrite,
            /// <summary>
            /// 最終行を上書き
            /// </summary>
            OneLineOverWrite,
            /// <summary>
            /// 改行して追加
            /// </summary>
            LineBreak
        }

        public RestartProgressPage(PageControl page_control, RxSettings settings)
        {
            InitializeComponent();

            factory_ = new CommandFactory();

            page_control_ = page_control;
            settings_ = settings;

            result_key_list = new Dictionary<CommandId, string>()
            {
                { CommandId.CMD_ID_SETTING_GET_SERIAL_NUM, "GetSerialNo :" },
                { CommandId.CMD_ID_SETTING_REGISTRY, "SettingConfig :" },
                { CommandId.CMD_ID_SETTING_START_SERVICE, "Service Start :" },
                { CommandId.CMD_ID_SETTING_CONNECT_CCM, string.Format("Connect to CCM ({0}) :", settings.RX_CCMAddress) },
                { CommandId.CMD_ID_SETTING_CHECK_MSQ, "MSQ Check :" },

                { CommandId.CMD_ID_RESET_INIT_RX_SETTING, "Initialize Rx Setting :" },
                { CommandId.CMD_ID_RESET_DELETE_CACHE, "CacheFile(Log) Delete :" },
                { CommandId.CMD_ID_RESET_STOP_SERVICE, "RxServer Stop :" },
            };


            // いらないコマンドを無効にする
            CommandBindings.Add(new CommandBinding(NavigationCommands.Refresh, DoNothing));
            CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseBack, DoNothing));
            CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseForward, DoNothing));
            CommandBindings.Add(new CommandBinding(NavigationCommands.NextPage, DoNothing));
            CommandBindings.Add(new CommandBinding(NavigationCommands.PreviousPage, DoNothing));
        }

        /// <summary>
        /// The empty Executed handler makes the bindings handle those navigation commands at this
        /// page, so nothing happens when they are invoked.
        /// </summary>
        private void DoNothing(object sender, ExecutedRoutedEventArgs e)
        {
        }



        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // A non-empty progress box means the sequence has already run or is running, so a
            // repeated Loaded event does not start it twice.
            if (prog_text_.Text.Length != 0)
            {
                return;
            }

            var dispatcher = Dispatcher;

            // Runs on a thread-pool thread so the blocking steps and their sleeps don't freeze the
            // UI. Only the page move and the text reset are sent back to the dispatcher.
            Action run_execute = () => {
                object[] p = { settings_ };
                bool ret = execute(p);
                dispatcher.Invoke(() => {
                    // The result page receives the page control, this page's CurrentId and the
                    // true/false outcome of the sequence.
                    object[] param = { page_control_, CurrentId, ret };
                    page_control_.PageMove(PageId.RESTART_RESULT, param);
                    // Clearing both the cache and the box lets the sequence run again the next
                    // time this page is loaded.
                    cache_text_ = "";
                    NotifyText("", eTextMode.OverWrite);
                });
            };
            run_execute.BeginInvoke(null, null);
        }

        private bool execute(object[] param)
        {
            return execute_internal(param);
        }

        protected virtual bool execute_internal(object[] param) {
            return true;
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
                        if (cache_text_ != null && 0 < cache_text_.Length)
                        {
                            cache_text_ += "\r\n" + text;
                        }
                        else
                        {
                            cache_text_ += text;
                        }
                        break;

                    case eTextMode.OneLineOverWrite:
                        // Rebuilds the text with its last line replaced. For example, lines "A"
                        // and "B.." with text "B..." become "A" and "B...". Empty entries are
                        // dropped, so any blank lines in the cache disappear in the rebuild.
                        string[] temp = cache_text_.Split(new string[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries);
                        if (0 < temp.Length)
                        {
                            temp[temp.Length - 1] = text;
                            cache_text_ = "";
                            for (int i = 0; i < temp.Length; i++)
                            {
                                if (0 < i)
                                {
                                    cache_text_ += "\r\n";
                                }
                                cache_text_ += temp[i];
                            }
                        }
                        else
                        {
                            // With no non-empty lines to replace, the text is simply appended.
                            cache_text_ += text;
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        public string NotifyText(string notify_str, eTextMode mode)
        {
            var dispatcher = Dispatcher;

            updateText(notify_str, mode);

            // The redraw is posted from a worker and reads cache_text_ only when it runs, so it
            // can show text added after this call. The return value is the cache right after this
            // update.
            Action drawthread = () =>
            {
                dispatcher.Invoke(() =>
                {
                    prog_text_.Text = cache_text_;
                });
            };
            drawthread.BeginInvoke(null, null);

            return cache_text_;
        }



        protected bool executeCommand(object[] param, CommandId id, Action<string> func, string msg)
        {
            Logger.Debug("executeCommand enter.");

            var dispatcher = Dispatcher;

            // The worker captures this variable. It is read below only after displayProgress has
            // seen is_running_ go false, and the worker assigns ret before it asks the UI thread
            // to clear that flag.
            bool ret = false;
            // 非同期でコマンド実行
            Action run_command = () => {
                ret = factory_.Execute(id, param);

                dispatcher.Invoke(() => {
                    is_running_ = false;
                });
            };
            // Must be set before the worker starts. Otherwise displayProgress could see false,
            // return before the command runs, and the initial false would be reported.
            is_running_ = true;
            run_command.BeginInvoke(null, null);


            // The callback must block until is_running_ is false. A callback that returned at once
            // would make this method return false whatever the command's outcome.
            func(msg);

            Logger.Debug(string.Format("executeCommand exit. ret: {0}", ret));
            return ret;
        }

        protected void displayProgress(string base_str)
        {
            Logger.Debug("displayProgress enter.");

            NotifyText(base_str, eTextMode.LineBreak);

            // Each pass overwrites the last line with one, two, then three dots at 500 ms
            // intervals, e.g. "MSQ Checking." up to "MSQ Checking...", then starts again at one
            // dot. The inner check stops within one interval of the command finishing.
            while(is_running_)
            {
                string dot = "";
                for (int i = 0; i < 3; i++)
                {
                    if (!is_running_)
                    {
                        break;
                    }
                    dot += ".";
                    NotifyText(base_str + dot, eTextMode.OneLineOverWrite);

                    System.Threading.Thread.Sleep(500);
                }
            }
 
            Logger.Debug("displayProgress exit.");
 
        }

        protected void notifyResultText(bool ret)
        {
            Logger.Debug("notifyResultText enter.");

            // Appends an indented OK or NG on its own line under the step's label.
            NotifyText(string.Format("       {0}.", (ret ? "OK" : "NG")), eTextMode.LineBreak);

            Logger.Debug("notifyResultText exit.");
        }

        protected PageId CurrentId { get; set; }
    }
}
