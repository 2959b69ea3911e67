/*
 * Exercises the business layer with five tests. Two socket-connected ClientManagers pass a Command
 * between them, and the client's entity XML is parsed by the server's parser. The EntityManager
 * singleton's entity, history and installation calls are checked against a live database. The
 * smart comparison rules and the expansion of hex data into bits are also covered. The database
 * test counts established TCP connections to port 14330 before and after its calls, to see that
 * connections go back to the pool. NewPanel builds the fully filled panel the tests share.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Elnevex.SigNETPro.Business.ClientServerComms;
using Elnevex.SigNETPro.Business.Entity;
using Elnevex.SigNETPro.Business.Expand;
using Xunit;
using ClientXmlParser = Elnevex.SigNETPro.UIServices.ClientEntityManager.XmlParser;

namespace Tests
{
    public class BusinessTests
    {
        /// <summary>
        /// Fills every string property, empty where no value matters. Name carries an apostrophe so
        /// quoting through XML and SQL is exercised.
        /// </summary>
        internal static Panel NewPanel(string id, int installationId, int firmware)
        {
            Panel panel = new Panel();
            panel.ID = id;
            panel.Description = "panel " + id;
            panel.InstallationID = installationId;
            panel.PanelType = (int)SigNETPanelType.PANEL_4000;
            panel.FirmwareVersion = firmware;
            panel.IPAddress = "127.0.0.1";
            panel.Port = 50100;
            panel.PhoneNumber1 = panel.PhoneNumber2 = panel.Address1 = panel.Address2 = panel.Address3 = "";
            panel.Town = panel.PostCode = panel.Country = panel.OnSiteLocation = panel.Notes = "";
            panel.Name = "O'Brien site";
            panel.Password = "1111";
            return panel;
        }

        /// <summary>Connections open to the database stand-in (TechnicalServices.xml's port).</summary>
        private static int DatabaseConnections()
        {
            // Counts only established connections whose remote port is 14330. Other sockets on the
            // machine do not affect the figure.
            return IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections().Count(c => c.RemoteEndPoint.Port == 14330 && c.State == TcpState.Established);
        }

        [Fact]
        public void CommandCrossesASocketStampedWithTheSendersEndPoint()
        {
            // Port 0 lets the system pick a free loopback port. The listener is stopped once its
            // single connection has been accepted.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Socket client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            client.Connect((IPEndPoint)listener.LocalEndpoint);
            ClientManager server = new ClientManager(listener.AcceptSocket(), 50);
            listener.Stop();
            ClientManager sender = new ClientManager(client, 50);
            Command received = null;
            ManualResetEvent arrived = new ManualResetEvent(false), gone = new ManualResetEvent(false);
            // The handlers run on ClientManager's receiving side, and the events let the test
            // thread wait up to 5 s for them.
            server.CommandReceived += (s, e) => { received = e.Command; arrived.Set(); };
            server.Disconnected += (s, e) => gone.Set();

            Command cmd = new Command(CommandType.SaveInstallation, IPAddress.Loopback, "5:7", IPAddress.Loopback, 0, 3);
            // 0 and 255 check that bytes at both ends of the range cross unchanged.
            cmd.BinaryMetaData = new byte[] { 0, 1, 2, 255 };
            sender.SendCommand(cmd);
            Assert.True(arrived.WaitOne(5000));
            Assert.Equal(CommandType.SaveInstallation, received.CommandType);
            Assert.Equal("5:7", received.MetaData);
            Assert.Equal(new byte[] { 0, 1, 2, 255 }, received.BinaryMetaData);
            // The received command must carry the client socket's own local port as the sender
            // port.
            Assert.Equal(((IPEndPoint)client.LocalEndPoint).Port, received.SenderPort);
            Assert.Equal(IPAddress.Loopback, received.SenderIP);

            // Disconnecting the sender must raise Disconnected on the server side.
            sender.Disconnect();
            Assert.True(gone.WaitOne(5000));
        }

        [Fact]
        public void EntityXmlFromTheClientIsReadByTheServer()
        {
            // The client parser is a singleton and the server parser a fresh instance, so each
            // direction uses its own code.
            ClientXmlParser client = ClientXmlParser.Instance;
            XmlParser server = new XmlParser();

            Panel panel = (Panel)server.GetEntityFromXml(client.GetXmlFromEntity(NewPanel("P1", 4711, 12)));
            Assert.Equal("P1", panel.ID);
            Assert.Equal(4711, panel.InstallationID);
            Assert.Equal("O'Brien site", panel.Name);
            // The positional constructor takes the installation id as the string "4713" and the
            // serial as a number. The asserts show they come out as 4713 and "305419896".
            Panel built = new Panel(1, 0, "P", "", "", "", 0, 0, 0, 0, Entity.entityType.PANEL, false, 0, 1, "4713", 305419896, 0, 2, 13, "127.0.0.1", 50100,
                "", "", "", "", "", "", "", "", "", "", 0, 0, "", DateTime.MinValue, DateTime.MinValue, DateTime.MinValue, 1, "1234");
            Assert.Equal(4713, built.InstallationID);
            Assert.Equal("305419896", built.SerialNumber);

            Client customer = new Client();
            customer.ID = "C1";
            customer.Description = customer.Name = customer.Address1 = customer.Address2 = customer.Address3 = "";
            customer.Town = customer.PostCode = customer.Country = customer.Fax = customer.Email = customer.ContactName = "";
            customer.ContactPhoneNumber1 = customer.ContactPhoneNumber2 = customer.ContactEmail = customer.Notes = "";
            customer.AccountNumber = 88;
            customer.Town = "A & B";
            Client readClient = (Client)server.GetEntityFromXml(client.GetXmlFromEntity(customer));
            Assert.Equal(88, readClient.AccountNumber);
            Assert.Equal("A & B", readClient.Town);

            ServiceCompany company = new ServiceCompany();
            company.ID = "S1";
            company.Description = company.Address1 = company.Address2 = company.Address3 = company.Town = company.PostCode = "";
            company.Country = company.Phone = company.Fax = company.Email = company.Notes = company.CompanyLogo = "";
            company.CompanyID = 9;
            company.CompanyName = "Alarms <Ltd>";
            Assert.Equal("Alarms <Ltd>", ((ServiceCompany)server.GetEntityFromXml(client.GetXmlFromEntity(company))).CompanyName);

            Generic folder = new Generic();
            folder.ID = "Site";
            folder.Description = "d";
            folder.ParentID = 3;
            Entity readFolder = server.GetEntityFromXml(client.GetXmlFromEntity((Entity)folder));
            Assert.Equal(Entity.entityType.GENERIC, readFolder.Type);
            Assert.Equal(3, readFolder.ParentID);
            // An element with no entity data parses to null.
            Assert.Null(server.GetEntityFromXml("<Entity/>"));

            // detached with null, a folder can be put back under its old parent
            readFolder.UnsetParent(folder);
            readFolder.UnsetParent(null);
            Assert.Null(readFolder.Parent);
            readFolder.UnsetParent(folder);
            Assert.Contains(readFolder, folder.GetChildList());
        }

        [Fact]
        public void EntityManagerKeepsEntitiesAndInstallationsInTheDatabase()
        {
            EntityManager manager = EntityManager.Instance;
            Assert.True(manager.LoadEntities());
            // Closes pooled connections so the baseline count does not include idle leftovers.
            SqlConnection.ClearAllPools();
            int connections = DatabaseConnections();
            Generic folder = new Generic();
            // An apostrophe in the ID exercises SQL quoting.
            folder.ID = "Folder's";
            folder.Description = "";
            Assert.True(manager.AddEntity(folder));
            Assert.Equal("Folder's", manager.GetEntity(folder.Uid).ID);

            Panel panel = NewPanel("P2", 4712, 13);
            panel.ParentID = folder.Uid;
            Assert.True(manager.AddEntity(panel));
            panel.Notes = "changed";
            Assert.True(manager.UpdateEntity(panel));

            Generic other = new Generic();
            other.ID = "Other";
            other.Description = "";
            Assert.True(manager.AddEntity(other));
            // After the move, the panel's parent is other, which is why it survives the folder's
            // deletion below.
            Assert.True(manager.MoveEntity(panel.Uid, other.Uid, 0, 0, panel.PanelUid));
            Assert.Equal("", manager.GetTop20DiffHistory(panel.Uid));
            Assert.Equal("", manager.GetDiffHistory(DateTime.Now.AddHours(-1).Ticks, DateTime.Now.Ticks, panel.Uid));
            // each call closed its connection, so the pool handed the same one on
            Assert.InRange(DatabaseConnections(), 0, connections + 1);

            Assert.True(manager.SaveNewInstallation(panel.Uid, new byte[] { 1, 1 }, 0));
            // Uid 0 has no entity, so the save is refused.
            Assert.False(manager.SaveNewInstallation(0, new byte[] { 1, 1 }, 0));
            int first = panel.CurrentConfigurationID;
            Assert.True(manager.SaveNewInstallation(panel.Uid, new byte[] { 2, 2 }, 0));
            Assert.Equal(new byte[] { 2, 2 }, manager.GetInstallation(panel.CurrentConfigurationID));
            // The second save must keep the first configuration as the previous one, and reverting
            // restores its bytes { 1, 1 }.
            Assert.Equal(first, manager.GetPreviousConfigUid(panel.Uid));
            Assert.True(manager.RevertToPreviousConfigUid(panel.Uid));
            Assert.Equal(new byte[] { 1, 1 }, manager.GetInstallation(panel.CurrentConfigurationID));

            Assert.True(manager.DeleteEntity(folder.Uid));
            Assert.Null(manager.GetEntity(folder.Uid));
            // Reloading from the database shows the update, the move and the deletion persisted.
            Assert.True(manager.LoadEntities());
            Panel reloaded = (Panel)manager.GetEntity(panel.Uid);
            Assert.Equal("changed", reloaded.Notes);
            Assert.Equal("O'Brien site", reloaded.Name);
            Assert.Equal(other.Uid, reloaded.ParentID);
            Assert.Null(manager.GetEntity(folder.Uid));
        }

        [Fact]
        public void SmartComparisonAppliesTheNumericAndTextRules()
        {
            TCPClientServer server = new TCPClientServer();
            // The rules are loaded through the private loader, which must report success before
            // any comparison.
            Assert.True((bool)typeof(TCPClientServer).GetMethod("LoadSmartComparison", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(server, null));
            // The asserts fix these outcomes: leading zeros ignored for ZONE/TYPE, "" equal to
            // "0", "0a" equal to "A" for NAME, and a leading space ignored but case kept for
            // SITE-NAME. SERVER_ADDRESS keeps its zeros, and LOGO matches any pair.
            Assert.True(server.SmartComparison("ZONE", "TYPE", "007", "7", null));
            Assert.True(server.SmartComparison("ZONE", "TYPE", "", "0", null));
            Assert.True(server.SmartComparison("ZONE", "NAME", "0a", "A", null));
            Assert.True(server.SmartComparison("CFG", "VALUE", " Shop", "Shop", "SITE-NAME"));
            Assert.False(server.SmartComparison("CFG", "VALUE", "shop", "Shop", "SITE-NAME"));
            Assert.False(server.SmartComparison("PARAMETER_SERVER", "SERVER_ADDRESS", "7", "007", null));
            Assert.True(server.SmartComparison("X", "LOGO", "a", "b", null));
        }

        [Fact]
        public void ChainOfCommandExpandsHexDataIntoTheBitTable()
        {
            // "05" is binary 0000 0101. Counting bits from 1 at the least significant, bits 1 and
            // 3 are set and bit 2 is clear.
            ChainOfCommand.Instance.FindAndExpand("ZONES", "ZONE", "Z12ATTRIB", "05");
            string html = ChainOfCommand.Instance.Html;
            Assert.Contains("Bit 1: 1", html);
            Assert.Contains("Bit 2: 0", html);
            Assert.Contains("Bit 3: 1", html);
            // Data that is not hex leaves Html empty, replacing the previous call's table on the
            // shared instance.
            ChainOfCommand.Instance.FindAndExpand("ZONES", "ZONE", "Z12ATTRIB", "zz");
            Assert.Equal(string.Empty, ChainOfCommand.Instance.Html);
        }
    }
}
