/*
 * Tests the logging, XML settings and panel communication helpers directly, without the server.
 * SetLogger rewrites the LOGGER element of TechnicalServices.xml and resets LogManager. Each
 * logging test restores destination 0, level 5 and the default file in a finally block, so later
 * tests see the usual settings. XMLFileManager is checked for indexed and keyed reads, and for
 * updates that persist to disk. PanelCommsTests covers configuration file packing, command word
 * parsing, modem port allocation, and YMODEM transfers over a loopback socket pair.
 */
using System;
using System.IO;
using Elnevex.SigNETPro.TechnicalServices.LogManager;
using Elnevex.SigNETPro.TechnicalServices.XmlParsing;
using Xunit;

namespace Tests
{
    public class TechnicalServicesTests
    {
        /// <summary>
        /// Business.xml and TechnicalServices.xml are read and rewritten in the folder that holds
        /// the LogManager assembly.
        /// </summary>
        internal static readonly string BinFolder = Path.GetDirectoryName(typeof(LogManager).Assembly.Location);

        /// <summary>
        /// Points the LOGGER settings of the TechnicalServices.xml beside the assemblies at a
        /// destination and level, and makes LogManager read them again.
        /// </summary>
        internal static void SetLogger(string destination, string level, string file)
        {
            XMLFileManager settings = new XMLFileManager(Path.Combine(BinFolder, "TechnicalServices.xml"));
            settings.UpdateAttribute("LOGGER", "destination", destination);
            settings.UpdateAttribute("LOGGER", "level", level);
            settings.UpdateAttribute("LOGGER", "file", file);
            LogManager.Instance.CleanUp();
        }

        [Fact]
        public void LogLineReachesItsFileAndOneBelowTheLevelFilterDoesNot()
        {
            string file = Path.Combine(Path.GetTempPath(), "signet-test-" + Guid.NewGuid() + ".log");
            try
            {
                // Destination 1 writes to the file given. With level 3, the line at level 1 passes
                // and the line at level 5 is dropped.
                SetLogger("1", "3", file);
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "kept line", "7");
                LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5, "filtered line");
                string text = File.ReadAllText(file);
                Assert.Contains("kept line", text);
                Assert.DoesNotContain("filtered line", text);
            }
            finally
            {
                // This runs even when an assert fails, because other tests read and log through
                // the same TechnicalServices.xml.
                SetLogger("0", "5", @"logs\SigNETPro.log");
                File.Delete(file);
            }
        }

        [Fact]
        public void ALevelThatIsNotANumberLeavesLoggingSilent()
        {
            try
            {
                // There is no assert. The test passes as long as logging with an unparsable level,
                // and the CleanUp that follows, throw nothing.
                SetLogger("1", "high", @"logs\SigNETPro.log");
                LogManager.Instance.log(abLogger.typeLog.ERROR, 1, "no logger");
                LogManager.Instance.CleanUp();
            }
            finally
            {
                SetLogger("0", "5", @"logs\SigNETPro.log");
            }
        }

        [Fact]
        public void XmlFileManagerReadsAndUpdatesAFile()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<C><MODEM port=\"1\"/><MODEM port=\"2\"/><CFG ID=\"DEVICE-ID\" VALUE=\"5\"/><CFG ID=\"ETHER-IP\" VALUE=\"1.2.3.4\"/></C>");
            XMLFileManager manager = new XMLFileManager(file);
            // The three-argument reader picks the n-th matching element, counting from zero. Index
            // 1 is the second MODEM, and index 2, past the last one, gives null.
            Assert.Equal("2", manager.XMLFileReader("MODEM", "port", 1));
            Assert.Null(manager.XMLFileReader("MODEM", "port", 2));
            // The four-argument form finds the element whose ID attribute equals the key and reads
            // VALUE from it.
            Assert.Equal("1.2.3.4", manager.XMLFileReader("CFG", "ID", "ETHER-IP", "VALUE"));
            // Updates return true when an element matched and false when none did. The
            // three-argument update changes the first MODEM, as the reread at index 0 shows.
            Assert.True(manager.UpdateAttribute("CFG", "ID", "DEVICE-ID", "VALUE", "77"));
            Assert.True(manager.UpdateAttribute("MODEM", "port", "9"));
            Assert.False(manager.UpdateAttribute("CFG", "ID", "NONE", "VALUE", "1"));
            // A fresh manager reads the file again, which shows that the updates were saved to
            // disk.
            XMLFileManager reread = new XMLFileManager(file);
            Assert.Equal("77", reread.XMLFileReader("CFG", "ID", "DEVICE-ID", "VALUE"));
            Assert.Equal("9", reread.XMLFileReader("MODEM", "port", 0));
            File.Delete(file);
        }
    }
}

namespace Tests
{
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading.Tasks;
    using Elnevex.SigNETPro.TechnicalServices.SigNETControllerComms.Comms;

    public class PanelCommsTests
    {
        /// <summary>
        /// ISO-8859-1 maps each character to one byte, so test strings with é convert to and from
        /// bytes exactly.
        /// </summary>
        private static readonly Encoding Latin1 = Encoding.GetEncoding("iso-8859-1");

        [Fact]
        public void ConfigurationFileRoundTripsAndACorruptOneIsRefused()
        {
            externCGlobalFun fun = new externCGlobalFun();
            string cfg = Path.GetTempFileName(), xml = Path.GetTempFileName();
            byte[] config = Latin1.GetBytes("<CONFIG><SIGNET VARIANT=\"1\" VERSION=\"2\"/><CFG ID=\"DEVICE-ID\" VALUE=\"12\"/></CONFIG>");
            // Packing and then unpacking must give back the original bytes exactly.
            Assert.True(fun.CompressConfig(config, cfg, externCGlobalFun.typePanel.typePanel_4000));
            Assert.True(fun.DecompressConfigurationFile(cfg, xml, externCGlobalFun.typePanel.typePanel_4000));
            Assert.Equal(config, File.ReadAllBytes(xml));
            byte[] corrupt = File.ReadAllBytes(cfg);
            // Flipping one bit in the fourth byte of the packed file is enough for unpacking to
            // report failure.
            corrupt[3] ^= 0x40;
            File.WriteAllBytes(cfg, corrupt);
            Assert.False(fun.DecompressConfigurationFile(cfg, xml, externCGlobalFun.typePanel.typePanel_4000));
        }

        [Fact]
        public void CheckCommandTakesTheFirstWordAndRefusesModemStrings()
        {
            externCGlobalFun fun = new externCGlobalFun();
            // Only the first word picks the commandGroup value, whatever arguments follow it. An
            // AT modem string maps to a negative value.
            Assert.Equal((int)externCGlobalFun.commandGroup.settime, fun.checkCommand("settime 123"));
            Assert.Equal((int)externCGlobalFun.commandGroup.ps_complete, fun.checkCommand("ps_complete 1 0 0"));
            Assert.Equal((int)externCGlobalFun.commandGroup.upload, fun.checkCommand("upload signet.cfg"));
            Assert.True(fun.checkCommand("AT+CSQ") < 0);
        }

        [Fact]
        public void AModemFailureCaughtAsAnExceptionKeepsItsText()
        {
            Exception e = new ModemConnException(System.IO.Ports.SerialError.Frame);
            Assert.Equal("The hardware detected a framing error.", e.Message);
        }

        [Fact]
        public void ModemConnectionsTakeAFreeModemEachAndTheEventCount()
        {
            string config = Path.GetTempFileName();
            // A single MODEM on port 97, enabled both ways, is all that the two connections can
            // share.
            File.WriteAllText(config, "<CONFIG><SERVER_CONFIG no_events_report=\"12\"/><MODEM port=\"97\" pre_listen_string=\"\" " +
                "post_listen_string=\"\" pre_dial_string=\"\" in_enabled=\"1\" out_enabled=\"1\"/></CONFIG>");
            ModemConnection first = new ModemConnection(config, "1234", true, false);
            // The second connection finds the only modem taken, so it reports IN_USE, yet it still
            // reads no_events_report from the config.
            ModemConnection second = new ModemConnection(config, "1234", false, false);
            Assert.Equal("12", second.nEventsReport);
            Assert.Equal((int)ModemConnection.modemComm.IN_USE, second.responseStatus);
            // With the tag marked inConnected, the dial attempt fails and leaves that status as it
            // was.
            first.TagUsed.status = ModemTag.modemStatus.inConnected;
            Assert.False(first.connectModemSP("123"));
            Assert.Equal(ModemTag.modemStatus.inConnected, first.modemStat);
            // freePort releases the modem. A connection built from port 97 directly then also
            // fails to dial.
            first.freePort();
            Assert.False(new ModemConnection("97", "1234").connectModemSP("123"));
            File.Delete(config);
        }

        [Fact]
        public void YmodemTransfersAFileBetweenTwoPeersWithItsCrc()
        {
            // Port 0 lets the system pick a free port, and the listener stops once its one
            // connection is accepted.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Socket a = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            a.Connect((IPEndPoint)listener.LocalEndpoint);
            Socket b = listener.AcceptSocket();
            listener.Stop();
            // The ten-second receive timeouts end a stalled transfer instead of letting it hang.
            a.ReceiveTimeout = b.ReceiveTimeout = 10000;
            // Each end has one crypto object for writing and one for reading, passed by ref into
            // its ymodem.
            crypto aw = new crypto(), ar = new crypto(), bw = new crypto(), br = new crypto();
            // the second file takes more than 255 blocks of 1024
            foreach (string payload in new[] { new string('x', 3000) + "\u00e9<END/>", new string('y', 300 * 1024) })
            {
                ymodem tx = new ymodem(a, ref aw, ref ar, payload, "signet.cfg", 0);
                ymodem rx = new ymodem(b, ref bw, ref br);
                // The sender loops on its own task until ymodemTask returns nonzero. The receiver
                // sends C to start, then polls the same way, and both must finish with 1.
                Task<int> sending = Task.Run(() => { int r = 0; while (r == 0) r = tx.ymodemTask(); return r; });
                rx.ymodem_send_c();
                int received = 0;
                while (received == 0) received = rx.ymodemTask();
                Assert.Equal(1, received);
                Assert.Equal(1, sending.Result);
                // Only the first getLengData characters of the received data are compared with the
                // payload.
                Assert.Equal(payload, rx.getData().Substring(0, rx.getLengData()));
            }
            a.Close();
            b.Close();
            // a receiver polled before its sender answers waits, sending C once a second
            ymodem waiting = new ymodem(new System.IO.Ports.SerialPort(), "");
            for (int i = 0; i < 20; i++) Assert.Equal(0, waiting.ymodemTask());
        }
    }
}
