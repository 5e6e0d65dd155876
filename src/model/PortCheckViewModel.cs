/*
 * Exposes the port-check model and a firewall rule model to the window through commands. The usual
 * path is RulePrepareStartCommand: it registers a rule for each checked side and applies the
 * rules. On success it starts a one-second timer whose single tick starts the port check and
 * raises NotifyPortCheckStart; if applying fails, the rules are removed again. The cancel and
 * finalize commands stop the check and remove the rules, and the finalize path ends with the
 * control model's NotifyFinalize, which this class forwards as NotifyModelFinalize. The end of a
 * check forces a command requery, so CanExecute results follow the model's state.
 */
using System;
using System.Windows.Input;
using System.Windows;


namespace InitializationTool.src.model
{
    public class PortCheckViewModel : BasicPropertyChange
    {
        // Model finalize 通知用デリゲート
        public delegate void DelegateNotifyModelFinalize();
        public DelegateNotifyModelFinalize NotifyModelFinalize;

        public delegate void DelegateNotifyPortCheckStart();
        public DelegateNotifyPortCheckStart NotifyPortCheckStart;

        private System.Windows.Threading.DispatcherTimer checkStartTimer;

        public PortCheckViewModel()
        {
            NotifyModelFinalize = null;
            NotifyPortCheckStart = null;

            _model = new PortCheckControlModel();
            _ruleModel = new FireWallRuleModel();
            _startPortCheckCommand = new DelegateCommand(PortCheckStartExecute, CanPortCheckStartExecute);
            _cancelPortCheckCommand = new DelegateCommand(PortCheckCancelExecute, CanPortCheckCancelExecute);
            _rulePrepareStartCommand = new DelegateCommand(RulePrepareStartExecute, CanRulePrepareStartExecute);
            _rulePrepareCancelCommand = new DelegateCommand(RulePrepareCancelExecute, CanRulePrepareCancelExecute);
            _modelFinalizeCommand = new DelegateCommand(ModelFinalizeExecute, CanModelFinalizeExecute);

            _model.NotifyCheckEnd += delegate
            {
                // Command availability depends on NowModelState and the helpers, which WPF does
                // not watch by itself, so a requery is forced when a run ends.
                CommandManager.InvalidateRequerySuggested();
            };

            _model.NotifyFinalize += delegate
            {
                // NotifyModelFinalize is invoked without a null check, so it must be set before
                // finalize is reached.
                this.NotifyModelFinalize();
            };

            // 1秒後に通知する
            this.checkStartTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Normal);
            this.checkStartTimer.Interval = TimeSpan.FromSeconds(1);
            this.checkStartTimer.Tick += delegate
            {
                // TickでTimerの停止の影響がある見たいなので, ここでTimerを停止する
                if (this.checkStartTimer.IsEnabled)
                {
                    this.checkStartTimer.Stop();
                    // The check starts directly here, without re-asking CanPortCheckStartExecute.
                    this.PortCheckStartExecute();
                    this.NotifyPortCheckStart();
                }
            };

            // 前回起動時に, ルール適用されっぱなしだったら, ここで除外させる.
            
            this.RuleModel.RemoveFirewallRule();

        }

        private PortCheckControlModel _model;

        public PortCheckControlModel Model
        {
            get { return _model; }
        }

        private FireWallRuleModel _ruleModel;

        public FireWallRuleModel RuleModel
        {
            get { return _ruleModel; }
        }

        public void AllValidationCheckCommand()
        {
            this._model.InputPropertyValidationUpdate();
        }

        private DelegateCommand _startPortCheckCommand;
        public DelegateCommand StartPortCheckCommand
        {
            get { return _startPortCheckCommand; }
        }
        private void PortCheckStartExecute()
        {
            // Called directly, this starts the check at once without adding firewall rules.
            this.Model.PortCheckStart();
        }
        private bool CanPortCheckStartExecute()
        {
            return this.Model.IsCanPortCheckStart();
        }

        private DelegateCommand _cancelPortCheckCommand;

        public DelegateCommand CancelPortCheckCommand
        {
            get { return _cancelPortCheckCommand; }
        }

        private void PortCheckCancelExecute()
        {
            // チェックをキャンセルする
            this.Model.PortCheckCancel();

            // ファイアウォール設定からルールを除外する
            this.RuleModel.RemoveFirewallRule();
        }
        private bool CanPortCheckCancelExecute()
        {
            
            // Cancel is always enabled; the model kills helpers only while a check is running, but
            // the rules are removed either way.
            return true;
        }

        // rule module 展開開始
        private DelegateCommand _rulePrepareStartCommand;

        public DelegateCommand RulePrepareStartCommand
        {
            get { return _rulePrepareStartCommand; }
        }

        private void RulePrepareStartExecute()
        {
            // modelからルール適用用の情報を取得し, Firewallに送信する. 
            if (this.Model.CCMModel.IsChecked)
            {
                // Each rule takes the protocol, begin port and port count, the same block that
                // helper's checker probes.
                RuleModel.AddRuleInfo(new FireWallRuleInfo() 
                {
                    Protocol = this.Model.CCMModel.ProcessArgumentsProtocolName,
                    BeginNumber = this.Model.CCMModel.BeginNumber,
                    PortMaxNum = this.Model.CCMModel.PortMaxNum,
                });
            }

            if (this.Model.RxModel.IsChecked)
            {
                RuleModel.AddRuleInfo(new FireWallRuleInfo()
                {
                    Protocol = this.Model.RxModel.ProcessArgumentsProtocolName,
                    BeginNumber = this.Model.RxModel.BeginNumber,
                    PortMaxNum = this.Model.RxModel.PortMaxNum,
                });
            }
            
            // firewall設定に失敗したら, ルール除外操作を行って, チェックを走らせない.
            if (RuleModel.SetFirewallRule())
            {
                // 反映のためにはある程度時間が必要なので, 1秒後にチェック開始する. これはmodelではなくタイマーで持ってるので...
                this.checkStartTimer.Start();
            }
            else
            {
                this.RuleModel.RemoveFirewallRule();
            }
        }
        private bool CanRulePrepareStartExecute()
        {
            // Rule preparation needs both a startable check and a rule model that is not busy.
            return this.Model.IsCanPortCheckStart() && (!this.RuleModel.IsBusy);
        }

        // rule module 展開破棄
        private DelegateCommand _rulePrepareCancelCommand;

        public DelegateCommand RulePrepareCancelCommand
        {
            get { return _rulePrepareCancelCommand; }
        }

        private void RulePrepareCancelExecute()
        {
            // タイマーを停止し, ルールを除外する
            this.checkStartTimer.Stop();
            this.RuleModel.RemoveFirewallRule();
        }

        private bool CanRulePrepareCancelExecute()
        {
            return !this.RuleModel.IsBusy;
        }


        // 後始末処理コマンド
        private DelegateCommand _modelFinalizeCommand;

        public DelegateCommand ModelFinalizeCommand
        {
            get { return _modelFinalizeCommand;}
        }

        private void ModelFinalizeExecute()
        {
            // プロトコルチェックを中止する
            this.checkStartTimer.Stop();

            // ファイアウォールへのルール除外操作を実行
            this.RuleModel.RemoveFirewallRule();

            // The timer stop and rule removal come first, so a pending tick cannot start a new
            // check during finalize. NotifyModelFinalize then follows at once, or after the killed
            // helper exits.
            this.Model.FinalizePortCheck();
        }
        private bool CanModelFinalizeExecute()
        {
            return true;
        }
    }
}
