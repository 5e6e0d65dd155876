/*
 * Runs the receiver setup as a chain of commands on a progress page: read the serial number, write
 * the configuration, check the MSQ board, connect to the CCM and start the server. Each step hands
 * its command id, a progress text and a callback that forwards messages to displayProgress to the
 * base class's executeCommand. Every step gets the same parameter array, and the chain stops at
 * the first step that fails.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using InitializationTool.src.command;
using InitializationTool.src.control;


namespace InitializationTool.src.page
{
	class SettingProgress : ProgressPage
	{
		public SettingProgress(PageControl page_control, RxSettings settings)
			: base(page_control, settings)
		{
			this.CurrentId = PageId.SETTING_PROGRESS;
		}

		/// <summary>
		/// Each step's result is passed to notifyResultText before it is checked, so a failure is
		/// still reported. Returning false at the first failure skips all later steps, and true
		/// comes back only when every step succeeded.
		/// </summary>
		protected override bool execute_internal(object[] param)
		{
			Dictionary<Func<object[], bool>, string> action_list = new Dictionary<Func<object[], bool>, string>();
			action_list.Add(this.GetSerialNo, "Get SerialNo Failed");
			action_list.Add(this.setRegistry, "Setting Config Failed");
			action_list.Add(this.checkMsq, "Check MSQ Board");
			action_list.Add(this.connectCCM, "Connect CCM Failed");
			action_list.Add(this.startRxServer, "Start RxServer Failed");

			foreach (KeyValuePair<Func<object[], bool>, string> kvp in action_list)
			{
				//動作確認
				Func<object[], bool> action = kvp.Key;
				bool result = action(param);
				notifyResultText(result);
				if (!result)
				{
					return false;
				}
			}


			return true;
		}

		private bool GetSerialNo(object[] param)
		{
			return this.executeCommand(param, CommandId.CMD_ID_SETTING_GET_SERIAL_NUM, (string msg) => { displayProgress(msg); }, "GetSerialNo");
		}

		private bool setRegistry(object[] param)
		{
			return this.executeCommand(param, CommandId.CMD_ID_SETTING_REGISTRY, (string msg) => { displayProgress(msg); }, "SettingConfig");
		}

		private bool startRxServer(object[] param)
		{
			return this.executeCommand(param, CommandId.CMD_ID_SETTING_START_SERVICE, (string msg) => { displayProgress(msg); }, "RxServer Starting");
		}

		private bool connectCCM(object[] param)
		{
			String ccm_address = this.settings_.RX_CCMAddress;
			// The configured CCM address is put into the progress text so the display names the
			// target being connected.
			String progress_msg = String.Format("Connect to CCM ({0})", ccm_address);
			return this.executeCommand(param, CommandId.CMD_ID_SETTING_CONNECT_CCM, (string msg) => { displayProgress(msg); }, progress_msg);
		}

		private bool checkMsq(object[] param)
		{
			return this.executeCommand(param, CommandId.CMD_ID_SETTING_CHECK_MSQ, (string msg) => { displayProgress(msg); }, "MSQ Checking");
		}


		private void showErrorDialog(string msg)
		{
			MessageBox.Show(msg, "Setting Error", MessageBoxButton.OK);
		}
	}
}
