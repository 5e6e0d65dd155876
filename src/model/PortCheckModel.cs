/*
 * Drives one external checker process, AssistTool.exe, which probes PortMaxNum consecutive ports
 * from BeginNumber on HostName over TCP or UDP, and keeps a per-port CheckState list for the UI.
 * PortCheckStart clears the list and launches the process. Its standard output is read line by
 * line and parsed into RESULT, ERROR or END messages, which become indexer updates and
 * NotifyPortCheckResult or NotifyErrorMessage callbacks. When the process exits, a handler
 * disposes it on the UI thread and raises NotifyProcessEnd with the protocol name. The class also
 * validates the host and begin-port inputs through InputChecker, and can follow another model's
 * host name via OnPropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Diagnostics;
using System.Net.NetworkInformation;
using InitializationTool.Properties;
using InitializationTool.src.logger;

namespace InitializationTool.src.model
{
    public class PortCheckModel : BasicPropertyChange
    {
        // エラーメッセージ受信通知用デリゲート宣言
        public delegate void DelegateNotifyErrorMessage(string message);
        public DelegateNotifyErrorMessage NotifyErrorMessage;

        // ポートチェック結果通知用デリゲート宣言
        public delegate void DelegateNotifyPortCheckResult();
        /// <summary>
        /// Raised after each RESULT line and after END, on the thread that delivers process output
        /// rather than the UI thread.
        /// </summary>
        public DelegateNotifyPortCheckResult NotifyPortCheckResult;

         public delegate void DelegateNotifyProcessEnd(string protocolName);
         /// <summary>
         /// Raised on the UI thread after the exited process has been disposed, carrying
         /// ProcessArgumentsProtocolName.
         /// </summary>
         public DelegateNotifyProcessEnd NotifyProcessEnd;

        /// <summary>
        /// Process側からの通知タイプ
        /// </summary>
        private enum ReceiveCUIMessageType
        {
            UNKNOWN,
            RESULT,
            ERROR,
            END,
        }


        /// <summary>
        /// Set when ProcessStart creates a process and cleared by the exit handler or a failed
        /// start; Running and PortCheckCancel test it for null.
        /// </summary>
        protected Process assistToolProcess;  // チェック用プロセス

        // コンストラクタ
        public PortCheckModel(int maxNum, string protocolName)
        {
            NotifyErrorMessage = null;
            NotifyPortCheckResult = null;
            NotifyProcessEnd = null;
            assistToolProcess = null;

            PortMaxNum = maxNum;
            ProcessArgumentsProtocolName = protocolName;

            // ポート状態の初期化
            _portState = new List<CheckState>();
            // One entry per port, with index 0 standing for BeginNumber; entries are later
            // overwritten but the list length never changes.
            for (int index = 0; index < PortMaxNum; index++)
            {
                _portState.Add(CheckState.IDLE);
            }

            _hostName = "";
            _beginNumber = "";
            _endNumber = "";
            _isChecked = true;
        }

        /// <summary>
        /// 当該Modelが動作中か
        /// </summary>
        public bool Running { get { return assistToolProcess != null; } }

        /// <summary>
        /// 最大ポート番号
        /// </summary>
        public int PortMaxNum { get; private set; }

        /// <summary>
        /// Processに渡すプロトコル(UDP/TCP)の文字列
        /// </summary>
        public string ProcessArgumentsProtocolName { get; private set; }

        private string _beginNumber;

        /// <summary>
        /// 開始ポート番号の実体
        /// </summary>
        public string BeginNumber
        {
            get { return _beginNumber; }
            set
            {
                if (_beginNumber != value)
                {
                    _beginNumber = value;
                    // A new begin port also recomputes EndNumber from the same string and raises
                    // it here, because the EndNumber setter raises nothing itself.
                    RaisePropertyChanged("BeginNumber");

                    // EndNumberに強制通知
                    this.EndNumber = value;
                    RaisePropertyChanged("EndNumber");

                    // 入力チェック
                    string message = InputChecker.InputCheckPortNumber(value, PortMaxNum);
                    if (HasErrors || (message != ""))
                    {
                        UpdateValidationError("BeginNumber", "");   // エラーログのがらくたを処理
                    }
                    // InputChecker returns an empty message for valid input; afterwards the
                    // derived BeginNumberForChecking is re-raised.
                    UpdateValidationError("BeginNumber", message);

                    // 変更通知
                    RaisePropertyChanged("BeginNumberForChecking"); 

                }
            }
        }

        private string _endNumber;

        /// <summary>
        /// 終了ポート番号の実体
        /// </summary>
        public string EndNumber
        {
            get { return _endNumber; }
            set
            {
                // The assigned value is treated as the first port, and the last port of the block
                // is stored. Begin "5000" with PortMaxNum 20 gives "5019", and with 2 gives
                // "5001"; a non-numeric value stores an empty string.
                int number = 0;
                if (Int32.TryParse(value, out number))
                {
                    number += PortMaxNum - 1;
                    _endNumber = number.ToString();
                }
                else
                {
                     _endNumber = "";
                }
            }
        }

        private string _hostName;

        /// <summary>
        /// ホスト名の実体
        /// </summary>
        public string HostName {

            get { return _hostName; }

            set {
                if (_hostName != value) {
                    _hostName = value;
                    RaisePropertyChanged("HostName");       // 入力を保持

                    // 入力チェック
                    string message = InputChecker.InputCheckHostName(value);
                    if (HasErrors || (message != ""))
                    {
                        UpdateValidationError("HostName", "");  // エラーログのがらくたを処理
                    }
                    UpdateValidationError("HostName", message);

                    RaisePropertyChanged("HostNameForChecking");        // バインドしていない場合, 自分で変更通知をしなければならない
                }
            }
        }

        public string HostNameForChecking
        {
            get
            {
                // An unchecked side shows "not checked" instead of its host; the stored host is
                // kept for when the side is checked again.
                if (!IsChecked)
                {
                    return "not checked";
                }
                return _hostName;
            }
        }

        public string BeginNumberForChecking
        {
            get
            {
                // An unchecked side shows an empty begin port, while _beginNumber keeps its value.
                if (!IsChecked)
                {
                    return "";
                }
                return _beginNumber;
            }
        }

        private bool _isChecked;

        /// <summary>
        /// チェック対象か, ではないか.
        /// </summary>
        public bool IsChecked {
            get { return _isChecked;}
            set {
                // There is no equality guard, so every assignment re-runs validation and raises
                // all notifications.
                _isChecked = value;
                RaisePropertyChanged("IsChecked");
                
                // check状態の切り替わりを警告する
                if(value){
                // Trueの時, (入力状態のvalidation情報はすべて保存されているので)
                // ハンドリングしていたエラー情報をUIにリロードさせる
                string message = InputChecker.InputCheckPortNumber(this.BeginNumber, this.PortMaxNum);
                UpdateValidationError("BeginNumber", message);

                message = InputChecker.InputCheckHostName(this.HostName);
                UpdateValidationError("HostName", message);
                }
                else
                {
                    // Falseの時, 情報をクリアするが, もとの値は保持しておく
                    UpdateValidationError("BeginNumber", "");
                    UpdateValidationError("HostName", "");
                }

                // モデルの管理情報を強制通知
                RaisePropertyChanged("HostNameForChecking");
                // The ForChecking values depend on IsChecked, so both are raised after every
                // toggle.
                RaisePropertyChanged("BeginNumberForChecking");
            }
        }

        private List<CheckState> _portState;
        /// <summary>
        /// ポート状態管理のインデクサ
        /// </summary>
        public CheckState this[int index]
        {
            // Valid indices run from 0 to PortMaxNum-1; anything else throws
            // ArgumentOutOfRangeException from the list.
            get { return _portState[index]; }
            set
            {
                // Writing the value already held raises nothing, so StateAllClear on an already
                // idle list is silent.
                if (_portState[index] != value)
                {
                    _portState[index] = value;
                    RaisePropertyChanged("Item[]");      // バインドしてるのでこれだけで通知される
                }
            }
        }

        /// <summary>
        /// CUIプロセスを起動する
        /// </summary>
        private void ProcessStart()
        {
            try
            {
                this.assistToolProcess = new Process();
                this.assistToolProcess.StartInfo.FileName = "AssistTool.exe";
                this.assistToolProcess.StartInfo.CreateNoWindow = true;
                this.assistToolProcess.StartInfo.UseShellExecute = false;
                this.assistToolProcess.StartInfo.RedirectStandardOutput = true;
                // Only "TCP" selects -t; any other protocol name selects -u.
                string protocol = (ProcessArgumentsProtocolName == "TCP") ? "-t" : "-u";
                // The arguments are the protocol switch, host, begin port and port count, with a
                // trailing space, for example "-u host 5000 20 ".
                this.assistToolProcess.StartInfo.Arguments = protocol + " " + HostName + " " + BeginNumber + " " + PortMaxNum.ToString() + " ";
                // Asynchronous output lines arrive on a thread-pool thread, so
                // ReceiveProcessOutput runs off the UI thread.
                this.assistToolProcess.OutputDataReceived += ReceiveProcessOutput;
                // Without this, Exited never fires and the helper would stay Running.
                this.assistToolProcess.EnableRaisingEvents = true;
                Logger.Debug(String.Format("{0} {1}",this.assistToolProcess.StartInfo.FileName, this.assistToolProcess.StartInfo.Arguments));

                this.assistToolProcess.Exited += new EventHandler((s, e) =>
                    {
                        // Without a current Application the exit is not handled: there is no
                        // dispose and no NotifyProcessEnd.
                        if (null != Application.Current)
                        {
                            // mainThreadから通知する
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                // NotifyProcessEnd is raised whether or not the field was still
                                // set.
                                if (this.assistToolProcess != null)
                                {
                                    this.assistToolProcess.Close();
                                    this.assistToolProcess.Dispose();
                                    this.assistToolProcess = null;
                                }

                                /* プロセスが終了したこと通知する */
                                NotifyProcessEnd(ProcessArgumentsProtocolName);

                            }));
                        }
                    });

                // プロセスを開始する
                this.assistToolProcess.Start();
                // Asynchronous reading can only begin after Start; from then on each line reaches
                // ReceiveProcessOutput.
                this.assistToolProcess.BeginOutputReadLine();
            }
            catch (Exception e)
            {
                // A failed launch is reported through NotifyErrorMessage; NotifyProcessEnd is not
                // raised from this path.
                Logger.Error("Process start exception : " + e.Message);
                this.assistToolProcess.Close();
                this.assistToolProcess.Dispose();
                this.assistToolProcess = null;

                NotifyErrorMessage(Resources.ErrorMsgProcessStart);
                Logger.Error(Resources.ErrorMsgProcessStart);
            }
        }

        /// <summary>
        /// CUIプロセスからの受信メッセージを処理する
        /// </summary>
        private void ReceiveProcessOutput(object sender, DataReceivedEventArgs e)
        {
            // e.Data is null when the output stream closes; the parser treats that, like an empty
            // line, as UNKNOWN.
            string message = e.Data;

            // 初期化
            int resultPortNumber = 0;
            bool resultIsSuccess = false;
            string errorMessage = "";
            ReceiveCUIMessageType receiveType = ParseReceiveOutput(message, out errorMessage, out resultPortNumber, out resultIsSuccess);

            // メッセージ解析結果により, 分岐
            switch (receiveType)
            {
                case ReceiveCUIMessageType.RESULT:
                    {
                        // The port number is mapped to a list index: with BeginNumber "5000", a
                        // line for port 5003 updates index 3.
                        int index = resultPortNumber - Int32.Parse(this.BeginNumber);
                        CheckState state = (resultIsSuccess) ? CheckState.OK : CheckState.NG;
                        this[index] = state;        // ポートのチェック結果を更新
                        if (null != this.NotifyPortCheckResult)
                        {
                            this.NotifyPortCheckResult();
                        }
                    }
                    break;
                case ReceiveCUIMessageType.END:
                    {
                        // END turns every port the checker never answered, still IDLE or RUNNING,
                        // into NG. After that, GetNowCheckingState stops reporting RUNNING for
                        // this side.
                        for (int index = 0; index < this.PortMaxNum; index++)
                        {
                            CheckState state = this[index];
                            if ((state == CheckState.IDLE) || (state == CheckState.RUNNING))
                            {
                                this[index] = CheckState.NG;    // 全部チェック終わった後, 回答をもつ要素が無いなら, NGを保持する
                            }
                        }

                        if (null != this.NotifyPortCheckResult)
                        {
                            this.NotifyPortCheckResult();
                        }
                    }
                    break;
                case ReceiveCUIMessageType.ERROR:
                    {
                        // Forwarding and logging happen only when a handler is attached. The
                        // checker's literal backslash-n pairs become Environment.NewLine, and its
                        // %0D%0A sequences become a newline; the log keeps the raw text.
                        if (null != this.NotifyErrorMessage)
                        {
                            // Processから受信したメッセージの\nは, そのままだと \\nと受け取られる.
                            string replacedMessage = errorMessage.Replace("\\n", Environment.NewLine);

                            // %0D%0Aは改行として受け取りたい
                           
                            this.NotifyErrorMessage(replacedMessage.Replace("%0D%0A", "\n"));
                            Logger.Info(errorMessage);
                        }
                    }
                    break;
                case ReceiveCUIMessageType.UNKNOWN:
                default:
                    break;



            }
        }

        /// <summary>
        /// プロセスから受け取ったべた文字列を解析する
        /// </summary>
        private ReceiveCUIMessageType ParseReceiveOutput(string message, out string errorMessage, out int resultPortNumber, out bool isSuccess)
        {
            // The outputs default to zero, false and empty, so every UNKNOWN return leaves them
            // neutral.
            resultPortNumber = 0;
            isSuccess = false;
            errorMessage = "";

            // メッセージが空なら, 不明
            if ((message == "") || (message == null))
            {
                return ReceiveCUIMessageType.UNKNOWN;      // 不明
            }

            // メッセージの解析
            // [ERROR | RESULT | END] ... ERRORはエラーメッセージ, RESULTはチェック情報, ENDはプロセス終了, それ以外は不明とする
            string[] split = message.Split(' ');
            // The first space-separated token selects the kind; only the three tokens below are
            // recognised, and anything else is UNKNOWN.
            string result = split[0];

            switch (result)
            {
                case "-ERROR":
                    {
                        // The message is the line with every occurrence of the leading token plus
                        // a space removed; for example, "-ERROR host unreachable" yields "host
                        // unreachable".
                        errorMessage = message.Replace(split[0] + " ", "");
                        Logger.Error("recieve cui message :" + message);
                        return ReceiveCUIMessageType.ERROR;    // エラー
                    }
                case "-END":
                    {
                        Logger.Debug("recieve cui message :" + message);
                        return ReceiveCUIMessageType.END;      // 終了. プロトコルの情報は見てないが, これが出たら, そのまま終了したことが言えているため.
                    }
                case "-RESULT":
                    {
                        Logger.Debug("recieve cui message :" + message);
                        // A RESULT naming the other protocol is ignored, so each helper acts only
                        // on lines for its own protocol.
                        if (split[1] != this.ProcessArgumentsProtocolName)
                        {
                            return ReceiveCUIMessageType.UNKNOWN; // 想定通りのプロトコルではなかった
                        }
                        break;
                    }
                default:
                    return ReceiveCUIMessageType.UNKNOWN;      // 不明
            }

            // 数字でない場合は不明.
            if (Int32.TryParse(split[2], out resultPortNumber) == false)
            {
                return ReceiveCUIMessageType.UNKNOWN;      // 不明
            }

            // 成功/失敗の情報を解析
            switch (split[3])
            {
                // Only the exact tokens "Success." and "NG." count. For example, "-RESULT UDP 5003
                // Success." on the UDP helper returns RESULT with port 5003 and isSuccess true.
                case "Success.":
                    isSuccess = true;
                    break;
                case "NG.":
                    isSuccess = false;
                    break;
                default:
                    return ReceiveCUIMessageType.UNKNOWN;  // 不明
            }

            return ReceiveCUIMessageType.RESULT;           // 出力型
        }


        /// <summary>
        /// チェック開始する
        /// </summary>
        public void PortCheckStart()
        {
            // An unchecked side ignores the call, so no process starts and no process-end callback
            // follows.
            if (IsChecked == true)          // チェックチェック情報が有効であったら
            {
                Logger.Debug("port check start.");
                StateAllClear();
                ProcessStart();
            }
        }

        /// <summary>
        /// チェック中止する
        /// </summary>
        public void PortCheckCancel()
        {
            // プロセスが起動している
            if (this.assistToolProcess != null)
            {
                try
                {
                    // Kill only ends the process; cleanup and NotifyProcessEnd come afterwards
                    // from the exit handler.
                    this.assistToolProcess.Kill();
                    Logger.Debug("process kill");

                }
                catch (Exception exp)
                {
                    // A kill failure is only logged.
                    Logger.Warn("process kill Exception" + exp.Message);
                }
            }
            Logger.Debug("port check cancel");
        }

        /// <summary>
        /// ポートの状態情報を初期化する
        /// </summary>
        public void StateAllClear()
        {
            // Each port is reset through the indexer, so bindings see every change.
            for (int index = 0; index < PortMaxNum; index++)
            {
                this[index] = CheckState.IDLE;
            }
        }

        /// <summary>
        /// 動作中のプロトの状態合わせて返す
        /// </summary>
        public CheckState GetNowCheckingState()
        {
            // UNCHECKED when the side is off, then RUNNING if any port is IDLE or RUNNING, then NG
            // if any port failed, else OK. For example, [OK, NG] gives NG, while [NG, IDLE] gives
            // RUNNING.
            CheckState state = CheckState.OK;       // 通常状態
            if (IsChecked)
            {
                for (int index = 0; index < PortMaxNum; index++)
                {
                    CheckState itemState = this[index];

                    if ((itemState == CheckState.IDLE) || (itemState == CheckState.RUNNING))
                    {
                        return CheckState.RUNNING;      // RUNNINGは最優先
                    }
                    else if (itemState == CheckState.NG)
                    {
                        state = itemState;              // OKより, NGを優先
                    }
                }
            }
            else
            {
                // 未チェック
                return CheckState.UNCHECKED;
            }

            return state;
        }

        /// <summary>
        /// チェックできるかどうかを返す
        /// </summary>
        public bool IsCanPortCheckStart()
        {
            // チェック項目にErrorがあったら, チェック開始不可
            if (HasErrors)
            {
                return false;
            }

            // An unchecked side passes this check as long as it has no validation errors.
            if (IsChecked)
            {
                // チェックボックスが有効なら
                if( (BeginNumber == "") || (HostName == "") )
                {
                    return false;
                }

                if (Running)
                {
                    // プロセスが動いていたら
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// モデルに向けて, 入力値を再通知する. 
        /// </summary>
        public void InputPropertyValidationUpdate()
        {
            this.ReNotifyPropertyError("BeginNumber");
            this.ReNotifyPropertyError("HostName");
        }

        /// <summary>
        /// The last host name seen from the master model; it is compared with this model's HostName
        /// to tell whether this model is still following the master.
        /// </summary>
        private string CurrentMasterHostName = "";
        /// <summary>
        /// Once false, host following stays off for the life of this model; nothing sets it back to
        /// true.
        /// </summary>
        private bool IsSameHostName = true;

        /// <summary>
        /// 該当モデルのプロパティに触れたときのイベント
        /// </summary>
        public void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Target Host名が変わったときのアクション
            if (e.PropertyName == "HostName")
            {
                // The new value is read from the sender by reflection on the property named in the
                // event, so the sender must expose a readable string HostName.
                OnHostNamePropertyChanged(sender, e);
            }
        }

        /// <summary>
        /// ホスト名変更時のイベント
        /// </summary>
        private void OnHostNamePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // 実行時のプロパティを取得
            string nowPropertyValue = ((string)sender.GetType().GetProperty(e.PropertyName).GetValue(sender));

            // どちらもがチェック対象. かつ, ホスト情報が同一の時のみ
            if (IsChecked && IsSameHostName)
            {
                // 親要素より先に更新されていたら (HostName名がさっきのcurrent HostNameを同じ)
                if (CurrentMasterHostName == HostName)
                {
                    // Both hosts start empty, so when the master becomes "a", the stored ""
                    // matches and this host becomes "a"; the master's next change is then followed
                    // again.
                    HostName = nowPropertyValue;    // Rxの情報を更新する
                }
                else
                {
                    // A mismatch means this host was edited separately, or the master changed
                    // while this side was unchecked, because the master value below is recorded
                    // even then.
                    IsSameHostName = false;
                }
            }

            // host modelの場合, 通知を更新する
            CurrentMasterHostName = nowPropertyValue;
        }
    }
}
