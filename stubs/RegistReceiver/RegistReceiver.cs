// Stand-in for the registration program whose path the settings store gives (RegistReceiverPath),
// which the product installs and this repository lacks; written from its caller,
// SettingCommand.connectCcm. It reaches the management server at -ca and -cp, then writes the values
// it was given into the settings store and puts this server first in the history. Exit code 0 means
// registered; a server it cannot reach gives one line on standard error, a non-zero exit code and
// no change to the store.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;

namespace RegistReceiver
{
    static class Program
    {
        const int kTimeoutMs = 3000;

        static int Main(string[] args)
        {
            // Every option is followed by its value; an absent option is stored as "".
            var options = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                options[args[i]] = args[i + 1];
            }
            Func<string, string> option = name => options.TryGetValue(name, out string value) ? value : "";

            if (!reach(option("-ca"), option("-cp")))
            {
                Console.Error.WriteLine(string.Format("Cannot reach the management server at {0}:{1}", option("-ca"), option("-cp")));
                return 1;
            }

            var store = new RxSettingAccessLib();
            if (!store.OpenDatabase() || !store.Load())
            {
                Console.Error.WriteLine("Cannot open the settings store");
                return 1;
            }
            store.SetRXCAccress(option("-ca"));
            store.SetRXCPort(option("-cp"));
            store.SetAuthUserName(option("-aun"));
            store.SetAuthPassword(option("-aup"));
            store.SetLogoFilePath(option("-lfp"));
            store.SetInputSDIPortNum(option("-scin"));
            store.SetInputSDIPort(option("-scip"));
            store.SetOutputSDIPortNum(option("-scon"));
            store.SetOutputSDIPort(option("-scop"));
            store.SetP2PAudioSGMode(option("-p2pasgm"));
            store.SetP2PVideoSGMode(option("-p2pvsgm"));
            store.SetTxAuthUserName(option("-txun"));
            store.SetTxAuthPassword(option("-txup"));
            store.SetTXCPAddress(option("-txa"));
            store.SetTXCPPort(option("-txp"));
            store.SetEnableIntercomFunction(options.ContainsKey("-dn") ? 1 : 0);
            store.SetDeviceName(option("-dn"));
            store.SetDeviceChannelNum(option("-dcn"));
            // "-diop" holds "input-output" pairs, e.g. "1-2,3-4" or "1-2,none".
            store.ClearIntercomDeviceIOPatch();
            foreach (string pair in option("-diop").Split(',').Where(x => x != "" && x != "none"))
            {
                string[] index = pair.Split(new char[] { '-' }, 2);
                store.AddIntercomDeviceIOPatch(index[0], (index.Length > 1) ? index[1] : "");
            }
            store.SetSettingHistory();
            bool is_saved = store.Save();
            store.FinalizeDatabase();
            if (!is_saved)
            {
                Console.Error.WriteLine("Cannot write the settings store");
                return 1;
            }
            return 0;
        }

        // A TCP connection to the server within the timeout.
        static bool reach(string address, string port)
        {
            int port_number;
            if (!int.TryParse(port, out port_number))
            {
                return false;
            }
            using (var client = new TcpClient())
            {
                try
                {
                    return client.ConnectAsync(address, port_number).Wait(kTimeoutMs) && client.Connected;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
    }
}
