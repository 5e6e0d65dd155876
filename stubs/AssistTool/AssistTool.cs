// Stand-in for AssistTool.exe, the port check's helper program, which the product installs and this
// repository lacks; written from its caller, PortCheckModel. "-t|-u <host> <first port> <count>"
// checks each port from the first on and prints "-RESULT TCP|UDP <port> Success.|NG.", then "-END".
// Wrong arguments or a host that does not resolve print one "-ERROR <message>".
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace AssistTool
{
    static class Program
    {
        const int kTimeoutMs = 1000;

        static int Main(string[] args)
        {
            int first_port = 0;
            int count = 0;
            if (args.Length < 4 || (args[0] != "-t" && args[0] != "-u")
                || !int.TryParse(args[2], out first_port) || !int.TryParse(args[3], out count)
                || first_port < 1 || count < 1 || first_port + count - 1 > IPEndPoint.MaxPort)
            {
                Console.WriteLine("-ERROR Usage: AssistTool.exe -t|-u <host> <first port> <count>");
                return 1;
            }

            IPAddress address;
            try
            {
                // An IPv4 address comes first, as "localhost" may also resolve to ::1.
                address = Dns.GetHostAddresses(args[1]).OrderBy(x => x.AddressFamily != AddressFamily.InterNetwork).First();
            }
            catch (Exception)
            {
                Console.WriteLine("-ERROR Unknown host: " + args[1]);
                return 1;
            }

            bool is_tcp = (args[0] == "-t");
            for (int port = first_port; port < first_port + count; port++)
            {
                bool is_success = is_tcp ? checkTcp(address, port) : checkUdp(address, port);
                Console.WriteLine(string.Format("-RESULT {0} {1} {2}", is_tcp ? "TCP" : "UDP", port, is_success ? "Success." : "NG."));
            }
            Console.WriteLine("-END");
            return 0;
        }

        // A connection within the timeout passes.
        static bool checkTcp(IPAddress address, int port)
        {
            using (var client = new TcpClient(address.AddressFamily))
            {
                try
                {
                    return client.ConnectAsync(address, port).Wait(kTimeoutMs) && client.Connected;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        // One datagram is sent; an answer from the same host and port within the timeout passes.
        static bool checkUdp(IPAddress address, int port)
        {
            using (var client = new UdpClient(address.AddressFamily))
            {
                try
                {
                    client.Client.ReceiveTimeout = kTimeoutMs;
                    client.Connect(address, port);
                    client.Send(new byte[] { 0 }, 1);
                    var from = new IPEndPoint(address, port);
                    client.Receive(ref from);
                    return true;
                }
                catch (SocketException)
                {
                    return false;
                }
            }
        }
    }
}
