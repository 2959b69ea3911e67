/*
 * Drives the parameter server end to end over loopback TCP. TestClient starts one shared
 * TCPClientServer in this process on port 50011, after writing that port into Business.xml and
 * loading entities and panel types. Each TestClient then opens its own socket wrapped in a
 * ClientManager. Every command goes out through Send, which clears the reply list and gathers
 * whatever arrives until the connection goes quiet, so tests pick replies and broadcasts out by
 * command type. The tests cover login, user broadcasts, entity changes, log queries and time sync,
 * checked partly through the client-side managers and the server's EntityManager in the same
 * process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TreeNode = System.Windows.Forms.TreeNode;
using TreeNodeCollection = System.Windows.Forms.TreeNodeCollection;
using TreeView = System.Windows.Forms.TreeView;
using Elnevex.SigNETPro.Business.ClientServerComms;
using Elnevex.SigNETPro.Business.Entity;
using Elnevex.SigNETPro.TechnicalServices.SigNETControllerComms.Comms;
using Elnevex.SigNETPro.TechnicalServices.XmlParsing;
using Elnevex.SigNETPro.UIServices.ClientEntityManager;
using Elnevex.SigNETPro.UIServices.Utility;
using Xunit;
using ClientXmlParser = Elnevex.SigNETPro.UIServices.ClientEntityManager.XmlParser;
using ClientUserManager = Elnevex.SigNETPro.UIServices.ClientUserManager.ClientUserManager;
using ClientUserXmlParser = Elnevex.SigNETPro.UIServices.ClientUserManager.XmlParser;

namespace Tests
{
    /// <summary>
    /// A client program's connection to the parameter server: sends a command and gathers the
    /// replies until none has come for a moment.
    /// </summary>
    internal class TestClient
    {
        internal const int ServerPort = 50011;
        /// <summary>
        /// Shared by every TestClient in the process. It is created under the type lock in Server,
        /// so tests running in parallel start only one server.
        /// </summary>
        private static TCPClientServer _server;
        private readonly ClientManager _connection;
        /// <summary>
        /// The CommandReceived handler fills _replies on the connection's thread while the test
        /// thread reads it, so both sides lock it. _replied is an AutoResetEvent, so several
        /// replies arriving before a wait collapse into one signal.
        /// </summary>
        private readonly List<Command> _replies = new List<Command>();
        private readonly AutoResetEvent _replied = new AutoResetEvent(false);

        /// <summary>
        /// Starts the server as the ParameterServer program does, once per run, on the test port.
        /// </summary>
        public static TCPClientServer Server()
        {
            lock (typeof(TestClient))
            {
                if (_server == null)
                {
                    // The port is written before the server is built, so that the server listens
                    // where the clients connect. Entities and panel types are loaded first so that
                    // entity commands have data to work on.
                    new XMLFileManager(Path.Combine(TechnicalServicesTests.BinFolder, "Business.xml")).UpdateAttribute("SERVER", "port", ServerPort.ToString());
                    EntityManager.Instance.LoadEntities();
                    EntityManager.Instance.LoadPanelTypes();
                    _server = new TCPClientServer();
                    // started off xunit's synchronization context, which would wait for the
                    // listener's BackgroundWorker to finish
                    Thread start = new Thread(_server.Init);
                    start.Start();
                    start.Join();
                    // The pause gives the listener time to start accepting before the first client
                    // connects.
                    Thread.Sleep(500);
                }
                return _server;
            }
        }

        public TestClient()
        {
            Server();
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            socket.Connect(IPAddress.Loopback, ServerPort);
            _connection = new ClientManager(socket, 50);
            _connection.CommandReceived += (sender, e) => { lock (_replies) _replies.Add(e.Command); _replied.Set(); };
        }

        public List<Command> Send(CommandType type, string metaData, byte[] binary = null)
        {
            // Clearing first means the returned list holds only what arrives after this send. A
            // broadcast can still land in it, which is why callers filter by CommandType.
            lock (_replies) _replies.Clear();
            Command command = new Command(type, IPAddress.Loopback, metaData, 0);
            command.BinaryMetaData = binary;
            _connection.SendCommand(command);
            // 700 ms of silence ends the gather. A command answered in several parts keeps
            // extending it while parts keep arriving.
            return Gather(700);
        }

        /// <summary>
        /// Waits up to five seconds for a first reply, then until none has come for quietMs.
        /// </summary>
        public List<Command> Gather(int quietMs)
        {
            // Each successful wait means at least one more reply arrived, so the loop ends only
            // after a full quietMs with nothing new. For example, with quietMs 700 and replies at
            // 0, 300 and 600 ms, the gather ends near 1300 ms. If nothing comes within 5 s, the
            // current list is returned, possibly empty.
            if (_replied.WaitOne(5000))
            {
                while (_replied.WaitOne(quietMs))
                {
                }
            }
            // A copy is returned, so replies the handler adds later do not change the caller's
            // list.
            lock (_replies) return new List<Command>(_replies);
        }

        public string Reply(CommandType type, string metaData)
        {
            // First throws when no reply came within the wait, which fails the test rather than
            // returning null.
            return Send(type, metaData).First().MetaData;
        }

        public void Close()
        {
            _connection.Disconnect();
        }
    }

    public class ServerTests
    {
        /// <summary>
        /// Evaluated once per run, these give every test user a validity window from now to two
        /// years ahead, in ticks.
        /// </summary>
        private static readonly long Now = DateTime.Now.Ticks, Later = DateTime.Now.AddYears(2).Ticks;

        private static string UserXml(string name, string password, int type, int id = 0)
        {
            // FullName is the user name plus " N", which the broadcast test expects back as "carol
            // N". An id of 0 is used for new users, and a real id for updates.
            return "<User UserID=\"" + id + "\" UserName=\"" + name + "\" Password=\"" + password + "\" Active=\"true\" Type=\"" + type +
                "\" FullName=\"" + name + " N\" Title=\"\" Department=\"\" ContactNo=\"\" Email=\"\" Notes=\"\" ValidFrom=\"" + Now +
                "\" ValidTo=\"" + Later + "\" PasswordChangeDate=\"" + Now + "\"/>";
        }

        internal static string GenericXml(string id, int parent)
        {
            // EntityUid 0 marks a new entity, and a parent of 0 places it at the top level.
            return "<Entity EntityUid=\"0\" Type=\"0\" ParentUID=\"" + parent + "\" ID=\"" + id + "\" Description=\"d\" Deleted=\"False\"/>";
        }

        internal static int AddedUid(TestClient client, string xml)
        {
            // The add reply is found by its type because broadcasts can share the list. It reads
            // "true:<uid>", so "true:17" yields 17.
            string reply = client.Send(CommandType.AddEntity, xml).First(c => c.CommandType == CommandType.AddedEntity).MetaData;
            Assert.StartsWith("true:", reply);
            return int.Parse(reply.Split(':')[1]);
        }

        [Fact]
        public void LoginAnswersRightAndWrongPasswords()
        {
            TestClient client = new TestClient();
            Assert.StartsWith("true:", client.Reply(CommandType.AddUser, UserXml("login", "pass1", 1)));
            // The user is added as type 1. A login check sends "name:password", and only the first
            // seven characters of the reply, "true:1:", are compared.
            Assert.Equal("true:1:", client.Reply(CommandType.IsNameExists, "login:pass1").Substring(0, 7));
            Assert.Equal("false:-1", client.Reply(CommandType.IsNameExists, "login:wrong"));
            Assert.Equal("x:login:pass1", client.Reply(CommandType.ClientLoginInform, "x:login:pass1"));
            client.Close();
        }

        [Fact]
        public void UserChangesAreBroadcastToALoggedInClientAndFillItsUserStore()
        {
            TestClient admin = new TestClient(), other = new TestClient();
            admin.Reply(CommandType.AddUser, UserXml("boss", "boss1", 1));
            // This successful login is what the broadcasts below depend on. Getting a reply also
            // shows that the server holds this connection before carol is added.
            Assert.StartsWith("true:1:", other.Reply(CommandType.IsNameExists, "boss:boss1"));

            string added = admin.Reply(CommandType.AddUser, UserXml("carol", "carol1", 0));
            int id = int.Parse(added.Split(':')[1]);
            // other.Gather collects the AddedUser broadcast that arrived while admin was waiting
            // and feeds it to the client-side user store. The store is called with true for the
            // added user and with false for the updated one below.
            Assert.True(ClientUserXmlParser.Instance.GetUserFromXml(other.Gather(1000).Single(c => c.CommandType == CommandType.AddedUser).MetaData, true));
            Assert.Equal("carol N", ClientUserManager.Instance.GetUser(id).FullName);

            Assert.Equal("true", admin.Reply(CommandType.UpdateUser, UserXml("carol", "carol2", 0, id)));
            Assert.True(ClientUserXmlParser.Instance.GetUserFromXml(other.Gather(1000).Single(c => c.CommandType == CommandType.UpdatedUser).MetaData, false));
            Assert.Equal("carol2", ClientUserManager.Instance.GetUser(id).Password);
            // LoadUsers lists the stored users, so the new password must show there as well as in
            // the broadcast.
            Assert.Contains(admin.Send(CommandType.LoadUsers, ""), c => c.MetaData.Contains("Password = \"carol2\""));

            Assert.Equal("true", admin.Reply(CommandType.DeleteUser, id.ToString()));
            // The DeletedUser broadcast carries only the user id, which is parsed and removed from
            // the client store.
            ClientUserManager.Instance.deleteUser(int.Parse(other.Gather(1000).Single(c => c.CommandType == CommandType.DeletedUser).MetaData), false);
            Assert.Null(ClientUserManager.Instance.GetUser(id));
            Assert.Equal("false", admin.Reply(CommandType.DeleteUser, "x"));
            admin.Close();
            other.Close();
        }

        [Fact]
        public void EntitiesOfEveryKindAreAddedAndTheTreeIsSent()
        {
            TestClient client = new TestClient();
            int root = AddedUid(client, GenericXml("Top", 0));
            // Types 2 and 3 carry their own attribute sets. The ampersand in the company name must
            // be escaped as &amp; to keep the XML well formed.
            int customer = AddedUid(client, "<Entity EntityUid=\"0\" Type=\"2\" ParentUID=\"" + root + "\" ID=\"Cust\" Description=\"c\" Uid=\"0\" AccountNumber=\"7\" Name=\"N\" Address1=\"\" Address2=\"\" Address3=\"\" Town=\"\" PostCode=\"\" Country=\"\" Fax=\"\" Email=\"\" ContactName=\"\" ContactPhoneNumber1=\"\" ContactPhoneNumber2=\"\" ContactEmail=\"\" Notes=\"\"/>");
            int company = AddedUid(client, "<Entity EntityUid=\"0\" Type=\"3\" ParentUID=\"" + root + "\" ID=\"Comp\" Description=\"s\" Uid=\"0\" CompanyID=\"5\" CompanyName=\"C &amp; Co\" Address1=\"\" Address2=\"\" Address3=\"\" Town=\"\" PostCode=\"\" Country=\"\" Phone=\"\" Fax=\"\" Email=\"\" Notes=\"\" CompanyLogo=\"\"/>");
            Panel panel = BusinessTests.NewPanel("Site", 3001, 12);
            // The panel sits under the customer, which the tree check below relies on.
            panel.ParentID = customer;
            panel.ServiceCompanyID = company;
            int panelUid = AddedUid(client, ClientXmlParser.Instance.GetXmlFromEntity(panel));

            // a panel below firmware 13 gets the default configuration, stamped with its device id
            string xml = Path.Combine(Path.GetTempPath(), "default-" + Guid.NewGuid() + ".xml"), cfg = xml + ".cfg";
            // The panel's configuration is read straight from the server's EntityManager in this
            // process and written to a temporary .cfg file so that it can be decompressed.
            File.WriteAllBytes(cfg, EntityManager.Instance.GetInstallation(((Panel)EntityManager.Instance.GetEntity(panelUid)).CurrentConfigurationID));
            Assert.True(new externCGlobalFun().DecompressConfigurationFile(cfg, xml, externCGlobalFun.typePanel.typePanel_4000));
            Assert.Equal("3001", new XMLFileManager(xml).XMLFileReader("CFG", "ID", "DEVICE-ID", "VALUE"));
            Assert.Equal("1.2.12", new XMLFileManager(xml).XMLFileReader("SIGNET", "VERSION", 0));

            List<Command> replies = client.Send(CommandType.Entities, "");
            // Only Entities replies are parsed into the client store; PanelType and completion
            // replies share the list.
            foreach (Command reply in replies.Where(c => c.CommandType == CommandType.Entities))
            {
                ClientXmlParser.Instance.GetEntityFromXml(reply.MetaData, false);
            }
            // EntityLoadComplete must be the second to last reply, so exactly one reply follows
            // it.
            Assert.Equal(CommandType.EntityLoadComplete, replies[replies.Count - 2].CommandType);
            Assert.Contains(replies, c => c.CommandType == CommandType.PanelType && c.MetaData.Contains("PANEL_4000"));
            TreeView tree = new TreeView();
            tree.Nodes.Add(new TreeNode("Top"));
            // TreeFill builds the nodes under Top from the client store's copy of root. All then
            // flattens the tree so the panel is found at whatever depth it lands.
            new TreeFill().FindChildren(tree, tree.Nodes[0], ClientEntityManager.Instance.GetEntity(root), -1);
            TreeNode site = All(tree.Nodes).First(n => n.Text == "Site");
            Assert.Equal("Cust", site.Parent.Text);

            // a refresh that moves a top-level entity under another one is taken
            Assert.True(ClientXmlParser.Instance.GetEntityFromXml("<Entity Uid=\"900001\" Type=\"0\" ParentUID=\"0\" ID=\"Loose\"/>", false));
            // The first call adds entity 900001 at the top level. The second call, with the flag
            // set to true, is the refresh that gives it root as its parent.
            Assert.True(ClientXmlParser.Instance.GetEntityFromXml("<Entity Uid=\"900001\" Type=\"0\" ParentUID=\"" + root + "\" ID=\"Loose\"/>", true));
            Assert.Equal(root, ClientEntityManager.Instance.GetEntity(900001).ParentID);
            client.Close();
        }

        private static IEnumerable<TreeNode> All(TreeNodeCollection nodes)
        {
            // Yields depth first, each node before its descendants.
            foreach (TreeNode node in nodes)
            {
                yield return node;
                foreach (TreeNode child in All(node.Nodes))
                {
                    yield return child;
                }
            }
        }

        [Fact]
        public void EntitiesAreUpdatedMovedAndDeletedAndSurviveARestart()
        {
            TestClient client = new TestClient();
            int a = AddedUid(client, GenericXml("A", 0)), b = AddedUid(client, GenericXml("B", a)), c = AddedUid(client, GenericXml("C", a));
            // GenericXml is reused with b's uid swapped in, which renames B to B2.
            Assert.Equal("true", client.Reply(CommandType.UpdateEntity, GenericXml("B2", a).Replace("EntityUid=\"0\"", "EntityUid=\"" + b + "\"")));
            Assert.Equal("false", client.Reply(CommandType.UpdateEntity, "<Entity/>"));
            // MoveEntity takes "uid:newParent", so b moves under c, as the parent check after the
            // reload confirms.
            Assert.Equal("true", client.Reply(CommandType.MoveEntity, b + ":" + c));
            Assert.Equal("false", client.Reply(CommandType.MoveEntity, "999999:" + b));
            Assert.Equal("true", client.Reply(CommandType.DeleteEntity, c.ToString()));
            Assert.Equal("false", client.Reply(CommandType.DeleteEntity, "99999"));
            Assert.Equal("false", client.Reply(CommandType.DeleteEntity, "x"));
            // The gathered replies must include no DeleteEntity answer, while a is still removed,
            // as the reload shows.
            Assert.DoesNotContain(client.Send(CommandType.DeleteEntityNoReply, a.ToString()), r => r.CommandType == CommandType.DeleteEntity);

            // Reloading from storage checks that the changes were saved, not only held in memory.
            Assert.True(EntityManager.Instance.LoadEntities());
            Assert.Equal("B2", EntityManager.Instance.GetEntity(b).ID);
            Assert.Equal(c, EntityManager.Instance.GetEntity(b).ParentID);
            Assert.Null(EntityManager.Instance.GetEntity(a));
            client.Close();
        }

        [Fact]
        public void LogEntriesAreQueriedByTimeAndLevel()
        {
            TestClient client = new TestClient();
            // Both commands fail on uid 424242, and each leaves a log line that the query must
            // return.
            client.Reply(CommandType.DeleteEntity, "424242");
            client.Reply(CommandType.MoveEntity, "424242:1");
            // The query is "fromTicks:toTicks:L<level>" over a window from an hour back to an hour
            // ahead. Rows arrive as LogEntry replies whose metadata splits on '|' with the level
            // third, and the final reply carries "true".
            List<Command> rows = client.Send(CommandType.LogEntry, DateTime.Now.AddHours(-1).Ticks + ":" + DateTime.Now.AddHours(1).Ticks + ":L2");
            Assert.Equal("true", rows.Last().MetaData);
            Assert.Contains(rows, r => r.MetaData.Contains("Delete entity failed for 424242"));
            Assert.Contains(rows, r => r.MetaData.Contains("Move entity failed for 424242:1"));
            Assert.All(rows.Where(r => r.CommandType == CommandType.LogEntry), r => Assert.True(int.Parse(r.MetaData.Split('|')[2]) <= 2));
            Assert.Equal(CommandType.EndLogQuery, client.Send(CommandType.LogEntry, "bad").Single().CommandType);
            client.Close();
        }

        [Fact]
        public void TimeSyncIsSwitchedAndBroadcast()
        {
            TestClient client = new TestClient(), other = new TestClient();
            // a first reply to the other client shows the server holds it before the broadcast
            Assert.StartsWith("false", other.Reply(CommandType.AdjustTimeSync, "x"));
            // Switching sync off answers the sender with "true:0" and sends the bare value to the
            // other client as AdjustedTimeSync.
            Assert.Equal("true:0", client.Reply(CommandType.AdjustTimeSync, "0"));
            Assert.Equal("0", other.Gather(1000).Single(c => c.CommandType == CommandType.AdjustedTimeSync).MetaData);
            Assert.Equal("true:1", client.Reply(CommandType.AdjustTimeSync, "1"));
            // The new setting is also written to Business.xml, where it is read back here.
            Assert.Equal("1", new XMLFileManager(Path.Combine(TechnicalServicesTests.BinFolder, "Business.xml")).XMLFileReader("SYSTEMWIDE_TIMESYNC", "enable", 0));
            client.Close();
            other.Close();
        }
    }
}
