using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Elnevex.SigNETPro.Business.ClientServerComms;
using Elnevex.SigNETPro.UIServices.ClientEntityManager;
using Elnevex.SigNETPro.UIServices.Utility;
using Elnevex.SigNETPro.TechnicalServices.UserManagement;
using ClientUserManager = Elnevex.SigNETPro.UIServices.ClientUserManager.ClientUserManager;
using ClientUserXmlParser = Elnevex.SigNETPro.UIServices.ClientUserManager.XmlParser;

/// <summary>
/// Drives the parameter server the way the client program does: sends one command and prints every
/// reply until none has come for the wait time. For Entities the replies fill UIServices'
/// ClientEntityManager and the tree is printed through TreeFill; user replies (LoadUsers, AddedUser,
/// UpdatedUser, DeletedUser) fill UIServices' ClientUserManager, which is printed once they stop.
///   UIServicesExample [--server host:port] [--login user:password] [--binary file] [--out file]
///                     [--wait seconds] CommandType [metadata]
/// --login sends IsNameExists first; --binary sends the file as the binary metadata; --out writes
/// the binary metadata of the replies to a file.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string server = "127.0.0.1:50001", login = null, binary = null, output = null;
        int wait = 3, i = 0;
        for (; i < args.Length && args[i].StartsWith("--"); i += 2)
        {
            switch (args[i])
            {
                case "--server": server = args[i + 1]; break;
                case "--login": login = args[i + 1]; break;
                case "--binary": binary = args[i + 1]; break;
                case "--out": output = args[i + 1]; break;
                case "--wait": wait = int.Parse(args[i + 1]); break;
            }
        }
        if (i >= args.Length)
        {
            Console.WriteLine("usage: UIServicesExample [--server host:port] [--login user:password] [--binary file] [--out file] [--wait seconds] CommandType [metadata]");
            return 2;
        }
        CommandType type = (CommandType)Enum.Parse(typeof(CommandType), args[i]);
        string metaData = i + 1 < args.Length ? args[i + 1] : "";

        Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        socket.Connect(server.Split(':')[0], int.Parse(server.Split(':')[1]));
        ClientManager connection = new ClientManager(socket, 100);
        AutoResetEvent replied = new AutoResetEvent(false);
        bool users = false;
        connection.CommandReceived += (sender, e) =>
        {
            Command reply = e.Command;
            Console.WriteLine(reply.CommandType + " " + reply.MetaData + (reply.BinaryMetaData == null ? "" : " [" + reply.BinaryMetaData.Length + " bytes]"));
            if (reply.BinaryMetaData != null && output != null)
            {
                File.WriteAllBytes(output, reply.BinaryMetaData);
            }
            if (type == CommandType.Entities)
            {
                Show(reply);
            }
            users |= Store(reply);
            replied.Set();
        };

        IPAddress target = ((IPEndPoint)socket.RemoteEndPoint).Address;
        if (login != null)
        {
            connection.SendCommand(new Command(CommandType.IsNameExists, target, login, 0));
            replied.WaitOne(wait * 1000);
        }
        Command command = new Command(type, target, metaData, 0);
        if (binary != null)
        {
            command.BinaryMetaData = File.ReadAllBytes(binary);
        }
        connection.SendCommand(command);
        while (replied.WaitOne(wait * 1000))
        {
        }
        if (users)
        {
            foreach (KeyValuePair<int, User> pair in ClientUserManager.Instance.GetReadOnlyUserDict())
            {
                Console.WriteLine("user " + pair.Key + ": " + pair.Value.UserName + " (" + pair.Value.FullName + "), type " + (int)pair.Value.Type + (pair.Value.Active ? ", active" : ", inactive"));
            }
        }
        connection.Disconnect();
        return 0;
    }

    /// <summary>
    /// Feeds an entity reply to UIServices and, once the server says the list is complete, prints
    /// the tree.
    /// </summary>
    private static void Show(Command reply)
    {
        XmlParser parser = XmlParser.Instance;
        switch (reply.CommandType)
        {
            case CommandType.Entities: parser.GetEntityFromXml(reply.MetaData, false); break;
            case CommandType.Panel: parser.GetPanelFromXml(reply.MetaData); break;
            case CommandType.Client: parser.GetClientFromXml(reply.MetaData); break;
            case CommandType.ServiceCompany: parser.GetServiceCompanyFromXml(reply.MetaData); break;
            case CommandType.PanelType: parser.GetPanelTypeFromXml(reply.MetaData); break;
            case CommandType.EntityLoadComplete:
                TreeView tree = new TreeView();
                if (!new TreeFill().FillTree(tree, -1))
                {
                    Console.WriteLine("(no root entity)");
                }
                Print(tree.Nodes, "");
                break;
        }
    }

    /// <summary>
    /// Feeds a user reply to UIServices' ClientUserManager; false for any other reply.
    /// </summary>
    private static bool Store(Command reply)
    {
        switch (reply.CommandType)
        {
            case CommandType.LoadUsers:
            case CommandType.AddedUser: ClientUserXmlParser.Instance.GetUserFromXml(reply.MetaData, true); break;
            case CommandType.UpdatedUser: ClientUserXmlParser.Instance.GetUserFromXml(reply.MetaData, false); break;
            case CommandType.DeletedUser: ClientUserManager.Instance.deleteUser(Int32.Parse(reply.MetaData), false); break;
            default: return false;
        }
        return true;
    }

    private static void Print(TreeNodeCollection nodes, string indent)
    {
        foreach (TreeNode node in nodes)
        {
            Console.WriteLine(indent + node.Text + " (uid " + node.Tag + ")");
            Print(node.Nodes, indent + "  ");
        }
    }
}
