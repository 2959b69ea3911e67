/*
 * Runs the server's configuration jobs end to end: a TestClient sends commands, StandIn panels
 * answer on local ports or call in, and the tests read the results back through EntityManager.
 * Configuration XML is built as text and turned into the .cfg bytes the server stores through
 * externCGlobalFun and temporary files. It is turned back into XML to check what was stored or
 * sent. Replies come asynchronously, so AwaitAll polls with Gather until a reply of the wanted
 * type shows up. Each test first adds its own site and panel entity under its own installation id,
 * and the call-in test also starts an EthernetServer on CallInPort wired to the server's
 * delegates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Elnevex.SigNETPro.Business.ClientServerComms;
using Elnevex.SigNETPro.Business.Entity;
using Elnevex.SigNETPro.TechnicalServices.SigNETControllerComms.Comms;
using Elnevex.SigNETPro.TechnicalServices.XmlParsing;
using Xunit;
using ClientXmlParser = Elnevex.SigNETPro.UIServices.ClientEntityManager.XmlParser;
using StandIn = PanelStandIn.Panel;

namespace Tests
{
    /// <summary>
    /// The configuration jobs through the parameter server, with panels played by PanelStandIn.
    /// </summary>
    public class PanelTests
    {
        /// <summary>
        /// Serial is the serial number the panels in these tests report. CallInPort is written into
        /// config.xml as the call-in listen port and is used by every call-in.
        /// </summary>
        private const int Serial = 0x12345678, CallInPort = 50012;

        /// <summary>
        /// DEVICE-ID must match the panel entity's installation id and VARIANT its type, or a save
        /// is refused (codes 2 and 3 in the save test). The site name is the value the tests search
        /// for to tell configurations apart, and ip and dhcp feed ETHER-IP and ETHER-DHCP for the
        /// KEEP and comparison tests.
        /// </summary>
        private static string ConfigXml(int deviceId, string site, string variant = "S4000", string ip = "0.0.0.0", string dhcp = "0")
        {
            return "<CONFIGURATION><SIGNET VARIANT=\"" + variant + "\" VERSION=\"1.3.13\"/><CFG ID=\"DEVICE-ID\" VALUE=\"" + deviceId +
                "\"/><CFG ID=\"SITE-NAME\" VALUE=\"" + site + "\"/><CFG ID=\"ETHER-DHCP\" VALUE=\"" + dhcp + "\"/><CFG ID=\"ETHER-IP\" VALUE=\"" + ip +
                "\"/><CFG ID=\"ETHER-NETMASK\" VALUE=\"255.255.255.0\"/><CFG ID=\"ETHER-GATEWAY\" VALUE=\"0.0.0.0\"/><CFG ID=\"ETHER-DNS\" VALUE=\"0.0.0.0\"/>" +
                "<PARAMETER_SERVER SERVER_ADDRESS=\"127.0.0.1\" SERVER_PORT=\"50002\"/></CONFIGURATION>";
        }

        /// <summary>A configuration XML as the server stores it: a .cfg file's bytes.</summary>
        private static byte[] Cfg(string xml)
        {
            // CompressConfig writes only to a path, so the bytes go through a temporary file that
            // is read back and deleted. The assertion fails the test here if compression fails.
            string file = Path.GetTempFileName();
            Assert.True(new externCGlobalFun().CompressConfig(Encoding.UTF8.GetBytes(xml), file, externCGlobalFun.typePanel.typePanel_4000));
            byte[] cfg = File.ReadAllBytes(file);
            File.Delete(file);
            return cfg;
        }

        private static string Xml(byte[] cfg)
        {
            // This reverses Cfg: the .cfg bytes are written to a temporary file and decompressed
            // to a second file with ".xml" appended. Both files are removed once the text is read.
            string file = Path.GetTempFileName(), xml = file + ".xml";
            File.WriteAllBytes(file, cfg);
            Assert.True(new externCGlobalFun().DecompressConfigurationFile(file, xml, externCGlobalFun.typePanel.typePanel_4000));
            string text = File.ReadAllText(xml);
            File.Delete(file);
            File.Delete(xml);
            return text;
        }

        private static string Stored(int panelUid)
        {
            // Reads whichever configuration is current at the time of the call, so after a revert
            // it returns the restored one rather than the newest saved.
            return Xml(EntityManager.Instance.GetInstallation(Entity(panelUid).CurrentConfigurationID));
        }

        private static Panel Entity(int panelUid)
        {
            // The cast throws InvalidCastException if uid names an entity that is not a Panel. The
            // entity is looked up on each call, so assertions see fields the server changed in
            // between.
            return (Panel)EntityManager.Instance.GetEntity(panelUid);
        }

        private static StandIn StartPanel(int deviceId, string site)
        {
            // The password "1234" matches the one AddPanel stores, and "1.3.13" matches the
            // VERSION in ConfigXml. After Start the panel listens, and its Port is what AddPanel
            // records.
            StandIn panel = new StandIn(0, "1234", Serial, deviceId, "1.3.13", 2, Encoding.UTF8.GetBytes(ConfigXml(deviceId, site)));
            panel.Start();
            return panel;
        }

        /// <summary>Adds a panel entity (firmware 13, time sync on) reaching a panel on 127.0.0.1:port.</summary>
        private static int AddPanel(TestClient client, int installationId, int port)
        {
            // The site entity is added first so the panel can be placed under it through ParentID.
            // The panel's name is "P" plus the installation id, which is what the export line
            // carries after the id.
            Panel panel = BusinessTests.NewPanel("P" + installationId, installationId, 13);
            panel.Port = port;
            panel.Password = "1234";
            panel.TimeSync = true;
            panel.ParentID = ServerTests.AddedUid(client, ServerTests.GenericXml("Sites" + installationId, 0));
            return ServerTests.AddedUid(client, ClientXmlParser.Instance.GetXmlFromEntity(panel));
        }


        /// <summary>Sends a command and gathers the replies until one of the given type has come
        /// (a minute at most).</summary>
        private static List<Command> AwaitAll(TestClient client, CommandType reply, CommandType type, string metaData, byte[] binary = null)
        {
            // Send returns the replies already there, then up to 12 Gather calls follow while the
            // latest batch lacks the wanted type. Each Gather replaces the list, so the result is
            // only the last batch. A test that reads two reply types from it, as the upload does
            // with UploadConfiguration and DownloadConfiguration, needs both in that batch.
            List<Command> replies = client.Send(type, metaData, binary);
            for (int i = 0; i < 12 && !replies.Any(c => c.CommandType == reply); i++)
            {
                replies = client.Gather(700);
            }
            return replies;
        }

        private static Command Await(TestClient client, CommandType reply, CommandType type, string metaData, byte[] binary = null)
        {
            // First throws InvalidOperationException when no reply of that type came, so a timeout
            // fails the test at this point.
            return AwaitAll(client, reply, type, metaData, binary).First(c => c.CommandType == reply);
        }

        private static string Await(TestClient client, CommandType type, string metaData, byte[] binary = null)
        {
            // For commands whose reply carries the same type as the request; only the reply's text
            // is returned.
            return Await(client, type, type, metaData, binary).MetaData;
        }

        private static string Html(Command reply)
        {
            // The reply's binary part is gzip-compressed HTML; it is unpacked and read whole as
            // text.
            using (GZipStream gzip = new GZipStream(new MemoryStream(reply.BinaryMetaData), CompressionMode.Decompress))
            using (StreamReader reader = new StreamReader(gzip))
            {
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void ConfigurationIsDownloadedFromAndUploadedToThePanel()
        {
            TestClient client = new TestClient();
            StandIn standIn = StartPanel(7001, "onPanel");
            int uid = AddPanel(client, 7001, standIn.Port);
            // "1" turns time sync on for the system. Together with TimeSync set on the panel in
            // AddPanel, this lets the upload set the panel's clock, which is checked further on.
            Assert.Equal("true:1", client.Reply(CommandType.AdjustTimeSync, "1"));

            // The first download reads the panel's configuration into a new installation and
            // replies "true:" with its id. It also records the serial number and marks the panel
            // in sync.
            string downloaded = Await(client, CommandType.DownloadConfiguration, uid.ToString());
            int configId = Entity(uid).CurrentConfigurationID;
            Assert.Equal("true:" + configId, downloaded);
            Assert.Contains("VALUE=\"onPanel\"", Stored(uid));
            Assert.Equal(Serial.ToString(), Entity(uid).SerialNumber);
            Assert.True(Entity(uid).InSyncWithPanel);
            // The panel's last ps_complete starts with "2 0 ". The call-in test expects the same
            // start for operation 2, in which the panel sends its configuration.
            Assert.StartsWith("2 0 ", standIn.LastPsComplete);
            // Installation takes "configurationId:panelUid" and returns the stored .cfg bytes.
            // Single needs exactly one Installation reply in the batch Send returned.
            Command installation = client.Send(CommandType.Installation, configId + ":" + uid).Single(c => c.CommandType == CommandType.Installation);
            Assert.Contains("VALUE=\"onPanel\"", Xml(installation.BinaryMetaData));

            // A saved installation answers with a capitalised "True:" and leaves the panel out of
            // sync until it is uploaded.
            Assert.StartsWith("True:", Await(client, CommandType.SaveNewInstallation, uid + ":0", Cfg(ConfigXml(7001, "fromServer"))));
            Assert.False(Entity(uid).InSyncWithPanel);
            // The upload reply and the read-back DownloadConfiguration reply are both taken from
            // this one batch.
            List<Command> replies = AwaitAll(client, CommandType.UploadConfiguration, CommandType.UploadConfiguration, uid.ToString());
            Assert.Equal("true", replies.First(c => c.CommandType == CommandType.UploadConfiguration).MetaData);
            Assert.Contains("VALUE=\"fromServer\"", Encoding.UTF8.GetString(standIn.Configuration));
            // time sync is on for the panel and the system: settime set the panel's clock
            Assert.NotEqual(TimeSpan.Zero, standIn.ClockOffset);
            // The offset must also lie within two seconds either way, so the clock was set to
            // about the test's own time.
            Assert.True(Math.Abs(standIn.ClockOffset.TotalSeconds) < 2);
            // the configuration is read back from the panel at once
            Assert.Equal("true:" + Entity(uid).CurrentConfigurationID + ":hide", replies.First(c => c.CommandType == CommandType.DownloadConfiguration).MetaData);
            Assert.Contains("VALUE=\"fromServer\"", Stored(uid));
            Assert.True(Entity(uid).InSyncWithPanel);
            standIn.Stop();
            client.Close();
        }

        [Fact]
        public void PanelErrorsAreReported()
        {
            TestClient client = new TestClient();
            StandIn standIn = StartPanel(7101, "p");
            int uid = AddPanel(client, 7101, standIn.Port);

            // Changing the device id after the entity was made gives a mismatch, which the
            // download reports as "false:3".
            standIn.DeviceId = 7102;
            Assert.Equal("false:3", Await(client, CommandType.DownloadConfiguration, uid.ToString()));
            // the serial number was taken on first contact
            Assert.Equal(Serial.ToString(), Entity(uid).SerialNumber);
            standIn.DeviceId = 7101;
            // With the device id right again, a serial different from the recorded one gives
            // "false:2".
            standIn.SerialNumber = Serial + 1;
            Assert.Equal("false:2", Await(client, CommandType.DownloadConfiguration, uid.ToString()));
            standIn.SerialNumber = Serial;
            // A save is made first so the upload has something to send. With the panel's password
            // no longer matching the entity's, both directions give "false:8".
            standIn.Password = "4321";
            Assert.StartsWith("True:", Await(client, CommandType.SaveNewInstallation, uid + ":0", Cfg(ConfigXml(7101, "s"))));
            Assert.Equal("false:8", Await(client, CommandType.DownloadConfiguration, uid.ToString()));
            Assert.Equal("false:8", Await(client, CommandType.UploadConfiguration, uid.ToString()));
            standIn.Password = "1234";

            // a panel out of engineer mode refuses an upload; the stored configuration comes back
            standIn.EngineerMode = false;
            Command refused = Await(client, CommandType.UploadConfiguration, CommandType.UploadConfiguration, uid.ToString());
            Assert.Equal("false:1", refused.MetaData);
            Assert.Contains("VALUE=\"s\"", Xml(refused.BinaryMetaData));

            // With the panel stopped nothing answers on its port, and both directions give
            // "false:7".
            standIn.Stop();
            Assert.Equal("false:7", Await(client, CommandType.DownloadConfiguration, uid.ToString()));
            Assert.Equal("false:7", Await(client, CommandType.UploadConfiguration, uid.ToString()));
            client.Close();
        }

        [Fact]
        public void ConfigurationsAreSavedVerifiedMergedRevertedAndExported()
        {
            TestClient client = new TestClient();
            // No StandIn is started for this panel; port 50100 is only recorded, and it appears at
            // the end of the export line.
            int uid = AddPanel(client, 7201, 50100);

            string saved = Await(client, CommandType.SaveNewInstallation, uid + ":0", Cfg(ConfigXml(7201, "first")));
            int first = Entity(uid).CurrentConfigurationID;
            // The reply is "True:" followed by the id of the new installation, which became
            // current.
            Assert.Equal("True:" + first, saved);
            // a configuration for another panel, or of another panel type, is refused
            Assert.Equal("False:" + first + ":2", Await(client, CommandType.SaveNewInstallation, uid + ":0", Cfg(ConfigXml(7202, "x"))));
            Assert.Equal("False:" + first + ":3", Await(client, CommandType.SaveNewInstallation, uid + ":0", Cfg(ConfigXml(7201, "x", "S9999"))));

            // SaveInstallation rewrites the current configuration in place
            Assert.Equal("True", Await(client, CommandType.SaveInstallation, first + ":" + uid, Cfg(ConfigXml(7201, "edited"))));
            Assert.Equal(first, Entity(uid).CurrentConfigurationID);
            Assert.Contains("VALUE=\"edited\"", Stored(uid));

            // MergeConfig stamps the panel's device id on a configuration made for another
            string merged = Await(client, CommandType.MergeConfig, uid + ":0", Cfg(ConfigXml(7777, "merged")));
            Assert.Equal("True:" + Entity(uid).CurrentConfigurationID, merged);
            Assert.Contains("<CFG ID=\"DEVICE-ID\" VALUE=\"7201\"", Stored(uid));
            Assert.Contains("VALUE=\"merged\"", Stored(uid));

            // This command is keyed by the installation id 7201 rather than the entity uid, and
            // its reply adds that id after the new configuration id.
            string byId = Await(client, CommandType.SaveNewInstallationByInstallationID, "7201", Cfg(ConfigXml(7201, "byId")));
            Assert.Equal("True:" + Entity(uid).CurrentConfigurationID + ":7201", byId);
            Assert.Contains("VALUE=\"byId\"", Stored(uid));
            // A device-id mismatch answers "False:" with the panel's uid and 2. An installation id
            // that no panel has, 7299, answers "False:0:0".
            Assert.Equal("False:" + uid + ":2", Await(client, CommandType.SaveNewInstallationByInstallationID, "7201", Cfg(ConfigXml(7202, "x"))));
            Assert.Equal("False:0:0", Await(client, CommandType.SaveNewInstallationByInstallationID, "7299", Cfg(ConfigXml(7299, "x"))));

            // RevertConfig makes the one before the newest the newest again
            string reverted = Await(client, CommandType.RevertConfig, uid.ToString());
            // The saves so far were first (edited in place), merged and byId, so the revert makes
            // merged current again. The reply is "true:", the uid and the new current id.
            Assert.Equal("true:" + uid + ":" + Entity(uid).CurrentConfigurationID, reverted);
            Assert.Contains("VALUE=\"merged\"", Stored(uid));

            // The export sends Installation replies and ends with ConfigExportComplete, the type
            // AwaitAll waits for.
            List<Command> exported = AwaitAll(client, CommandType.ConfigExportComplete, CommandType.ExportAllConfigs, "");
            // This panel's line starts with its installation id and the name AddPanel gave it;
            // Single fails if there is no such line or more than one.
            Command export = exported.Single(c => c.CommandType == CommandType.Installation && c.MetaData.StartsWith("7201:P7201:"));
            // The line ends with values stored for this panel, among them the password 1234 and
            // the port 50100 set in AddPanel.
            Assert.EndsWith(":PANEL_4000:1.3.13:0:0:127.0.0.1:::1234:50100", export.MetaData);
            Assert.Contains("VALUE=\"merged\"", Xml(export.BinaryMetaData));
            Assert.Equal("true", exported.Single(c => c.CommandType == CommandType.ConfigExportComplete).MetaData);
            client.Close();
        }

        [Fact]
        public void ChangesAreListedAndShownAsHtml()
        {
            TestClient client = new TestClient();
            int uid = AddPanel(client, 7401, 50100);
            // Two saves give the two configurations that the history and comparison work on. The
            // second changes SITE-NAME and writes ETHER-DHCP as "00".
            Await(client, CommandType.SaveNewInstallation, uid + ":0", Cfg(ConfigXml(7401, "before")));
            // SITE-NAME is text, ETHER-DHCP a number: "00" equals "0" for SmartComparison.xml's rules
            Await(client, CommandType.SaveNewInstallation, uid + ":0", Cfg(ConfigXml(7401, "after", dhcp: "00")));
            int current = Entity(uid).CurrentConfigurationID;

            // ConfigHistoryTop20 is answered with a ConfigHistory reply whose binary part is
            // UTF-16 text. Records are separated by ':' and a record's fields by ','. This fresh
            // panel should have two records, one per save.
            string top20 = Encoding.Unicode.GetString(Await(client, CommandType.ConfigHistory, CommandType.ConfigHistoryTop20, uid.ToString()).BinaryMetaData);
            string[] records = top20.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(2, records.Length);
            // ConfigHistory takes start ticks, end ticks and uid. A window of an hour either side
            // of now covers both saves, and the two record sets are compared sorted, so their
            // order may differ.
            string history = Encoding.Unicode.GetString(Await(client, CommandType.ConfigHistory, CommandType.ConfigHistory,
                DateTime.Now.AddHours(-1).Ticks + ":" + DateTime.Now.AddHours(1).Ticks + ":" + uid).BinaryMetaData);
            Assert.Equal(records.OrderBy(r => r), history.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries).OrderBy(r => r));
            Assert.Equal("false", Await(client, CommandType.ConfigHistory, "x"));

            // True in the third field chooses the smart comparison for the current configuration.
            // The page shows the before and after values side by side.
            Command smart = Await(client, CommandType.ViewChanges, CommandType.ViewChanges, uid + ":" + current + ":true");
            Assert.Equal("True", smart.MetaData);
            string html = Html(smart);
            Assert.Contains("<b>/CONFIGURATION/CFG[ID=SITE-NAME]</b>", html);
            Assert.Contains("VALUE=&quot;before&quot;</td><td style='background-color: lightgreen'>VALUE=&quot;after&quot;", html);
            Assert.DoesNotContain("ETHER-DHCP", html);
            // With false the comparison is plain and is answered with a ViewChangesAdvanced reply,
            // and the DHCP difference now shows.
            string simple = Html(Await(client, CommandType.ViewChanges, CommandType.ViewChangesAdvanced, uid + ":" + current + ":false"));
            Assert.Contains("VALUE=&quot;after&quot;", simple);
            Assert.Contains("<b>/CONFIGURATION/CFG[ID=ETHER-DHCP]</b>", simple);

            // HistoricChange finds the change by its time in the history
            string newest = records.Select(r => r.Split(',')[0]).OrderBy(t => long.Parse(t)).Last();
            Command historic = Await(client, CommandType.ViewChanges, CommandType.HistoricChange, newest + ":" + uid + ":true:true");
            Assert.Equal("true", historic.MetaData);
            // Only the text from "Files compare." on is compared, so the two pages may differ
            // before that marker.
            Assert.Equal(html.Substring(html.IndexOf("Files compare.")), Html(historic).Substring(Html(historic).IndexOf("Files compare.")));
            client.Close();
        }

        /// <summary>Calls in to the server as panel 7301 answering each command with its reply in
        /// answers (RESULT 0 for the others) and returns the ps_complete it got.</summary>
        private static string CallInAnswering(int operation, int serial, Dictionary<string, string> answers)
        {
            // Latin-1 maps each byte to one char and back, so the encrypted text survives the
            // conversion between string and bytes.
            Encoding latin1 = Encoding.GetEncoding("iso-8859-1");
            using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                socket.Connect("127.0.0.1", CallInPort);
                // A Receive that waits longer than 30000 ms throws a SocketException and fails the
                // test.
                socket.ReceiveTimeout = 30000;
                // Receiving and sending use separate RC4 states, because each direction's
                // keystream moves on with every byte it handles.
                crypto rx = new crypto(), tx = new crypto();
                // The first message is the panel's request. psComplete stays null unless the
                // server sends ps_complete.
                string reply = "<PARAMETER_SERVER_REQUEST OPERATION=\"" + operation + "\" INSTALLATION_ID=\"7301\" SN=\"" + serial + "\" KEEP=\"0\"/>", psComplete = null;
                byte[] one = new byte[1];
                while (reply != null)
                {
                    // The line ending is added before encryption, so it is encrypted along with
                    // the text.
                    reply += "\r\n";
                    tx.crypto_rc4(ref reply, ref reply, reply.Length);
                    socket.Send(latin1.GetBytes(reply));
                    string command = "", c = "";
                    // Reads and decrypts one byte at a time. command gets each character only once
                    // the next has arrived, so the closing "\r" is never added. The loop also
                    // stops when Receive returns 0.
                    while (c != "\r" && socket.Receive(one) == 1)
                    {
                        command += c;
                        c = latin1.GetString(one);
                        rx.crypto_rc4(ref c, ref c, 1);
                    }
                    // Everything up to the first '&' is dropped (all of it is kept when there is
                    // none). The first word is the command name and the rest are its arguments.
                    string[] words = command.Substring(command.IndexOf('&') + 1).Split(' ');
                    if (words[0] == "ps_complete")
                    {
                        psComplete = string.Join(" ", words, 1, words.Length - 1);
                    }
                    // An empty command ends the conversation. Otherwise the matching answer is
                    // sent, or RESULT 0 for a command not in answers.
                    reply = command == "" ? null : answers.ContainsKey(words[0]) ? answers[words[0]] : "<RESULT ID=\"0\"/>";
                }
                return psComplete;
            }
        }

        [Fact]
        public void PanelsCallingInAreServed()
        {
            TestClient client = new TestClient();
            TCPClientServer server = TestClient.Server();
            // The listen port goes into config.xml before the EthernetServer is built, and the
            // test then expects the server listening on CallInPort.
            new XMLFileManager(Path.Combine(TechnicalServicesTests.BinFolder, "config.xml")).UpdateAttribute("IP", "listen_port", CallInPort.ToString());
            // Each delegate hands one kind of call-in job to the TCPClientServer: download,
            // upload, status, serial check by installation id, time sync and config merge.
            EthernetServer panels = new EthernetServer(server.GetPanelInitiatedConfigurationDownloadDelegate(),
                server.GetPanelInitiatedConfigurationUploadDelegate(), server.SetPanelInitiatedConfigurationStatusDelegate(),
                server.SetCheckSerialNumberByInstallationIDDelegate(), server.GetTimeSyncDelegate(), server.GetMergeConfigFilesDelegate());
            // The finally stops listening so the port is freed even when an assertion fails.
            try
            {
                Assert.True(panels.listeningOn);
                // Time sync is on, so the operation 1 call-in sets the panel's clock, as checked
                // through ClockOffset further on.
                Assert.Equal("true:1", client.Reply(CommandType.AdjustTimeSync, "1"));
                int uid = AddPanel(client, 7301, 50100);
                StandIn standIn = new StandIn(0, "1234", Serial, 7301, "1.3.13", 2, Encoding.UTF8.GetBytes(ConfigXml(7301, "panelSide", ip: "10.1.2.3")));

                // operation 3: the serial-number test; the first call-in's serial number is kept
                Assert.Equal("3 0 0", standIn.CallIn("127.0.0.1", CallInPort, 3, 7301, 0));
                // A serial different from the recorded one gives "3 2 0". ResetSerialNumber clears
                // the recorded serial for a known uid and answers "false" for 0, and the next
                // call-in records Serial + 1.
                standIn.SerialNumber = Serial + 1;
                Assert.Equal("3 2 0", standIn.CallIn("127.0.0.1", CallInPort, 3, 7301, 0));
                Assert.Equal("true", client.Reply(CommandType.ResetSerialNumber, uid.ToString()));
                Assert.Equal("false", client.Reply(CommandType.ResetSerialNumber, "0"));
                Assert.Equal("3 0 0", standIn.CallIn("127.0.0.1", CallInPort, 3, 7301, 0));
                Assert.Equal((Serial + 1).ToString(), Entity(uid).SerialNumber);

                // operation 2: the panel sends its configuration, stored as a new installation
                Assert.StartsWith("2 0 ", standIn.CallIn("127.0.0.1", CallInPort, 2, 7301, 0));
                Assert.Contains("VALUE=\"panelSide\"", Stored(uid));
                Assert.True(Entity(uid).InSyncWithPanel);

                // operation 1 with KEEP 1: the stored configuration goes to the panel with the
                // panel's network settings kept, and is read back
                Await(client, CommandType.SaveNewInstallation, uid + ":0", Cfg(ConfigXml(7301, "serverSide")));
                Assert.StartsWith("1 0 ", standIn.CallIn("127.0.0.1", CallInPort, 1, 7301, 1));
                string onPanel = Encoding.UTF8.GetString(standIn.Configuration);
                Assert.Contains("VALUE=\"serverSide\"", onPanel);
                Assert.Contains("<CFG ID=\"ETHER-IP\" VALUE=\"10.1.2.3\"", onPanel);
                Assert.Contains("<CFG ID=\"ETHER-IP\" VALUE=\"10.1.2.3\"", Stored(uid));
                Assert.NotEqual(TimeSpan.Zero, standIn.ClockOffset);

                // operation 1 without KEEP: the stored configuration goes as it is
                Await(client, CommandType.SaveNewInstallation, uid + ":0", Cfg(ConfigXml(7301, "plain")));
                Assert.StartsWith("1 0 ", standIn.CallIn("127.0.0.1", CallInPort, 1, 7301, 0));
                Assert.Contains("<CFG ID=\"ETHER-IP\" VALUE=\"0.0.0.0\"", Encoding.UTF8.GetString(standIn.Configuration));
                Assert.Contains("VALUE=\"plain\"", Stored(uid));

                // a panel whose configuration cannot be read back is told the operation failed
                Dictionary<string, string> failing = new Dictionary<string, string> { { "upload", "<RESULT ID=\"2001\"/>" },
                    { "download", "<RESULT ID=\"2032\"/>" }, { "info", "<RESULT ID=\"0\"><INFO CFGTIME=\"12000001012020\"/></RESULT>" } };
                // With these answers the operation 1 call-in ends with "1 3 0". Once info is
                // answered with a non-zero RESULT, operation 2 ends with "2 3 0".
                Assert.Equal("1 3 0", CallInAnswering(1, standIn.SerialNumber, failing));
                failing["info"] = "<RESULT ID=\"1008\"/>";
                Assert.Equal("2 3 0", CallInAnswering(2, standIn.SerialNumber, failing));

                // the server stops listening and listens again
                Assert.True(panels.endListening());
                Assert.True(panels.startListening());
                // After the restart, call-ins are served again on the same port.
                Assert.Equal("3 0 0", standIn.CallIn("127.0.0.1", CallInPort, 3, 7301, 0));
            }
            finally
            {
                // This runs again even after the endListening above, and its return value is not
                // checked.
                panels.endListening();
            }
            client.Close();
        }
    }
}
