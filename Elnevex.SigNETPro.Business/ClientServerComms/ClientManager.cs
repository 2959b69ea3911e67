/*
 * Handles one socket connection in both directions. Callers send Commands; a background reader
 * thread rebuilds incoming Commands and raises CommandReceived for each. Every frame carries its
 * own length, so the reader collects whole frames whatever way TCP splits them. When the socket
 * closes, or any read or parse fails, the reader stops and raises Disconnected once.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Elnevex.SigNETPro.Business.ClientServerComms
{
    /// <summary>
    /// One end of a client-server connection. Each Command crosses the socket as one frame: a
    /// 4-byte length, then CommandType, Target, SenderName, MetaData, UserId and BinaryMetaData
    /// (length, -1 for none, then the bytes) written by BinaryWriter.
    /// </summary>
    public class ClientManager
    {
        private Socket _socket;
        private int _dataWait;
        /// <summary>
        /// Whole frames go out under this lock, so SendCommand calls from several threads cannot
        /// interleave their bytes on the socket.
        /// </summary>
        private object _sendLock = new object();

        private CommandReceivedEventHandler _commandReceived;
        /// <summary>
        /// Never reset. Once any handler has been attached, every later wait passes at once.
        /// </summary>
        private ManualResetEvent _handled = new ManualResetEvent(false);

        /// <summary>
        /// Commands that arrive before the first handler is attached wait for it.
        /// </summary>
        public event CommandReceivedEventHandler CommandReceived
        {
            // Setting the event releases a reader thread that is holding a received command.
            add { _commandReceived += value; _handled.Set(); }
            remove { _commandReceived -= value; }
        }
        public event RemoteClientDisconnectedEventHandler Disconnected;

        public IPAddress IP { get; private set; }
        public int Port { get; private set; }
        public string ClientName { get; set; }
        public string Password { get; set; }
        public int AccessLevel { get; set; }

        /// <param name="dataWait">milliseconds the reader waits for data before it checks again
        /// whether the connection is still open</param>
        public ClientManager(Socket socket, int dataWait)
        {
            _socket = socket;
            _dataWait = dataWait;
            IPEndPoint remote = (IPEndPoint)socket.RemoteEndPoint;
            IP = remote.Address;
            Port = remote.Port;
            // Reading starts in the constructor, so IP and Port are set before any command is
            // raised. The thread is a background thread, so it does not keep the process alive.
            Thread reader = new Thread(Receive);
            reader.IsBackground = true;
            reader.Start();
        }

        public void SendCommand(Command cmd)
        {
            MemoryStream body = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(body);
            writer.Write((int)cmd.CommandType);
            writer.Write(cmd.Target == null ? "" : cmd.Target.ToString());
            writer.Write(cmd.SenderName ?? "");
            writer.Write(cmd.MetaData ?? "");
            writer.Write(cmd.UserId);
            // A -1 length marks a null array, so the reader can tell it apart from an empty one,
            // which has length 0.
            writer.Write(cmd.BinaryMetaData == null ? -1 : cmd.BinaryMetaData.Length);
            if (cmd.BinaryMetaData != null)
            {
                writer.Write(cmd.BinaryMetaData);
            }
            // For example, a 30-byte body gives a 34-byte frame: 30 written as an int in the
            // machine's byte order, then the body.
            byte[] frame = new byte[4 + body.Length];
            BitConverter.GetBytes((int)body.Length).CopyTo(frame, 0);
            body.ToArray().CopyTo(frame, 4);
            lock (_sendLock)
            {
                _socket.Send(frame);
            }
        }

        public void Disconnect()
        {
            _socket.Close();
        }

        private void Receive()
        {
            try
            {
                while (true)
                {
                    // Poll takes microseconds, so a dataWait of 500 ms becomes 500000. Poll also
                    // reports readable when the peer has closed; the read that follows then
                    // returns null, which ends the loop.
                    if (!_socket.Poll(_dataWait * 1000, SelectMode.SelectRead))
                    {
                        continue;
                    }
                    byte[] length = ReadBytes(4);
                    if (length == null)
                    {
                        break;
                    }
                    // A body length of 0 gives an empty array, and parsing it throws, which ends
                    // the loop the same way a closed connection does.
                    byte[] body = ReadBytes(BitConverter.ToInt32(length, 0));
                    if (body == null)
                    {
                        break;
                    }
                    BinaryReader reader = new BinaryReader(new MemoryStream(body));
                    CommandType type = (CommandType)reader.ReadInt32();
                    string target = reader.ReadString();
                    string senderName = reader.ReadString();
                    // C# evaluates arguments left to right, so MetaData is read before UserId,
                    // matching the order SendCommand writes them. The sender address comes from
                    // this socket, not from the frame.
                    Command cmd = new Command(type, target.Length == 0 ? null : IPAddress.Parse(target), reader.ReadString(), IP, Port, reader.ReadInt32());
                    cmd.SenderName = senderName;
                    int binaryLength = reader.ReadInt32();
                    cmd.BinaryMetaData = binaryLength < 0 ? null : reader.ReadBytes(binaryLength);
                    // Until a handler is attached, the reader blocks here holding one command.
                    // Nothing more is read from the socket meanwhile.
                    _handled.WaitOne();
                    _commandReceived(this, new CommandEventArgs(cmd));
                }
            }
            catch (Exception)
            {
            }
            // Reached after a clean close and after any exception, including the one Disconnect
            // causes by closing the socket under a pending Poll or Receive.
            if (Disconnected != null)
            {
                Disconnected(this, new ClientEventArgs(IP, Port));
            }
        }

        /// <summary>
        /// Reads exactly count bytes; null when the connection closed first.
        /// </summary>
        private byte[] ReadBytes(int count)
        {
            // A count of 0 returns an empty array without touching the socket.
            byte[] data = new byte[count];
            int read = 0;
            while (read < count)
            {
                // Receive may return fewer bytes than asked for, so the loop keeps asking for the
                // rest at the current offset.
                int n = _socket.Receive(data, read, count - read, SocketFlags.None);
                if (n == 0)
                {
                    return null;
                }
                read += n;
            }
            return data;
        }
    }
}
