using System;
using System.Diagnostics;
using System.Linq;
using System.Management;
using InitializationTool.src.logger;

namespace InitializationTool.src.control
{
    /// <summary>
    /// Reads the unit's own identity: the serial number from the BIOS and the model name.
    /// </summary>
    public class HkpcControl
    {
        /// <summary>
        /// Runs the serial number command and returns the value under its SerialNumber header, or
        /// "" when the command cannot run or prints none.
        /// </summary>
        public string GetSerialNo()
        {
            string serial_no = "";
            try
            {
                // The first word is the program and the rest its arguments.
                string[] command = Properties.Resources.kHkpcParamGetSerialNo.Split(new char[] { ' ' }, 2);
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = command[0];
                psi.Arguments = (command.Length > 1) ? command[1] : "";
                psi.CreateNoWindow = true;
                psi.UseShellExecute = false;
                psi.RedirectStandardOutput = true;

                using (Process proc = Process.Start(psi))
                {
                    string output = proc.StandardOutput.ReadToEnd();
                    proc.WaitForExit();

                    string[] lines = output.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(line => line.Trim()).Where(line => line.Length > 0).ToArray();
                    int header = Array.IndexOf(lines, "SerialNumber");
                    if (header >= 0 && header + 1 < lines.Length)
                    {
                        serial_no = lines[header + 1];
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("get serial number failed. msg: {0}", ex.Message));
            }

            return serial_no;
        }

        /// <summary>
        /// Returns the computer system's model through WMI, or "" when it cannot be read.
        /// </summary>
        public string GetModelName()
        {
            string model_name = "";
            try
            {
                using (ManagementClass computer_system = new ManagementClass("Win32_ComputerSystem"))
                {
                    foreach (ManagementObject obj in computer_system.GetInstances())
                    {
                        model_name = ((string)obj["Model"] ?? "").Trim();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("get model name failed. msg: {0}", ex.Message));
            }

            return model_name;
        }
    }
}
