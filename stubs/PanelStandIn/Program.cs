// Stands in for a SigNET alarm panel on TCP (see Panel.cs). Command line:
//
//   PanelStandIn.exe --password P --serial S --device-id D --firmware F --type T --config file.xml
//                    [--engineer-mode 0|1] then either
//       --port N                  listen on 127.0.0.1:N (0: a free port) until killed, or
//       --call-in host:port --operation 1|2|3 [--installation-id I] [--keep K]
//                                 call in to the server's EthernetServer once, answer it until it
//                                 hangs up, print the ps_complete it sent and exit.
//
// S is the serial number as a decimal number, D the device id (the installation id the server
// checks), F the firmware version string, T the panel type number (2 = PANEL_4000), file.xml the
// configuration XML the panel holds. Engineer mode is on unless --engineer-mode 0. The
// installation id of a call-in is the device id unless given; K is the KEEP flags (1 network
// settings, 2 parameter server).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace PanelStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Dictionary<string, string> options = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                options[args[i]] = args[i + 1];
            }
            string[] needed = { "--password", "--serial", "--device-id", "--firmware", "--type", "--config" };
            foreach (string name in needed)
            {
                if (!options.ContainsKey(name) || !(options.ContainsKey("--port") || options.ContainsKey("--call-in")))
                {
                    Console.Error.WriteLine("usage: PanelStandIn.exe --password P --serial S --device-id D --firmware F --type T --config file.xml"
                        + " [--engineer-mode 0|1] (--port N | --call-in host:port --operation N [--installation-id I] [--keep K])");
                    return 2;
                }
            }
            Panel panel = new Panel(options.ContainsKey("--port") ? int.Parse(options["--port"]) : 0, options["--password"],
                int.Parse(options["--serial"]), int.Parse(options["--device-id"]), options["--firmware"], int.Parse(options["--type"]),
                File.ReadAllBytes(options["--config"]));
            panel.EngineerMode = !options.ContainsKey("--engineer-mode") || options["--engineer-mode"] != "0";
            if (options.ContainsKey("--call-in"))
            {
                string[] server = options["--call-in"].Split(':');
                string psComplete = panel.CallIn(server[0], int.Parse(server[1]), int.Parse(options["--operation"]),
                    options.ContainsKey("--installation-id") ? int.Parse(options["--installation-id"]) : panel.DeviceId,
                    options.ContainsKey("--keep") ? int.Parse(options["--keep"]) : 0);
                Console.WriteLine("ps_complete " + psComplete);
                return psComplete == null ? 1 : 0;
            }
            panel.Start();
            Console.WriteLine("PanelStandIn listening on 127.0.0.1:" + panel.Port);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
