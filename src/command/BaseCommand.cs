/*
 * Provides the common base for command objects that run steps by command ID, plus helpers that add
 * and remove inbound Windows Firewall allow rules through netsh. Initialize keeps the parameter
 * array, builds a ServiceControl from its first element, and then calls the subclass initialize.
 * Execute looks up a delegate in map_ and passes it that same stored array. Uninitialize tears
 * down in the reverse order. Initialize must run before Execute or Uninitialize, and the base
 * class never assigns map_, so a subclass must fill it.
 */
using InitializationTool.src.control;
using InitializationTool.src.service;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace InitializationTool.src.command
{
    /// <summary>ベースコマンドクラスです。</summary>
    internal abstract class BaseCommand
    {
        /// <summary>パラメータ</summary>
        protected object[] params_;
        /// <summary>コマンドマップ</summary>
        protected Dictionary<CommandId, Func<object[], bool>> map_;
        /// <summary>サービスコントロール</summary>
        protected ServiceControl service_ctrl_;

        /// <summary>コマンドの初期化処理を行います。</summary>
        /// <param name="param">パラメータ</param>
        /// <returns>成功ならtrue,失敗ならfalseを返します。</returns>
        protected abstract bool initialize(object[] param);
        /// <summary>コマンドの初期化解除処理を行います。</summary>
        protected abstract void uninitialize();

        /// <summary>モジュールの初期化処理を行います。</summary>
        /// <param name="param">パラメータ</param>
        /// <returns>成功ならtrue,失敗ならfalseを返します。</returns>
        public bool Initialize(object[] param)
        {
            // Kept so that Execute can hand the same array to every command delegate.
            params_ = param;

            service_ctrl_ = new ServiceControl();
            // param[0] must be an RxSettings. An empty array throws IndexOutOfRangeException and
            // another type throws InvalidCastException, and either happens before the subclass
            // initialize runs.
            RxSettings settings = (RxSettings)param[0];
            service_ctrl_.Initialize(settings);

            // The result comes only from the subclass, so service_ctrl_ stays initialized even
            // when this returns false.
            return this.initialize(param);
        }

        /// <summary>モジュールの初期化解除処理を行います。</summary>
        public void Uninitialize()
        {
            // The subclass is torn down before the service control it may depend on, which
            // reverses the order used in Initialize.
            this.uninitialize();

            // If Initialize never ran, service_ctrl_ is null and this call throws.
            service_ctrl_.Uninitialize();
        }

        /// <summary>各コマンド処理を実行します。</summary>
        /// <param name="id">コマンドID</param>
        /// <returns>成功ならtrue,それ以外はfalseを返します。</returns>
        public bool Execute(CommandId id)
        {
            logger.Logger.Debug(String.Format("start. id: {0}", id));

            Func<object[], bool> func = null;
            // An ID with no entry logs an error and returns false without calling any delegate.
            if (map_.TryGetValue(id, out func))
            {
                // The delegate's result is passed back unchanged.
                bool ret = func(params_);
                logger.Logger.Debug(String.Format("end. id: {0}, ret: {1}", id, ret));
                return ret;
            }

            logger.Logger.Error(String.Format("Invalid CommandId"));
            return false;
        }

        /// <summary>ファイアウォールオープン処理を行います。</summary>
        /// <param name="err_msg">エラーメッセージ</param>
        /// <returns>ファイアウォールオープンに成功したらtrue,失敗ならfalseを返します。</returns>
        protected bool openFireWall(ref string err_msg)
        {
            logger.Logger.Debug("openFireWall enter.");

            // Each executable gets its own try block. A failure on the first returns false before
            // the second rule is touched, and err_msg is written only on failure.
            try
            {
                // sony_sにデバイスアクセスさせる通信を許可
                string install_dir = RegistryControl.Instance.GetInstallDir();
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = @"netsh.exe";

                // The directory is joined by plain concatenation, so it must end with a separator.
                // For example, "C:\App\" gives "C:\App\qos.exe".
                string path = install_dir + @"qos.exe";
                // The old rule is deleted and awaited before the add, so repeated runs do not pile
                // up rules with the same name. netsh's exit code is never read, so a missing rule
                // does not count as an error.
                psi.Arguments = @"advfirewall firewall delete rule name=""qos""";
                psi.CreateNoWindow = true;
                psi.UseShellExecute = false;
                logger.Logger.Debug(String.Format("execute: {0} {1}", psi.FileName, psi.Arguments));
                using (Process process = Process.Start(psi)) process.WaitForExit();

                psi.Arguments = String.Format(@"advfirewall firewall add rule name=""qos"" dir=in action=allow program = ""{0}"" enable=yes", path);
                logger.Logger.Debug(String.Format("execute: {0} {1}", psi.FileName, psi.Arguments));
                // The add is not awaited and its exit code is not read, so true here only means
                // netsh started, not that the rule exists. Dispose only releases the handle.
                Process.Start(psi).Dispose();
            }
            catch (Exception e)
            {
                err_msg = e.Message;
                logger.Logger.Error(String.Format("open firewall sony-s failed. msg: {0}", err_msg));
                return false;
            }
            // This repeats the first block for the second executable, with its own rule name.
            try
            {
                // sony_s_BandEstimatorにデバイスアクセスさせる通信を許可
                string install_dir = RegistryControl.Instance.GetInstallDir();
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = @"netsh.exe";

                string path = install_dir + @"qos_BandEstimator.exe";
                psi.Arguments = @"advfirewall firewall delete rule name=""qos_BandEstimator""";
                psi.CreateNoWindow = true;
                psi.UseShellExecute = false;
                logger.Logger.Debug(String.Format("execute: {0} {1}", psi.FileName, psi.Arguments));
                using (Process process = Process.Start(psi)) process.WaitForExit();

                psi.Arguments = String.Format(@"advfirewall firewall add rule name=""qos_BandEstimator"" dir=in action=allow program = ""{0}"" enable=yes", path);
                logger.Logger.Debug(String.Format("execute: {0} {1}", psi.FileName, psi.Arguments));
                Process.Start(psi).Dispose();
            }
            catch (Exception e)
            {
                err_msg = e.Message;
                logger.Logger.Error(String.Format("open firewall sony-s_BandEstimator failed. msg: {0}", err_msg));
                return false;
            }

            // Only exceptions from starting netsh lead to false. Errors that netsh reports itself
            // go unnoticed here.
            logger.Logger.Debug(String.Format("openFireWall exit. ret: {0}", true));
            return true;
        }

        /// <summary>ファイヤーウォールのクローズ処理を行います。</summary>
        /// <param name="err_msg">エラーメッセージ</param>
        /// <returns>ファイアウォールのクローズに成功したらtrue,失敗したらfalseを返します。</returns>
        protected bool closeFireWall(ref string err_msg)
        {
            logger.Logger.Debug("closeFireWall enter.");

            try
            {
                // sony_sのデバイスアクセス通信の許可を解除
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = @"cmd";
                // netsh runs through cmd /c here rather than directly. The rule names match those
                // used in openFireWall, so these calls remove exactly those rules.
                psi.Arguments = @"/c netsh advfirewall firewall delete rule name=""qos""";
                psi.CreateNoWindow = true;
                psi.UseShellExecute = false;
                logger.Logger.Debug(String.Format("execute {0} {1}", psi.FileName, psi.Arguments));
                // Not awaited, so the rules may still be present when this method returns true.
                // Dispose only releases the handle.
                Process.Start(psi).Dispose();
            }
            catch (Exception e)
            {
                // The catch only sees failures to start cmd. A delete that finds no rule still
                // ends in true.
                err_msg = e.Message;
                logger.Logger.Error(String.Format("close firewall sony-s failed. msg: {0}", err_msg));
                return false;
            }
            // This block runs only when the first delete started without throwing.
            try
            {
                // sony_s_BandEstimatorのデバイスアクセス通信の許可を解除
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = @"cmd";
                psi.Arguments = @"/c netsh advfirewall firewall delete rule name=""qos_BandEstimator""";
                psi.CreateNoWindow = true;
                psi.UseShellExecute = false;
                logger.Logger.Debug(String.Format("execute {0} {1}", psi.FileName, psi.Arguments));
                Process.Start(psi).Dispose();
            }
            catch (Exception e)
            {
                err_msg = e.Message;
                logger.Logger.Error(String.Format("close firewall sony-s_BandEstimator failed. msg: {0}", err_msg));
                return false;
            }

            // true means that both delete commands were started, not that they finished.
            return true;
        }
    }
}
