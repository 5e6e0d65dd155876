/*
 * Routes each CommandId to the command object that handles it and runs that object through one
 * Initialize, Execute and Uninitialize cycle. The three command objects are built once per factory
 * and shared by all of their ids, so anything a command keeps in fields lasts from one call to the
 * next. Execute reports failure as false both when an id has no entry and when a step throws.
 */
using System;
using System.Collections.Generic;
using InitializationTool.src.logger;

namespace InitializationTool.src.command
{
    class CommandFactory
    {
        /// <summary>
        /// Eleven ids share three instances: the setting, reset and diagnosis commands each handle
        /// several ids.
        /// </summary>
        Dictionary<CommandId, BaseCommand> cmd_map_;

        public CommandFactory()
        {
            SettingCommand setting_cmd = new SettingCommand();
            ResetCommand reset_cmd = new ResetCommand();
            DiagnosisCommand diagnosis_cmd = new DiagnosisCommand();

            cmd_map_ = new Dictionary<CommandId, BaseCommand>
            {
                { CommandId.CMD_ID_SETTING_GET_SERIAL_NUM, setting_cmd },
                { CommandId.CMD_ID_SETTING_REGISTRY, setting_cmd },
                { CommandId.CMD_ID_SETTING_START_SERVICE, setting_cmd },
                { CommandId.CMD_ID_SETTING_CONNECT_CCM, setting_cmd },
                { CommandId.CMD_ID_SETTING_CHECK_MSQ, setting_cmd },
                { CommandId.CMD_ID_RESET_INIT_RX_SETTING, reset_cmd },
                { CommandId.CMD_ID_RESET_DELETE_CACHE, reset_cmd },
                { CommandId.CMD_ID_RESET_STOP_SERVICE, reset_cmd },
                { CommandId.CMD_ID_DIAGNOSIS_CHECK_MSQ, diagnosis_cmd },
                { CommandId.CMD_ID_DIAGNOSIS_CHECK_STREAM_RECEIVER_SERVICE, diagnosis_cmd },
                { CommandId.CMD_ID_DIAGNOSIS_CHECK_INTERCOM_SERVICE, diagnosis_cmd },
            };
        }

        ~CommandFactory()
        {
        }

        public bool Execute(CommandId id, object[] param)
        {
            Logger.Debug(String.Format("CommandFactory Execute enter.id: {0} ", id));
            BaseCommand cmd = null;
            // An id that is not in the map returns false with only the debug entry above logged,
            // not an error.
            if (cmd_map_.TryGetValue(id, out cmd))
            {
                try
                {
                    // param is handed over unchanged, and the handlers cast param[0] to
                    // RxSettings, so callers put the settings object first.
                    cmd.Initialize(param);
                    bool ret = cmd.Execute(id);
                    cmd.Uninitialize();
                    return ret;
                }
                catch (Exception ex)
                {
                    // An exception from any of the three steps ends here and becomes false; only
                    // its message is logged.
                    Logger.Error(string.Format("command execute error. id: {0}, err msg: {1}", id, ex.Message));
                }
            }
            return false;
        }
    }
}
