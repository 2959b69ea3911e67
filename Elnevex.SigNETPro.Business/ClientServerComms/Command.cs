/*
 * Carries one request or reply between client and server, plus the event argument and delegate
 * types that ClientManager uses to report received commands and dropped connections. The
 * constructors fill in defaults for whatever the caller leaves out.
 */
using System;
using System.Net;

namespace Elnevex.SigNETPro.Business.ClientServerComms
{
    /// <summary>
    /// One request or reply between the server and a client program. SenderIP and SenderPort of a
    /// received command are the end point it came from; replies are routed by them.
    /// </summary>
    public class Command
    {
        public CommandType CommandType { get; set; }
        public IPAddress Target { get; set; }
        public IPAddress SenderIP { get; set; }
        public int SenderPort { get; set; }
        public string SenderName { get; set; }
        public string MetaData { get; set; }
        public byte[] BinaryMetaData { get; set; }
        public int UserId { get; set; }

        /// <summary>
        /// Builds a command with empty metadata, no sender address, sender port 0 and the given
        /// user id.
        /// </summary>
        public Command(CommandType type, IPAddress target, int userId)
            : this(type, target, "", null, 0, userId)
        {
        }

        /// <summary>
        /// Sets a sender port but leaves the sender address null and the user id 0.
        /// </summary>
        public Command(CommandType type, IPAddress target, string metaData, int senderPort)
            : this(type, target, metaData, null, senderPort, 0)
        {
        }

        /// <summary>
        /// SenderName always starts empty. BinaryMetaData stays null until it is set, and
        /// ClientManager sends null and an empty array as different values.
        /// </summary>
        public Command(CommandType type, IPAddress target, string metaData, IPAddress senderIP, int senderPort, int userId)
        {
            CommandType = type;
            Target = target;
            MetaData = metaData;
            SenderIP = senderIP;
            SenderPort = senderPort;
            UserId = userId;
            SenderName = "";
        }
    }

    /// <summary>
    /// Wraps the command that ClientManager's reader has just rebuilt.
    /// </summary>
    public class CommandEventArgs : EventArgs
    {
        public Command Command { get; private set; }

        public CommandEventArgs(Command command)
        {
            Command = command;
        }
    }

    /// <summary>
    /// Identifies the remote end point whose connection ended.
    /// </summary>
    public class ClientEventArgs : EventArgs
    {
        public IPAddress IP { get; private set; }
        public int Port { get; private set; }

        public ClientEventArgs(IPAddress ip, int port)
        {
            IP = ip;
            Port = port;
        }
    }

    public delegate void CommandReceivedEventHandler(object sender, CommandEventArgs e);
    public delegate void RemoteClientDisconnectedEventHandler(object sender, ClientEventArgs e);
}
