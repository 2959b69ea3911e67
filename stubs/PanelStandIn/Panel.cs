// Stands in for a SigNET alarm panel on TCP: it listens on 127.0.0.1 for the server's EthernetClient
// and can call in to the server's EthernetServer, speaking the protocol through TechnicalServices' own
// crypto (RC4), ymodem and externCGlobalFun (LZO, .cfg files) classes.
//
// Wire, as EthernetClient and EthernetServer speak it (ISO-8859-1, each direction RC4 through its
// own crypto object whose keystream runs on for the whole connection):
//   command  "\x01" + password + "&" + command [+ " " + seconds since 2000-01-01] + "\r"
//   reply    one XML element + "\r\n": <RESULT ID="n"/>, or <RESULT ID="0">element</RESULT> where
//            the reply carries data (INFO, ACCESS_STATE); non-zero ids are the error ids of
//            EthernetClient.cs and ymodemException.cs (2021 bad password).
//   files    download and upload: a first reply, then the .cfg file (4-byte network-order length
//            + LZO1X data, as CompressConfig writes it) by YMODEM, then a closing reply.
//   call-in  the panel opens with <PARAMETER_SERVER_REQUEST OPERATION= INSTALLATION_ID= SN= KEEP=/>
//            and then answers the server's commands until the server hangs up.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using Elnevex.SigNETPro.TechnicalServices.SigNETControllerComms.Comms;

namespace PanelStandIn
{
    public class Panel
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding("iso-8859-1");
        private static readonly DateTime Since2000 = new DateTime(2000, 1, 1);

        private readonly object _lock = new object();
        private readonly externCGlobalFun _fun = new externCGlobalFun();
        private readonly List<Socket> _sessions = new List<Socket>();
        private TcpListener _listener;
        private byte[] _configuration;

        public int Port { get; private set; }
        public string Password { get; set; }
        /// <summary>INFO SN gives it in hex (CheckSerialNumber parses hex), a call-in in decimal
        /// (CheckSerialNumberByInstallationID compares it with the stored decimal).</summary>
        public int SerialNumber { get; set; }
        public int DeviceId { get; set; }
        public string FirmwareVersion { get; set; }
        /// <summary>SigNETPanelType number; 2 (PANEL_4000) takes the first typePanel kind.</summary>
        public int PanelType { get; set; }
        public bool EngineerMode { get; set; }
        /// <summary>The panel's clock runs this far from the machine's; settime sets it.</summary>
        public TimeSpan ClockOffset { get; private set; }
        /// <summary>Panel-clock time the configuration was last stored (INFO CFGTIME).</summary>
        public DateTime ConfigTime { get; private set; }
        /// <summary>"type result cfgtime" of the last ps_complete received.</summary>
        public string LastPsComplete { get; private set; }

        public Panel(int port, string password, int serialNumber, int deviceId, string firmwareVersion, int panelType, byte[] configuration)
        {
            Port = port;
            Password = password;
            SerialNumber = serialNumber;
            DeviceId = deviceId;
            FirmwareVersion = firmwareVersion;
            PanelType = panelType;
            EngineerMode = true;
            _configuration = configuration;
            ConfigTime = Now;
        }

        public DateTime Now
        {
            get { return DateTime.Now + ClockOffset; }
        }

        /// <summary>The configuration XML the panel holds.</summary>
        public byte[] Configuration
        {
            get { lock (_lock) { return _configuration; } }
        }

        /// <summary>Listens on 127.0.0.1:Port (0: a free port, then Port tells which).</summary>
        public void Start()
        {
            _listener = new TcpListener(IPAddress.Loopback, Port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            Thread accept = new Thread(Accept);
            accept.IsBackground = true;
            accept.Start();
        }

        public void Stop()
        {
            if (_listener != null)
            {
                _listener.Stop();
            }
            lock (_sessions)
            {
                foreach (Socket socket in _sessions)
                {
                    socket.Close();
                }
            }
        }

        /// <summary>
        /// Calls in to an EthernetServer with PARAMETER_SERVER_REQUEST (operation 1: send me the
        /// stored configuration, keep = KEEP flags; 2: take my configuration; 3: serial-number
        /// test), answers the server until it hangs up and returns the last ps_complete it sent
        /// ("type result cfgtime"), or null.
        /// </summary>
        public string CallIn(string host, int port, int operation, int installationId, int keep)
        {
            using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                socket.Connect(host, port);
                // A server gone quiet ends the call after 30 s, as the server's own reads do.
                socket.ReceiveTimeout = 30000;
                crypto tx = new crypto();
                Reply(socket, tx, "<PARAMETER_SERVER_REQUEST OPERATION=\"" + operation + "\" INSTALLATION_ID=\"" + installationId
                    + "\" SN=\"" + SerialNumber + "\" KEEP=\"" + keep + "\"/>");
                return Serve(socket, new crypto(), tx);
            }
        }

        private void Accept()
        {
            while (true)
            {
                Socket socket;
                try
                {
                    socket = _listener.AcceptSocket();
                }
                catch (Exception)
                {
                    return;
                }
                lock (_sessions)
                {
                    _sessions.Add(socket);
                }
                Thread session = new Thread(() =>
                {
                    try
                    {
                        Serve(socket, new crypto(), new crypto());
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine("PanelStandIn: session ended: " + e.Message);
                    }
                    finally
                    {
                        socket.Close();
                        lock (_sessions)
                        {
                            _sessions.Remove(socket);
                        }
                    }
                });
                session.IsBackground = true;
                session.Start();
            }
        }

        /// <summary>Answers command frames until the peer hangs up; rx deciphers what comes in,
        /// tx ciphers what goes out.</summary>
        private string Serve(Socket socket, crypto rx, crypto tx)
        {
            string lastPsComplete = null;
            byte[] one = new byte[1];
            StringBuilder frame = new StringBuilder();
            // One byte at a time, so no byte of a following YMODEM transfer is taken here.
            while (socket.Receive(one) == 1)
            {
                string c = Latin1.GetString(one);
                rx.crypto_rc4(ref c, ref c, 1);
                if (c[0] != '\r')
                {
                    frame.Append(c[0]);
                    continue;
                }
                string ps = Answer(socket, rx, tx, frame.ToString());
                if (ps != null)
                {
                    lastPsComplete = ps;
                }
                frame.Length = 0;
            }
            return lastPsComplete;
        }

        private string Answer(Socket socket, crypto rx, crypto tx, string frame)
        {
            int amp = frame.IndexOf('&');
            if (amp < 1 || frame[0] != '\x01' || frame.Substring(1, amp - 1) != Password)
            {
                Reply(socket, tx, Result(2021));
                return null;
            }
            string[] words = frame.Substring(amp + 1).Split(' ');
            switch ((externCGlobalFun.commandGroup)_fun.checkCommand(words[0]))
            {
                case externCGlobalFun.commandGroup.info_sn:
                    Reply(socket, tx, "<RESULT ID=\"0\"><INFO SN=\"" + SerialNumber.ToString("X") + "\" CFGTIME=\""
                        + ConfigTime.ToString("HHmmssddMMyyyy", CultureInfo.InvariantCulture) + "\" DEVICE-ID=\"" + DeviceId
                        + "\" VERSION=\"" + SecurityElement.Escape(FirmwareVersion) + "\" TYPE=\"" + PanelType + "\"/></RESULT>");
                    break;
                case externCGlobalFun.commandGroup.settime:
                    ClockOffset = Since2000.AddSeconds(long.Parse(words[1])) - DateTime.Now;
                    Reply(socket, tx, Result(0));
                    break;
                case externCGlobalFun.commandGroup.download:
                    SendConfiguration(socket, rx, tx);
                    break;
                case externCGlobalFun.commandGroup.upload:
                    ReceiveConfiguration(socket, rx, tx);
                    break;
                case externCGlobalFun.commandGroup.ps_complete:
                    LastPsComplete = string.Join(" ", words, 1, words.Length - 1);
                    Reply(socket, tx, Result(0));
                    return LastPsComplete;
                case externCGlobalFun.commandGroup.engineer_mode_enable:
                    Reply(socket, tx, Result(EngineerMode ? 2022 : 0));
                    EngineerMode = true;
                    break;
                case externCGlobalFun.commandGroup.engineer_mode_disable:
                    Reply(socket, tx, Result(EngineerMode ? 0 : 2024));
                    EngineerMode = false;
                    break;
                case externCGlobalFun.commandGroup.access_state:
                    Reply(socket, tx, "<RESULT ID=\"0\"><ACCESS_STATE ENGMODE=\"" + (EngineerMode ? 1 : 0) + "\"/></RESULT>");
                    break;
                default:
                    // No command of this panel; the code has no id for it, any non-zero id is an error.
                    Reply(socket, tx, Result(1));
                    break;
            }
            return null;
        }

        /// <summary>download: the configuration goes out as a .cfg file by YMODEM once the peer sends 'C'.</summary>
        private void SendConfiguration(Socket socket, crypto rx, crypto tx)
        {
            string cfgFile = Path.Combine(Path.GetTempPath(), "PanelStandIn_" + Guid.NewGuid().ToString("N") + ".cfg");
            string cfg = null;
            try
            {
                if (_fun.CompressConfig(Configuration, cfgFile, Kind()))
                {
                    _fun.ReadFile(cfgFile, -1, ref cfg);
                }
            }
            finally
            {
                File.Delete(cfgFile);
            }
            if (cfg == null)
            {
                Reply(socket, tx, Result(2032));
                return;
            }
            Reply(socket, tx, Result(0));
            ymodem sender = new ymodem(socket, ref tx, ref rx, cfg, "signet.cfg", 0);
            int done = 0;
            while (done == 0)
            {
                done = sender.ymodemTask();
            }
            Reply(socket, tx, Result(done == 1 ? 0 : 2032));
        }

        /// <summary>upload: a .cfg file comes in by YMODEM; the panel keeps the XML it holds.</summary>
        private void ReceiveConfiguration(Socket socket, crypto rx, crypto tx)
        {
            Reply(socket, tx, Result(0));
            ymodem receiver = new ymodem(socket, ref tx, ref rx);
            // The peer may read the first 'C' together with the reply above: as a YMODEM receiver
            // does, send 'C' again (each second, ten times at most) until the sender starts.
            int tries = 0;
            do
            {
                receiver.ymodem_send_c();
            }
            while (!socket.Poll(1000000, SelectMode.SelectRead) && ++tries < 10);
            int done = 0;
            while (done == 0)
            {
                done = receiver.ymodemTask();
            }
            if (done != 1)
            {
                Reply(socket, tx, Result(2031));
                return;
            }
            string stem = Path.Combine(Path.GetTempPath(), "PanelStandIn_" + Guid.NewGuid().ToString("N"));
            try
            {
                _fun.WriteFile(stem + ".cfg", receiver.getData());
                if (!_fun.DecompressConfigurationFile(stem + ".cfg", stem + ".xml", Kind()))
                {
                    Reply(socket, tx, Result(2033));
                    return;
                }
                lock (_lock)
                {
                    _configuration = File.ReadAllBytes(stem + ".xml");
                    ConfigTime = Now;
                }
            }
            finally
            {
                File.Delete(stem + ".cfg");
                File.Delete(stem + ".xml");
            }
            Reply(socket, tx, Result(0));
        }

        private externCGlobalFun.typePanel Kind()
        {
            return PanelType == 2 ? externCGlobalFun.typePanel.typePanel_4000 : externCGlobalFun.typePanel.typePanel_Safe;
        }

        private static string Result(int id)
        {
            return "<RESULT ID=\"" + id + "\"/>";
        }

        private static void Reply(Socket socket, crypto tx, string xml)
        {
            string text = xml + "\r\n";
            tx.crypto_rc4(ref text, ref text, text.Length);
            byte[] bytes = Latin1.GetBytes(text);
            socket.Send(bytes, bytes.Length, SocketFlags.None);
        }
    }
}
