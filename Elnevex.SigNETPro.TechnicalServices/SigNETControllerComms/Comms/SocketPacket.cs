/*
 * Carries the per-connection state for one socket: the socket itself, a receive buffer, two crypto
 * objects, a ymodem object and the values of the current command. The copy constructor takes every
 * field from another packet except the receive buffer, which it allocates again, so the new packet
 * starts with an empty buffer.
 */
using System;
using System.Net.Sockets;

namespace Elnevex.SigNETPro.TechnicalServices.SigNETControllerComms.Comms
{
    internal class SocketPacket
    {
        public System.Net.Sockets.Socket m_currentSocket;

        public SocketPacket(Socket socket)
        {
            m_currentSocket = socket;
            // Receive buffer of 3024 bytes; both constructors allocate their own, so packets made
            // by them do not share this array.
            dataBufferRec = new byte[3024];
            cryRClSP = new crypto();
            cryTClSP = new crypto();
        }

        public SocketPacket(SocketPacket sp)
        {
            m_currentSocket = sp.m_currentSocket;
            command = sp.command;
            rmID = sp.rmID;
            pwd = sp.pwd;
            freqNextRp = sp.freqNextRp;
            dueDate = sp.dueDate;
            cryRClSP = sp.cryRClSP;
            cryTClSP = sp.cryTClSP;
            ymodemSP = sp.ymodemSP;

            dataBufferRec = new byte[3024];
            serverReceiveMode = sp.serverReceiveMode;
            panelId = sp.panelId;
            configTime = sp.configTime;
            fileName = sp.fileName;
            keep = sp.keep;
        }

        public string command = "";
        public int freqNextRp = 6;
        /// <summary>
        /// Field initializers run before either constructor body, so dueDate starts as the creation
        /// time and freqNextRp as 6 unless the copy constructor overwrites them.
        /// </summary>
        public DateTime dueDate = DateTime.Now;
        public string rmID = "";
        public string pwd = "";
        public byte[] dataBufferRec;
        public crypto cryRClSP;
        public crypto cryTClSP;
        public ymodem ymodemSP;
        public ServerReceiveMode serverReceiveMode;
        public int panelId;
        public string configTime;
        public string fileName;
        public ushort keep;

    }
}
