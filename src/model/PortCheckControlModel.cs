/*
 * Coordinates a port check over two PortCheckModel helpers: a two-port TCP one and a twenty-port
 * UDP one, each running an external checker process. PortCheckStart resets the results and
 * launches TCP, or UDP alone when TCP is unchecked. When TCP finishes cleanly and UDP is checked,
 * ReceiveProcessEnd chains into UDP; otherwise the run ends with NotifyCheckEnd. Helper callbacks
 * feed GetNowCheckingState, which folds both sides into NowPortCheckState, and
 * ReceiveErrorMessage, which keeps the first error and cancels both helpers. NowModelState is the
 * shared state that start, cancel, finalize and process-end handling all read and write, and
 * NotifyCheckEnd and NotifyFinalize are invoked without a null check, so both must be set
 * beforehand.
 */
namespace InitializationTool.src.model
{
    // mainwindowの入力情報を管理したい
    public class PortCheckControlModel : BasicPropertyChange
    {
        // チェック終了通知用デリゲート宣言
        public delegate void DelegateNotifyCheckEnd();

        /// <summary>
        /// Raised when a run completes, is cancelled or stops after an error, each time just before
        /// NowModelState returns to IDLE.
        /// </summary>
        public DelegateNotifyCheckEnd NotifyCheckEnd;

        public delegate void DelegateNotifyFinalize();

        /// <summary>
        /// Raised once finalize completes: from FinalizePortCheck when nothing is running, or from
        /// ReceiveProcessEnd after the killed helper has exited.
        /// </summary>
        public DelegateNotifyFinalize NotifyFinalize;

        /// <summary>
        /// ReceiveProcessEnd uses this state to decide whether a finished helper chains into the
        /// UDP check, ends the run, or completes a finalize.
        /// </summary>
        public enum ModelState
        {
            /// <summary>
            /// The state every completed, cancelled or finalized run returns to;
            /// IsCanPortCheckStart allows a new start only from here.
            /// </summary>
            IDLE,
            CANCELING,  // 実行中に, キャンセルされたとき
            FINALIZE,  // 次のプロトコルの待ち受け実行中に, finalizeされたとき. これは該当しない項目.
            PROCESS_RUNNING,  // 通常の動作中
        }

        // モデル内状態管理用
        public ModelState NowModelState { get; private set; }

        // コンストラクタ
        public PortCheckControlModel()
        {
            NowModelState = ModelState.IDLE;
            _nowPortCheckState = CheckState.IDLE;
            _isRxCheckEnd = false;
            _isCcmCheckEnd = false;
            _errorMessage = "";

            NotifyCheckEnd = null;
            NotifyFinalize = null;

            // model内部の設定
            _ccmModel = new PortCheckModel(2, "TCP");
            // The TCP helper above covers two consecutive ports and this UDP helper covers twenty.
            // Each protocol string picks the checker's -t or -u switch and must match the protocol
            // field of the RESULT lines that checker prints.
            _rxModel = new PortCheckModel(20, "UDP");

            // model内部の通知デリゲートの設定
            _ccmModel.NotifyPortCheckResult += this.GetNowCheckingState;
            // Both helpers share the same three handlers; ReceiveProcessEnd tells them apart by
            // the protocol name passed in.
            _rxModel.NotifyPortCheckResult += this.GetNowCheckingState;
            _ccmModel.NotifyErrorMessage += this.ReceiveErrorMessage;
            _rxModel.NotifyErrorMessage += this.ReceiveErrorMessage;
            _ccmModel.NotifyProcessEnd += this.ReceiveProcessEnd;
            _rxModel.NotifyProcessEnd += this.ReceiveProcessEnd;

            // A host name typed into the TCP helper is copied into the UDP helper until the UDP
            // host is edited separately; see PortCheckModel.OnHostNamePropertyChanged.
            _ccmModel.PropertyChanged += _rxModel.OnPropertyChanged;
        }

        private PortCheckModel _ccmModel;

        public PortCheckModel CCMModel
        {
            get { return _ccmModel; }
        }

        private PortCheckModel _rxModel;

        public PortCheckModel RxModel
        {
            get { return _rxModel; }
        }

        private CheckState _nowPortCheckState;
        
        public CheckState NowPortCheckState
        {
            get { return _nowPortCheckState; }
            set
            {
                if (_nowPortCheckState != value)
                {
                    _nowPortCheckState = value;
                    RaisePropertyChanged("NowPortCheckState");
                }
            }
        }

        private bool _isRxCheckEnd;
        /// <summary>
        /// Rx側がチェック終了したらtrue, 未実施or実施中ならfalseを返す
        /// </summary>
        public bool IsRxCheckEnd
        {
            get { return _isRxCheckEnd; }
            set
            {
                if (_isRxCheckEnd != value)
                {
                    _isRxCheckEnd = value;
                    RaisePropertyChanged("IsRxCheckEnd");
                }
            }
        }
        
        private bool _isCcmCheckEnd;
        /// <summary>
        /// CCM側がチェック終了したらtrue, 未実施or実施中ならfalseを返す
        /// </summary>
        public bool IsCcmCheckEnd
        {
            get { return _isCcmCheckEnd; }
            set
            {
                if (_isCcmCheckEnd != value)
                {
                    _isCcmCheckEnd = value;
                    RaisePropertyChanged("IsCcmCheckEnd");
                }
            }
        }

        private string _errorMessage;

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                    RaisePropertyChanged("ErrorMessage");
                }
            }
        }

        public bool IsProcessRunning
        {
            // True while either helper still holds a checker process; it turns false only after
            // that helper's exit handler has run on the UI thread.
            get { return CCMModel.Running || RxModel.Running; }
        }

        /// <summary>
        /// CCM, Rxのモデルから現在の状態を取得する
        /// </summary>
        private void GetNowCheckingState()
        {
            // Runs after every RESULT or END line from either helper. The end flags are true only
            // for OK or NG, so an unchecked side, which reports UNCHECKED, never shows as ended.
            CheckState stateCcm = CCMModel.GetNowCheckingState();
            this.IsCcmCheckEnd = (stateCcm == CheckState.OK) || (stateCcm == CheckState.NG);

            CheckState stateRx = RxModel.GetNowCheckingState();
            this.IsRxCheckEnd = (stateRx == CheckState.OK) || (stateRx == CheckState.NG);

            // RUNNING on either side leaves NowPortCheckState as it was (RUNNING since
            // PortCheckStart); otherwise NG wins, otherwise OK. UNCHECKED counts as neither, so
            // TCP OK with UDP unchecked gives OK, and TCP NG with UDP still RUNNING gives no
            // change until UDP ends.
            if ((stateCcm == CheckState.RUNNING) || (stateRx == CheckState.RUNNING))
            {
                return; // どちらかが動作中ならば, 動作中のまま
            }
            else if((stateCcm == CheckState.NG) || (stateRx == CheckState.NG))
            {
                this.NowPortCheckState = CheckState.NG;     // どちらかが, NGならNG
            }
            else
            {
                this.NowPortCheckState = CheckState.OK;     // それ以外はOK
            }
        }

        /// <summary>
        /// プロセスから受信したエラーメッセージを取得
        /// </summary>
        private void ReceiveErrorMessage(string errorMessage)
        {
            // 通常どちらもがチェック中になることはない。
            // 先についた方のエラーを扱うことにする
            if ((this.ErrorMessage == "") && (errorMessage != ""))
            {
                // Only the first non-empty error since PortCheckStart cleared ErrorMessage is
                // taken; any later message is ignored.
                InitializationTool.src.logger.Logger.Error("recieve error message, " + errorMessage);

                this.ErrorMessage = errorMessage;
                // Outside a running check the message is still stored, but no cancel is issued.
                if (this.NowModelState == ModelState.PROCESS_RUNNING)
                {
                    // Setting CANCELING before the kills makes the helpers' later process-end
                    // callbacks close the run instead of chaining into UDP.
                    this.NowModelState = ModelState.CANCELING;
                    this.CCMModel.PortCheckCancel();
                    this.RxModel.PortCheckCancel();

                    // check途中でのエラーなら状態はNGと返す
                    this.NowPortCheckState = CheckState.NG;
                }
            }
        }

        /// <summary>
        /// モデル側からプロセス終了通知を受け取る
        /// </summary>
        private void ReceiveProcessEnd(string protocolName)
        {
            // Runs on the UI thread from a helper's exit handler, once per finished checker
            // process.
            InitializationTool.src.logger.Logger.Debug("ReceiveProcessEnd. " + protocolName + " check end.");
            switch (this.NowModelState)
            {
                // With no run pending, an exit that arrives here is ignored.
                case ModelState.IDLE:
                    
                    break;
                case ModelState.PROCESS_RUNNING:
                
                    // TCP is always the first leg, so its end either chains into UDP or closes the
                    // run. A UDP end always closes it, whether UDP ran alone or after TCP.
                    if (protocolName == "TCP")
                    {
                        // TCPがエラーなく終了し, かつ UDPのチェックが有効なら
                        if (this.ErrorMessage == "" && this.RxModel.IsChecked)
                        {
                            InitializationTool.src.logger.Logger.Debug("ReceiveProcessEnd. UDP check start.");
                            // NowModelState stays PROCESS_RUNNING, so the UDP exit comes back
                            // through this same branch and ends the run.
                            this.RxModel.PortCheckStart();      // UDPのチェック開始
                        }
                        else
                        {
                            InitializationTool.src.logger.Logger.Debug("ReceiveProcessEnd. check completed.");
                            this.NotifyCheckEnd.Invoke();
                            this.NowModelState = ModelState.IDLE;        // すべてのチェック終了
                        }
                    }
                    else if (protocolName == "UDP")
                    {
                        InitializationTool.src.logger.Logger.Debug("ReceiveProcessEnd. check completed.");
                        this.NotifyCheckEnd.Invoke();
                        this.NowModelState = ModelState.IDLE;            // 終了
                    }

                    break;
                // Reached after ReceiveErrorMessage or PortCheckCancel killed the helper.
                // NotifyCheckEnd still fires so the listener can react to the end of the run.
                case ModelState.CANCELING:

                    // キャンセルされていたら終了
                    InitializationTool.src.logger.Logger.Debug("ReceiveProcessEnd. check canceled.");
                    this.NotifyCheckEnd.Invoke();
                    this.NowModelState = ModelState.IDLE;

                    break;
                // Reached when FinalizePortCheck killed a live helper; the finalize notification
                // waits for that process to exit.
                case ModelState.FINALIZE:
                    // モデルを初期化して, 終了すること
                    InitializationTool.src.logger.Logger.Debug("ReceiveProcessEnd. check filalize.");
                    this.NotifyFinalize.Invoke();
                    this.NowModelState = ModelState.IDLE;

                    break;
            }
        }

        /// <summary>
        /// ポートチェックを開始する
        /// </summary>
        public void PortCheckStart()
        {
            //チェック結果の初期化
            this.NowModelState = ModelState.PROCESS_RUNNING;
            // Results and ErrorMessage are reset first so per-port states start at IDLE and
            // ReceiveErrorMessage accepts a new first error.
            this.NowPortCheckState = CheckState.RUNNING;
            this.IsCcmCheckEnd = false;
            this.IsRxCheckEnd = false;
            this.ErrorMessage = "";
            // Clearing both helpers sets every port to IDLE, which GetNowCheckingState reports as
            // RUNNING until the checker answers.
            this.CCMModel.StateAllClear();
            this.RxModel.StateAllClear();

            // 開始時に CCMが無効なら, Rxを開始. 双方無効なら何もしない
            if (this.CCMModel.IsChecked)
            {
                // Only one helper is started here; when TCP is checked, UDP follows from
                // ReceiveProcessEnd. IsCanPortCheckStart rejects the case where neither side is
                // checked.
                this.CCMModel.PortCheckStart();
            }
            else if (this.RxModel.IsChecked)
            {
                // With UDP alone, its exit closes the run directly in ReceiveProcessEnd.
                this.RxModel.PortCheckStart();
            }
        }

        /// <summary>
        /// ポートチェックをキャンセルする
        /// </summary>
        public void PortCheckCancel()
        {
            // Only a running check moves to CANCELING; the end of that run is then reported from
            // ReceiveProcessEnd once the killed process exits.
            if (this.NowModelState == ModelState.PROCESS_RUNNING)
            {
                // プロセスが実行中の場合, キャンセル状態になる
                this.NowModelState = ModelState.CANCELING;

                // どちらかのプロセスが動いていたら, キャンセルさせる
                this.CCMModel.PortCheckCancel();
                // PortCheckModel.PortCheckCancel kills only when its helper holds a process, so
                // calling both covers whichever leg is active.
                this.RxModel.PortCheckCancel();
            }
            else
            {
                this.NowModelState = ModelState.IDLE;       // 実行中ではない状態ならば, 何もしない
            }

            // 状態を初期化
            this.NowPortCheckState = CheckState.IDLE;
        }

        /// <summary>
        /// A start needs an idle model, at least one checked side and each helper's own check. That
        /// check means no validation errors and, for a checked side, a host, a begin port and no
        /// running process.
        /// </summary>
        public bool IsCanPortCheckStart()
        {
            if (this.NowModelState != ModelState.IDLE)
            {
                return false;
            }

            if (!this.CCMModel.IsChecked && !this.RxModel.IsChecked)
            {
                return false;
            }

            return this.CCMModel.IsCanPortCheckStart() && this.RxModel.IsCanPortCheckStart();
        }

        /// <summary>
        /// 呼び出し先でモデルの後始末を実行させるメソッド. 呼び出されたらモデルのFinalizeへ. 
        /// </summary>
        public void FinalizePortCheck()
        {
            // With a live run, or a cancelled one whose helper has not yet exited, NotifyFinalize is
            // deferred to ReceiveProcessEnd in the FINALIZE state; otherwise it fires here
            // immediately.
            if (this.NowModelState == ModelState.PROCESS_RUNNING || this.NowModelState == ModelState.CANCELING)
            {
                // プロセスが実行中の場合, キャンセル状態になる
                this.NowModelState = ModelState.FINALIZE;

                // どちらかのプロセスが動いていたら, キャンセルさせる
                this.CCMModel.PortCheckCancel();
                this.RxModel.PortCheckCancel();
            }
            else
            {
                // With nothing to wait for, finalize completes synchronously here.
                this.NowModelState = ModelState.IDLE;
                this.NotifyFinalize.Invoke();
            }

            // 状態を初期化
            this.NowPortCheckState = CheckState.IDLE;
        }

        /// <summary>
        /// 入力されたプロパティ情報を再通知する
        /// </summary>
        public void InputPropertyValidationUpdate()
        {
            // Re-raises the validation state of each helper's BeginNumber and HostName inputs.
            this.CCMModel.InputPropertyValidationUpdate();
            this.RxModel.InputPropertyValidationUpdate();
        }
    }
}
