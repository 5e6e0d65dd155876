/*
 * These classes start, stop and check a fixed set of Windows services that ServiceList builds from
 * registry values and Initialize adjusts to the settings. Initialize must run first, since it
 * creates the service list and the status text table. StartServices sets startup types through
 * WMI, then starts each enabled service in the dictionary's order and polls an HTTP /status
 * endpoint where a check is on. On the first failure it rolls back through StopServices, which
 * walks the list backwards, kills a process whose stop fails and then disables every service. Each
 * step appends a ResultInformation to the caller's list.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.ServiceProcess;
using Newtonsoft.Json;
using System.Threading.Tasks;
using InitializationTool.src.control;
using InitializationTool.src.logger;

namespace InitializationTool.src.service
{
    /// <summary>
    /// One row of the result list: Name is a label such as "&lt;service&gt; Start :", ret the
    /// outcome and err_msg the reason on failure.
    /// </summary>
    public class ResultInformation
    {
        public string Name { get; set; }
        public bool ret { get; set; }
        public string err_msg { get; set; }
    }

    /// <summary>
    /// Body of the /status reply; status is a bit set tested against the flags in ServiceControl,
    /// and detail is the text shown when a start or check fails.
    /// </summary>
    public class JsonOnlineStatusData
    {
        [JsonPropertyAttribute("detail")]
        public string detail { get; set; }
        [JsonPropertyAttribute("status")]
        public int status { get; set; }
    }

    /// <summary>
    /// Maps the JSON field status of the /msqStatus reply to msq_status; GetMsqStatus treats only
    /// -1 as failure.
    /// </summary>
    public class JsonMsqStatusData
    {
        [JsonPropertyAttribute("status")]
        public int msq_status { get; set; }
    }

    class ServiceControl
    {
        ServiceList service_list_;
        private Dictionary<ServiceControllerStatus, string> messages;
        /// <summary>
        /// Bit flags of the /status reply: 1 and 2 mean the service is still preparing and is
        /// polled again, and 4 means online. A status of 5 passes the online test; a status of 3
        /// leads to another poll.
        /// </summary>
        private static readonly int ccm_prepare_connect_;
        private static readonly int ccm_prepare_online_;
        private static readonly int ccm_online_;
        /// <summary>
        /// One client is shared by all checks, with cookies and proxy turned off, so requests go
        /// directly to the configured address.
        /// </summary>
        private static readonly HttpClient client_;

        static ServiceControl()
        {
            ccm_prepare_connect_ = 1;
            ccm_prepare_online_ = 1 << 1;
            ccm_online_ = 1 << 2;
            client_ = new HttpClient(new HttpClientHandler()
            {
                UseCookies = false,
                UseProxy = false,
            });
        }

        // サービスリストの構築
        public bool Initialize(RxSettings settings)
        {
            service_list_ = new ServiceList();
            service_list_.Initialize();
            
            // Intercom is started and checked only when enabled; its retry factor becomes the
            // channel count, so 4 channels with a maximum count of 10 allow 40 polls. int.Parse
            // throws on a non-numeric count.
            changeEnable(Properties.Resources.kSvcNameIntercom, settings.IsEnableIntercomFunction);
            changeNeedConnectCheck(Properties.Resources.kSvcNameIntercom, settings.IsEnableIntercomFunction);
            if (settings.IsEnableIntercomFunction)
            {
                changeConnectionCount(Properties.Resources.kSvcNameIntercom, int.Parse(settings.DeviceChannelNum));
            }

            // IO_CONFIGで構成を変える
            if (settings.IO_Config == RxSettings.two_output)
            {
                // With two outputs, the transmitter manager is neither started nor checked.
                changeEnable(Properties.Resources.kSvcNameTxStreamManager, false);
                changeNeedConnectCheck(Properties.Resources.kSvcNameTxStreamManager, false);
            }
            else
            {
                changeEnable(Properties.Resources.kSvcNameTxStreamManager, true);
                changeNeedConnectCheck(Properties.Resources.kSvcNameTxStreamManager, true);
                // Replaces the factor 0 set by ServiceList with the input port count, so the
                // transmitter check gets port count times the registry maximum attempts.
                changeConnectionCount(Properties.Resources.kSvcNameTxStreamManager, int.Parse(settings.IO_Param.inputPortNum));
            }

            // 文言変換テーブルの初期化
            messages = new Dictionary<ServiceControllerStatus, string>
            {
                { ServiceControllerStatus.Stopped, "Not Running [Stopped]" },
                { ServiceControllerStatus.StartPending, "Running [StartPending]" },
                { ServiceControllerStatus.StopPending, "Not Running [StopPending]" },
                { ServiceControllerStatus.Running, "Running" },
                { ServiceControllerStatus.ContinuePending, "Not Running [ContinuePending]" },
                { ServiceControllerStatus.PausePending, "Not Running [PausePending]" },
                { ServiceControllerStatus.Paused, "Not Running [Paused]" }
            };

            // The messages table covers all seven ServiceControllerStatus values. Initialize
            // returns true; an unknown service name in the calls above throws KeyNotFoundException
            // instead.
            return true;
        }

        public void Uninitialize() { service_list_.Uninitialize(); }

        //サービスの有効化
        public void changeEnable(string service_name, bool is_enable) { service_list_.services_[service_name].need_startup_ = is_enable; }

        //接続確認の有効化
        public void changeNeedConnectCheck(string service_name, bool is_enable) { service_list_.services_[service_name].need_connect_check_ = is_enable; }

        /// <summary>
        /// Sets the factor that getOnlineStatus and getMsqStatus multiply the registry retry count
        /// by; 0 means their poll loop never runs.
        /// </summary>
        private void changeConnectionCount(string service_name, int in_count)
        {
            service_list_.services_[service_name].check_connection_ = in_count;
        }

        /// <summary>
        /// サービスの起動
        /// </summary>
        public bool StartServices(ref List<ResultInformation> result_info)
        {
            // Disables services that need no startup and sets the rest to Automatic, without
            // adding result rows.
            if (!ChangeStartupModes(ServiceStartMode.Automatic, ref result_info, false))
                return false;

            foreach (var service in service_list_.services_)
            {
                // Services with need_startup_ false are skipped here but are still stopped and
                // disabled by a rollback.
                if (service.Value.need_startup_)
                {
                    bool ret = false;
                    string err_msg = "";
                    try
                    {
                        Logger.Debug(string.Format("start service : enter. service_name: {0}", service.Key));
                        // Start errors, such as the 5-second wait running out, become a failed row
                        // instead of escaping.
                        ret = startService(service.Key, ref err_msg);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(string.Format("service start failed. msg: {0}", ex.Message));

                        err_msg = ex.Message;
                        ret = false;
                    }

                    ResultInformation ri = new ResultInformation() { Name = service.Key + " Start :", ret = ret, err_msg = err_msg };
                    if (ret && service.Value.need_connect_check_)
                    {
                        // Blocks on the async check through Result, for up to its attempt count
                        // times the wait time. A reply without bit 4, or the timeout fallback,
                        // turns the row into a failure carrying that reply's detail.
                        Task<JsonOnlineStatusData> task = getOnlineStatus(service.Key, service.Value);
                        if (ccm_online_ != (task.Result.status & ccm_online_))
                        {
                            ri.ret = false;
                            ret = false;
                            ri.err_msg = task.Result.detail;
                        }
                    }

                    result_info.Add(ri);
                    if (!ret)
                    {
                        // Rollback appends stop rows to the same list and disables all services;
                        // false is returned whatever the rollback result.
                        StopServices(ref result_info);
                        return false;
                    }

                    // Pauses one second between successive starts.
                    System.Threading.Thread.Sleep(1000);
                }
            }

            return true;
        }

        // サービスの開始
        private bool startService(string svc_name, ref string err_msg)
        {
            try
            {
                // A service with no Start value in the registry counts as started, so the loop
                // continues; only a start or wait error makes it fail.
                if (!isServiceInstalled(svc_name))
                {
                    Logger.Error("service not installed.");
                    return true;
                }

                using (ServiceController sc = new ServiceController(svc_name))
                {
                    sc.Start();

                    // Throws if the service is not running within 5 seconds.
                    sc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(5));
                }
            }
            catch (Exception ex) { throw ex; }

            return true;
        }

        /// <summary>
        /// サービスの終了
        /// </summary>
        public bool StopServices(ref List<ResultInformation> result_info)
        {
            // Walks the dictionary order backwards, so services started last stop first, and
            // covers every service, enabled or not.
            foreach (var service in service_list_.services_.Reverse())
            {
                string err_msg = "";
                bool ret = false;
                try
                {
                    Logger.Debug(string.Format("stop service : enter. service_name: {0}", service.Key));
                    ret = stopService(service.Key, ref err_msg);
                    Logger.Debug(string.Format("{0} is terminated.", service.Key));
                }
                catch (Exception ex)
                {
                    Logger.Error(string.Format("service stop failed. msg: {0}", ex.Message));

                    err_msg = ex.Message;
                    ret = false;
                }

                ResultInformation ri = new ResultInformation() { Name = service.Key + " Stop :", ret = ret, err_msg = err_msg };
                result_info.Add(ri);
                // The first failed stop ends the loop and leaves startup types unchanged.
                if (!ret) return false;
            }

            // After all stops succeed, every service is set to Disabled, with one row per service.
            return ChangeStartupModes(ServiceStartMode.Disabled, ref result_info, true);
        }

        // サービスの終了
        private bool stopService(string svc_name, ref string err_msg)
        {
            try
            {
                if (!isServiceInstalled(svc_name))
                {
                    Logger.Error("service not installed.");
                    return true;
                }

                using (ServiceController sc = new ServiceController(svc_name))
                {
                    Logger.Debug(string.Format("Service can be stopped: {0}", sc.CanStop));
                    // A service that reports it cannot be stopped is left alone and counted as
                    // success.
                    if (sc.CanStop)
                    {
                        Logger.Debug("Service Stop Start.");
                        sc.Stop();

                        Logger.Debug("Service Wait Start.");
                        // Throws if the service has not stopped within 10 seconds, which leads to
                        // the kill path below.
                        sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(10));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("service stop failed. msg: {0}", ex.Message));

                // err_msg keeps the stop error even when the kill below succeeds and the method
                // returns true.
                err_msg = ex.Message;

                using (Process proc = getProcessByServiceName(svc_name))
                {
                    // No process found for the service means failure; an exception from Kill is
                    // rethrown to StopServices, which records it as a failed row.
                    if (proc == null) return false;

                    try
                    {
                        proc.Kill();
                    }
                    catch (Exception e) { throw e; }
                }
                Logger.Debug(string.Format("{0} is terminated.", svc_name));
                return true;
            }
            return true;
        }

        /// <summary>
        /// サービス名からプロセスを返す
        /// </summary>
        private Process getProcessByServiceName(string serviceName)
        {
            // Looks up the service's process id through WMI and returns the process for the first
            // match; it returns null when nothing matches or the process cannot be opened. The
            // caller disposes the result.
            using (ManagementObjectSearcher searcher =
               new ManagementObjectSearcher("SELECT ProcessId FROM Win32_Service WHERE Name='" + escapeWql(serviceName) + "'"))
            {
                foreach (ManagementObject obj in searcher.Get())
                {
                    uint pid = (uint)obj["ProcessId"];
                    Process proc = null;
                    try
                    {
                        proc = Process.GetProcessById((int)pid);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(string.Format("Get Process failed. msg: {0}", e.Message));
                        return null;
                    }
                    return proc;
                }
            }

            return null;
        }

        // WQL文字列リテラル用のエスケープ
        private static string escapeWql(string value)
        {
            if (value == null) return value;
            // Backslashes are doubled before quotes are escaped, so the backslash added for a
            // quote is not doubled again: a'b becomes a\'b.
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// サービススタートアップタイプ変更
        /// </summary>
        /// <param name="mode">起動が必要なサービスに設定するスタートアップタイプ</param>
        /// <param name="result_info">結果の追加先</param>
        /// <param name="need_result">結果を追加するかどうか</param>
        private bool ChangeStartupModes(ServiceStartMode mode, ref List<ResultInformation> result_info, bool need_result)
        {
            // Updates every service; those not to be started are set to Disabled, and mode applies
            // only to the enabled ones.
            foreach (var service in service_list_.services_)
            {
                var err_msg = "";
                var ret = true;
                try
                {
                    Logger.Debug(string.Format("Change Service Startup Type: {0}", service.Key));
                    using (ManagementObject managementObject =
                        new ManagementObject(new ManagementPath($"Win32_Service.Name='{escapeWql(service.Key)}'")))
                    {
                        var inParams = managementObject.GetMethodParameters("ChangeStartMode");
                        if (!service.Value.need_startup_)
                        {
                            inParams["StartMode"] = ServiceStartMode.Disabled.ToString();
                        }
                        else
                        {
                            // ToString gives the enum name, such as Automatic or Disabled, which
                            // is the form ChangeStartMode takes.
                            inParams["StartMode"] = mode.ToString();
                        }

                        try
                        {
                            ManagementBaseObject outParams = managementObject.InvokeMethod("ChangeStartMode", inParams, null);
                            string rt = outParams["ReturnValue"].ToString();
                            // WMI reports success as ReturnValue 0; any other code marks this
                            // service failed, and the loop continues.
                            if (rt != "0")
                            {
                                Logger.Error(string.Format("ChangeStartMode Method Failed: {0}", rt));

                                ret = false;
                            }
                        }
                        catch (Exception e) { throw e; }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(string.Format("failed to change service startup type. msg: {0}", ex.Message));

                    err_msg = ex.Message;
                    ret = false;
                }

                // Failures show up only in these rows and the log; the method returns true after
                // the loop.
                if (need_result)
                {
                    ResultInformation ri = new ResultInformation() { Name = service.Key + " Change Startup Mode :", ret = ret, err_msg = err_msg };
                    result_info.Add(ri);
                }
            }

            return true;
        }

        // サービスのステータス確認
        public bool CheckService(object[] param, string service_name, ref string message)
        {
            // Only services whose registry startup type is Automatic are checked further; any
            // other type reports "failed.".
            bool ret = checkStartMode(service_name, ref message);
            if (!ret)
            {
                message = "failed.";
                return false;
            }

            try
            {
                // The status is read anew on each call, so the text shown and the Running test can
                // reflect different moments.
                if (messages.ContainsKey(getServiceStatus(service_name)))
                    message = messages[getServiceStatus(service_name)];
                // StartPending状態だとアクセスに失敗するはず
                if (getServiceStatus(service_name) == ServiceControllerStatus.Running)
                {
                    ServiceParam svc_param = service_list_.services_[service_name];
                    if (svc_param.need_connect_check_)
                    {
                        // A running service with the connect check on reports Offline when its
                        // /status reply lacks bit 4.
                        Task<JsonOnlineStatusData> task = getOnlineStatus(service_name, svc_param);
                        if (ccm_online_ != (task.Result.status & ccm_online_))
                        {
                            message = "Offline";
                        }
                    }
                }
            }
            catch (SystemException ex)
            {
                // Errors such as a service that does not exist are returned as the message with
                // false.
                message = ex.Message;
                ret = false;
            }

            return ret;
        }

        public bool GetMsqStatus(object[] param, ref string message)
        {
            Logger.Debug("enter.");
            string service_name = Properties.Resources.kSvcNameRxStreamManager;
            // When the receiver stream manager is not Automatic, message holds its startup type or
            // the lookup error rather than a status text.
            bool ret = checkStartMode(service_name, ref message);
            if (!ret)
            {
                //サービスが無効の場合はMSQ監視結果を成功に固定
                return true;
            }

            try
            {
                // StartPending状態だとアクセスに失敗するはず
                if (getServiceStatus(service_name) == ServiceControllerStatus.Running)
                {
                    ServiceParam svc_param = service_list_.services_[service_name];
                    if (svc_param.need_connect_check_)
                    {
                        Task<JsonMsqStatusData> task = getMsqStatus(service_name, svc_param);
                        // Only a reply of -1 fails; failed attempts leave 1 in getMsqStatus, so an
                        // unreachable endpoint still reports success.
                        if (task.Result.msq_status == -1)
                        {
                            ret = false;
                        }
                    }
                }
            }
            catch (SystemException ex)
            {
                message = ex.Message;
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Reads the Start value under the service's configuration key; registry numbers match
        /// ServiceStartMode, so 2 (Automatic) passes, while 4 (Disabled) or a missing value fails.
        /// </summary>
        private bool checkStartMode(string reg_resource, ref string msg)
        {
            string svc_path = Properties.Resources.kRegKeyServiceConfigPath + "\\" + reg_resource;
            ServiceStartMode start_mode = ServiceStartMode.Disabled;
            if (!getServiceStartupType(svc_path, ref msg, ref start_mode)
                || start_mode != ServiceStartMode.Automatic)
                return false;
            return true;
        }

        private ServiceControllerStatus getServiceStatus(string svc_name)
        {
            try
            {
                // A new controller for the local machine on each call, so the returned status is
                // current.
                using (ServiceController sc = new ServiceController(svc_name, "."))
                {
                    Logger.Debug(string.Format("ServiceName: {0},  can stop: {1}", svc_name, sc.CanStop == true));
                    return sc.Status;
                }
            }
            catch (Exception e) { throw e; }
        }

        private bool getServiceStartupType(string service_path, ref string msg, ref ServiceStartMode mode)
        {
            object[] ret = RegistryControl.GetRegistryValue(getServiceStartMode, service_path, null, ref msg);
            if (ret == null || ret[0] == null)
            {
                msg = "Not Found Service Config";
                return false;
            }

            // Unboxes the registry DWORD straight into the enum and puts the enum's name into msg.
            mode = (ServiceStartMode)ret[0];
            msg = mode.ToString();
            return true;
        }

        private bool isServiceInstalled(string svc_name)
        {
            string err_msg = "";
            string svc_path = Properties.Resources.kRegKeyServiceConfigPath + "\\" + svc_name;
            // A service counts as installed when its configuration key has a Start value; the
            // error text is discarded.
            object[] ret = RegistryControl.GetRegistryValue(getServiceStartMode, svc_path, null, ref err_msg);
            if (ret == null) return false;
            if (ret[0] == null) return false;
            return true;
        }

        /// <summary>
        /// Callback for RegistryControl.GetRegistryValue that wraps the key's Start value in a
        /// one-element array, holding null when the value is absent.
        /// </summary>
        private object[] getServiceStartMode(Microsoft.Win32.RegistryKey reg, object[] param) { return new object[] { reg.GetValue("Start") }; }

        private async Task<JsonOnlineStatusData> getOnlineStatus(string name, ServiceParam param)
        {
            JsonOnlineStatusData ret = null;
            string target_address = "http://";
            target_address = target_address + param.connect_check_address + ":" + param.connect_check_port + "/status";
            Logger.Debug(target_address);

            RegistryControl settings = RegistryControl.Instance;
            int retry_count = settings.GetManagerConnectMaxCount();
            int wait_time = settings.GetManagerConnectWaitTimeMS();
            retry_count = retry_count * param.check_connection_;

            for (int i = 0; i < retry_count; i++)
            {
                try
                {
                    // Get response.
                    var response = await client_.GetAsync(target_address);

                    response.EnsureSuccessStatusCode();

                    // JSON文字列をデシリアライズ
                    var json_ret = JsonConvert.DeserializeObject<JsonOnlineStatusData>(await response.Content.ReadAsStringAsync());
                    Logger.Debug("json_ret: Status" + json_ret.status.ToString() + ", Detail: " + json_ret.detail);
                    if (ccm_prepare_connect_ == (json_ret.status & ccm_prepare_connect_) ||
                        ccm_prepare_online_ == (json_ret.status & ccm_prepare_online_))
                    {
                        client_.CancelPendingRequests();
                        ret = json_ret;
                        Logger.Debug("Retry." + i.ToString());
                    }
                    else
                    {
                        return json_ret;
                    }
                }
                catch (Exception ex)
                {
                    if (ret == null)
                    {
                        ret = new JsonOnlineStatusData();
                    }

                    // On an error, the online bit of any kept reply is cleared and its detail
                    // replaced, so the caller sees a failure with the exception text unless a
                    // later attempt gets a reply.
                    ret.status &= ~ccm_online_;
                    ret.detail = ex.Message;
                    // HttpRequestException goes to the debug log; any other exception goes to the
                    // error log.
                    if (ex.GetType() == typeof(HttpRequestException))
                    {
                        Logger.Debug("Get request Exception. message:" + ex.Message);
                    }
                    else
                    {
                        Logger.Error("Get request Exception. message:" + ex.Message);
                    }

                    client_.CancelPendingRequests();
                }

                // Thread.Sleep blocks the thread running this method between attempts, including
                // after the last one.
                System.Threading.Thread.Sleep(wait_time);
            }
            // With no attempts, or only failed ones before any reply, the result has status 0; an
            // empty detail is replaced by the timeout text, and callers treat the result as
            // offline.
            if (ret == null)
            {
                ret = new JsonOnlineStatusData();
            }
            if (string.IsNullOrEmpty(ret.detail))
            {
                ret.detail = name + " Initialize Timeout";
            }
            return ret;
        }

        /// <summary>
        /// Polls /msqStatus the same way but returns the first successful reply whatever its value;
        /// failed attempts leave msq_status at 1, and with zero attempts the result is null.
        /// </summary>
        private async Task<JsonMsqStatusData> getMsqStatus(string name, ServiceParam param)
        {
            JsonMsqStatusData ret = null;
            string target_address = "http://";
            target_address = target_address + param.connect_check_address + ":" + param.connect_check_port + "/msqStatus";
            Logger.Debug(target_address);

            // Get接続確認
            RegistryControl settings = RegistryControl.Instance;
            int retry_count = settings.GetManagerConnectMaxCount();
            int wait_time = settings.GetManagerConnectWaitTimeMS();
            retry_count = retry_count * param.check_connection_;

            for (int i = 0; i < retry_count; i++)
            {
                try
                {
                    // Get response.
                    var response = await client_.GetAsync(target_address);

                    response.EnsureSuccessStatusCode();

                    // JSON文字列をデシリアライズ
                    var json_ret = JsonConvert.DeserializeObject<JsonMsqStatusData>(await response.Content.ReadAsStringAsync());
                    Logger.Debug("json_ret: Status" + json_ret.msq_status.ToString());

                    return json_ret;
                }
                catch (Exception ex)
                {
                    if (ret == null)
                    {
                        ret = new JsonMsqStatusData();
                    }

                    ret.msq_status = 1;
                    if (ex.GetType() == typeof(HttpRequestException))
                    {
                        Logger.Debug("Get request Exception. message:" + ex.Message);
                    }
                    else
                    {
                        Logger.Error("Get request Exception. message:" + ex.Message);
                    }

                    client_.CancelPendingRequests();
                }

                System.Threading.Thread.Sleep(wait_time);
            }

            return ret;
        }
    }

    /// <summary>
    /// Per-service settings: whether to start the service, whether to poll /status, the retry
    /// factor, and the poll address and port.
    /// </summary>
    class ServiceParam
    {
        public bool need_startup_ { get; set; }
        public bool need_connect_check_ { get; set; }
        public int check_connection_ { get; set; }
        public string connect_check_address { get; set; }
        public string connect_check_port { get; set; }
    }

    class ServiceList
    {
        public Dictionary<string, ServiceParam> services_ { get; set; }

        /// <summary>
        /// Builds the five managed services; StartServices follows the dictionary's order and
        /// StopServices its reverse. Only the receiver manager is polled with factor 1 by default;
        /// the transmitter gets its factor in ServiceControl.Initialize, which also turns on the
        /// intercom check when intercom is enabled.
        /// </summary>
        public bool Initialize()
        {
            RegistryControl svcInfoControl = RegistryControl.Instance;

            ServiceParam receiver_mng = new ServiceParam()
            {
                need_startup_ = true,
                need_connect_check_ = true,
                check_connection_ = 1,
                connect_check_address = svcInfoControl.GetReceiverStatusCheckAddress(),
                connect_check_port = svcInfoControl.GetReceiverStatusCheckPort()
            };

            ServiceParam transmitter_mng = new ServiceParam()
            {
                need_startup_ = true,
                need_connect_check_ = true,
                check_connection_ = 0,
                connect_check_address = svcInfoControl.GetTransmitterStatusCheckAddress(),
                connect_check_port = svcInfoControl.GetTransmitterStatusCheckPort()
            };

            ServiceParam cleaner = new ServiceParam()
            {
                need_startup_ = true,
                need_connect_check_ = false,
                check_connection_ = 0,
                connect_check_address = "",
                connect_check_port = ""
            };

            ServiceParam intercom = new ServiceParam()
            {
                need_startup_ = true,
                need_connect_check_ = false,
                check_connection_ = 0,
                connect_check_address = svcInfoControl.GetIntercomStatusCheckAddress(),
                connect_check_port = svcInfoControl.GetIntercomStatusCheckPort()
            };

            ServiceParam systemmonitor = new ServiceParam()
            {
                need_startup_ = true,
                need_connect_check_ = false,
                check_connection_ = 0,
                connect_check_address = "",
                connect_check_port = ""
            };

            // Keys come from resource strings; two equal names would make the initializer throw
            // ArgumentException.
            services_ = new Dictionary<string, ServiceParam>()
            {
                { Properties.Resources.kSvcNameRxStreamManager, receiver_mng},
                { Properties.Resources.kSvcNameTxStreamManager, transmitter_mng},
                { Properties.Resources.kSvcNameRxFileCleaner, cleaner },
                { Properties.Resources.kSvcNameIntercom, intercom},
                { Properties.Resources.kSvcNameSystemMonitor, systemmonitor}
            };

            return true;
        }

        public void Uninitialize() { }
    }
}
