/*
 * Builds inbound allow rules for Windows Firewall through its COM API and later deletes them by
 * name. Callers queue FireWallRuleInfo entries with AddRuleInfo and then call SetFirewallRule,
 * which creates one rule per entry and empties the queue whether or not it succeeds.
 * PrepareMessage reports the outcome to bound views. RemoveFirewallRule deletes the rules named
 * after the tool with _TCP and _UDP suffixes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.Reflection;
using NetFwTypeLib;
using InitializationTool.src.logger;
using INetFwPolicy2 = NetFwTypeLib.INetFwPolicy2;
using INetFwRule = NetFwTypeLib.INetFwRule;

namespace InitializationTool.src.model
{
    /// <summary>
    /// BeginNumber holds the first port as text and is converted when the rule is built; PortMaxNum
    /// is the number of ports in the range.
    /// </summary>
    public class FireWallRuleInfo
    {
        public string Protocol { get; set; }
        public string BeginNumber { get; set; }
        public int PortMaxNum { get; set; }
    }

    public class FireWallRuleModel : BasicPropertyChange
    {
        List<FireWallRuleInfo> RuleList = new List<FireWallRuleInfo>();
        public bool IsBusy { get; private set; }
        string _prepareMessage;
        public string PrepareMessage { get { return _prepareMessage; } 
            set
            {
                if (_prepareMessage != value)
                {
                    _prepareMessage = value;
                    RaisePropertyChanged("PrepareMessage");
                }
            }
        }

        public void AddRuleInfo(FireWallRuleInfo ruleInfo)
        {
            RuleList.Add(ruleInfo);
        }

        /// <summary>
        /// ルールを追加する
        /// </summary>
        public bool SetFirewallRule()
        {
            Logger.Debug("firewall add rule. start.");
            try
            {
                IsBusy = true;
                PrepareMessage = "";

                //プロトコルの数だけルールを追加
                foreach (var ruleInfo in RuleList)
                {
                    // A new policy object and a new rule object are created for each queued entry.
                    INetFwPolicy2 firewallPolicy = (INetFwPolicy2)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwPolicy2"));
                    INetFwRule firewallRule = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FWRule"));
                    // The name is the tool name, an underscore and the protocol text; for TCP and
                    // UDP entries this matches the names RemoveFirewallRule deletes.
                    firewallRule.Name = Properties.Resources.AssistToolName + "_" + ruleInfo.Protocol;
                    var location = Assembly.GetExecutingAssembly().Location;
                    var execFilename = Assembly.GetExecutingAssembly().GetName().Name;
                    // Every occurrence of this assembly's name in its own path is replaced with
                    // the tool name, including any occurrence in a directory name.
                    location = location.Replace(execFilename, Properties.Resources.AssistToolName);
                    firewallRule.ApplicationName = location;
                    // Any protocol text other than exactly "TCP" is set up as UDP.
                    if (ruleInfo.Protocol == "TCP")
                    {
                        firewallRule.Protocol = (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP;
                    }
                    else
                    {
                        firewallRule.Protocol = (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP;
                    }
                    // The range is inclusive: BeginNumber "5000" with PortMaxNum 10 gives
                    // "5000-5009", and PortMaxNum 1 gives "5000-5000". Non-numeric text makes
                    // Convert.ToInt32 throw, which the catch turns into a false result.
                    var endNumber = Convert.ToInt32(ruleInfo.BeginNumber) + ruleInfo.PortMaxNum -1;
                    firewallRule.LocalPorts = ruleInfo.BeginNumber + "-" + endNumber.ToString();
                    firewallRule.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
                    firewallRule.Enabled = true;
                    firewallRule.Grouping = "Setup Assistant Tool";
                    // The rule covers only the profile types that are active when it is added.
                    firewallRule.Profiles = firewallPolicy.CurrentProfileTypes;
                    firewallRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                    Logger.Debug(string.Format("firewall add rule. {0},{1},{2},{3}",
                        firewallRule.Name, ruleInfo.Protocol, firewallRule.Grouping,firewallRule.LocalPorts));
                    // Rules added for earlier entries stay in place if a later entry fails,
                    // because the catch does not remove them.
                    firewallPolicy.Rules.Add(firewallRule);
                }
            }
            catch (Exception e)
            {
                Logger.Error("Set Firewall Rule Error. " + e.Message);
                PrepareMessage = Properties.Resources.ErrorMsgFirewall;
                return false;
            }
            finally
            {
                // The queue is emptied on success and on failure alike, so a retry must queue its
                // entries again.
                RuleList.Clear();
                IsBusy = false;
            }

            PrepareMessage = Properties.Resources.OpenFirewallMsg;
            return true;
        }

        /// <summary>
        /// ルールを削除する
        /// </summary>
        public bool RemoveFirewallRule()
        {
            Logger.Debug("firewall delete. start.");
            try
            {
                IsBusy = true;

                INetFwPolicy2 firewallPolicy = (INetFwPolicy2)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwPolicy2"));
                var ruleNameT = Properties.Resources.AssistToolName + "_TCP";
                var ruleNameU = Properties.Resources.AssistToolName + "_UDP";

                int preCnt = 0;
                // The loop repeats while a pass changes the rule count and ends after a pass that
                // removes nothing, so rules that share one of these names keep being removed.
                do
                {
                    //すでに削除されている場合は削除処理なし
                    preCnt = firewallPolicy.Rules.Count;

                    firewallPolicy.Rules.Remove(ruleNameT);
                    firewallPolicy.Rules.Remove(ruleNameU);
                } while (preCnt != firewallPolicy.Rules.Count);
            }
            catch (Exception e)
            {
                Logger.Error("Remove Firewall Rule Error. " + e.Message);
                return false;  //表示の復帰は後続処理に任せる
            }
            finally
            {
                // Clearing here also discards any entries that were queued but never applied.
                RuleList.Clear();
                IsBusy = false;
            }

            Logger.Debug("firewall delete. end.");
            return true;
        }
    }
}
