/*
 * Runs three diagnostic commands on a progress page, relaying each command's messages to the
 * progress display and reporting its pass or fail result. Every check runs even after another one
 * fails, and the page step itself reports success regardless. DiagnosisResult adds no behaviour to
 * its base result page.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ServiceProcess;

using InitializationTool.src.control;
using InitializationTool.src.command;

namespace InitializationTool.src.page
{
	class DiagnosisProgress : ProgressPage
	{
		public DiagnosisProgress(PageControl page_control, RxSettings settings)
			: base(page_control, settings)
		{
			// Identifies this page to the progress base class.
			this.CurrentId = PageId.DIAGNOSIS_PROGRESS;
		}

		protected override bool execute_internal(object[] param)
		{
			// Pairs each check with a label, but this method never reads the label.
			Dictionary<Func<object[], bool>, string> funcs = new Dictionary<Func<object[], bool>, string>();
			{
				funcs.Add(checkMsq, "Check MSQ Board");
				funcs.Add(checkManager, "Check Service");
				funcs.Add(checkIntercom, "Check Intercom Service");
			}

			foreach (var func in funcs)
			{
				// A failed check does not stop the loop, and each outcome goes to
				// notifyResultText.
				bool result = func.Key(param);
				notifyResultText(result);
			}

			// Returns true whatever the individual checks returned.
			return true;
		}

		private bool checkMsq(object[] param)
		{
			// The lambda forwards progress messages from the command to displayProgress, and the
			// last argument is this check's caption.
			return executeCommand(
				param,
				CommandId.CMD_ID_DIAGNOSIS_CHECK_MSQ,
				(msg) =>
				{displayProgress(msg);},
				"MSQ Checking"
				);
		}
		private bool checkManager(object[] param)
		{
			return executeCommand(
				param,
				CommandId.CMD_ID_DIAGNOSIS_CHECK_STREAM_RECEIVER_SERVICE,
				(msg) =>
				{displayProgress(msg);},
				"Streaming Receiver Service Checking"
				);
		}
		private bool checkIntercom(object[] param)
		{
			return executeCommand(
				param,
				CommandId.CMD_ID_DIAGNOSIS_CHECK_INTERCOM_SERVICE,
				(msg) =>
				{displayProgress(msg);},
				"Intercom Service Checking"
				);
		}
	}

	/// <summary>
	/// Inherits all behaviour from DiagnosisResultPage.
	/// </summary>
	class DiagnosisResult : DiagnosisResultPage
	{
		public DiagnosisResult(PageControl page_control, RxSettings settings)
			: base(page_control, settings)
		{
		}
	}
}
