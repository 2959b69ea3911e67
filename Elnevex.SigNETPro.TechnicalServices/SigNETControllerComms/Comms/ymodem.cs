/*
 * Runs a YMODEM transfer that sends or receives one file held as a string of bytes. The link is
 * either a socket, where every byte passes through a crypto object, or a serial port, where bytes
 * go in clear. A constructor or one of the init methods picks the direction and resets the state
 * machine. The caller then calls ymodemTask repeatedly; it polls the link, feeds each received
 * byte to the transmit or receive handler, and returns busy, done or fail as an int. The handlers
 * reply with frames or single control bytes built by the ymodem_send_ helpers, which all write
 * through kernel_write, and the fields state, seq, data_inx, data_len, frame and timer carry
 * progress between calls until getData reads the result back.
 */
using System;
using System.Linq;
using System.Text;
using System.Net.Sockets;

namespace Elnevex.SigNETPro.TechnicalServices.SigNETControllerComms.Comms
    {
    /* RECEIVER STATE DIAGRAM: ---------------------------------*
	* INIT -> HEADER-> DATA_INIT -> DATA -> NULL 				*
	*---------------------------------------------------------*/
    /*
	* TRANSMITTER STATE DIAGRAM: ------------------------------*
	* INIT -> HEADER -->DATA-->EOT-->NULL_INIT-->NULL			*
	*---------------------------------------------------------*/

    /// <summary>
    /// YMODEM class. 
    /// usato per passare file su socket o porta seriale.
    /// </summary>
    class ymodem : externCGlobalFun
        {
        /// <summary>
        /// Used by ymodemTask: the sender fails when the elapsed Seconds value exceeds it, and the
        /// receiver uses a third of it (10) as its limit once data is flowing.
        /// </summary>
        const int YMODEM_TIMEOUT = 30; //30 seconds.
        /// <summary>
        /// Start byte of a frame with 128 data bytes; a whole frame is 3 prefix bytes, 128 data
        /// bytes and 2 CRC bytes, 133 in all.
        /// </summary>
        const int YMODEM_SOH = 1;
        /// <summary>
        /// Start byte of a frame with 1024 data bytes, 1029 bytes in all, which is why frame is
        /// allocated with 1029 chars.
        /// </summary>
        const int YMODEM_STX = 2;
        /// <summary>
        /// End of transmission, sent alone by the sender after the last data block is acknowledged.
        /// </summary>
        const int YMODEM_EOT = 4;
        const int YMODEM_ACK = 6;
        const int YMODEM_NAK = 21;
        /// <summary>
        /// Sent by the receiver to ask for the header, the first data block and the closing null
        /// header; it is the code of the letter C.
        /// </summary>
        const int YMODEM_C = 67;
        /// <summary>
        /// Cancel: either side stops at once when it receives this byte.
        /// </summary>
        const int YMODEM_CAN = 24;
        /// <summary>
        /// Filler that pads the last data block to its full packet size; the receiver drops it
        /// because it copies only up to data_len.
        /// </summary>
        const int YMODEM_CPMEOF = 26;

        /// <summary>
        /// Crypto object applied to each byte read from the socket; set by the init overloads that
        /// take crypto references and left null for serial use.
        /// </summary>
        private crypto cryYmodemR = null;
        /// <summary>
        /// Crypto object applied to each string written to the socket.
        /// </summary>
        private crypto cryYmodemW = null;
        /// <summary>
        /// When non-null, the socket is used for all reads and writes and the serial port is
        /// ignored.
        /// </summary>
        Socket ymodemSoc = null;
        System.IO.Ports.SerialPort ymodemSP = null;

        /// <summary>
        /// Time of the last progress; it is reset after each accepted step, so ymodemTask measures
        /// the time since the peer last answered rather than since the transfer began.
        /// </summary>
        DateTime timer;

        /// <summary>
        /// Whole payload to send; chars are turned into bytes through iso-8859-1, so each char must
        /// lie in 0 to 255.
        /// </summary>
        string tx_data = "";
        enum ymodem_direction
            {
            YMODEM_DIRECTION_TX = 0,
            YMODEM_DIRECTION_RX
            };
        /// <summary>
        /// Set by the init methods; ymodemTask branches on it to drive either the sender or the
        /// receiver handler.
        /// </summary>
        ymodem_direction direction;

        /// <summary>
        /// Result codes returned as int by ymodemTask and the byte handlers: BUSY (0) means call
        /// again, while DONE (1) and FAIL (2) end the transfer.
        /// </summary>
        enum ymodem_state
            {
            YMODEM_BUSY = 0,
            YMODEM_DONE,
            YMODEM_FAIL
            };

        /// <summary>
        /// One enum holds both machines: the RX values are used only while direction is RX, and the
        /// TX values only while it is TX. TX_DATA_INIT means the header has been acknowledged and
        /// the sender is waiting for C before the first block.
        /// </summary>
        enum ymodem_stateRX_TX
            {
            YMODEM_STATE_RX_INIT = 0,
            YMODEM_STATE_RX_HEADER,
            YMODEM_STATE_RX_DATA_INIT,
            YMODEM_STATE_RX_DATA,
            YMODEM_STATE_RX_NULL,
            YMODEM_STATE_TX_INIT,
            YMODEM_STATE_TX_HEADER,
            YMODEM_STATE_TX_DATA_INIT,
            YMODEM_STATE_TX_DATA,
            YMODEM_STATE_TX_EOT,
            YMODEM_STATE_TX_NULL_INIT,
            YMODEM_STATE_TX_NULL
            };
        /// <summary>
        /// Current step of whichever machine is running; read and written by both byte handlers and
        /// by ymodemTask.
        /// </summary>
        ymodem_stateRX_TX state;

        //parte TX e RX:
        char[] frame;
        /// <summary>
        /// Number of chars already stored in frame; 0 means the receiver is between frames and is
        /// watching for SOH, STX, EOT or CAN.
        /// </summary>
        short frame_len;
        /// <summary>
        /// Block number, kept to one byte by casting through byte, so after 255 it wraps to 0. The
        /// sender also reuses it as a count of EOT resends.
        /// </summary>
        char seq;
        /// <summary>
        /// Payload length: the length of tx_data when sending, or the length announced in the
        /// received header when receiving.
        /// </summary>
        int data_len;
        /// <summary>
        /// Offset of the next byte to send or store; on the sender it is the start of the block in
        /// flight.
        /// </summary>
        int data_inx;
        /// <summary>
        /// Counts one-second waits without data in the receiver's INIT and DATA_INIT states; more
        /// than 10 fails the transfer.
        /// </summary>
        char retry_count;
        /// <summary>
        /// Receive buffer sized from the header's length; null until a header has been accepted.
        /// </summary>
        char[] rx_data;
        string name;
        /// <summary>
        /// Time value written after the length in the header, sent as decimal text.
        /// </summary>
        ulong file_time;

        /// <summary>
        /// contruttore con socket
        /// </summary>
        /// <param name="soc"></param>
        /// <param name="cw"></param>
        /// <param name="cr"></param>
        public ymodem(Socket soc, ref crypto cw, ref crypto cr)
            {
            // A null socket leaves ymodemSoc null, so kernel_read and kernel_write take the serial
            // branch.
            if (soc != null)
                ymodemSoc = soc;

            // Resets the receiver, then stores cw as the write crypto and cr as the read crypto.
            ymodem_init_rx(ref cw, ref cr);
            }

        /// <summary>
        ///  costruttore con socket
        /// </summary>
        /// <param name="soc"></param>
        /// <param name="cw"></param>
        /// <param name="cr"></param>
        /// <param name="txData"></param>
        /// <param name="file_name"></param>
        /// <param name="fTime"></param>
        public ymodem(Socket soc, ref crypto cw, ref crypto cr, string txData, string file_name, ulong fTime)
            {
            if (soc != null)
                ymodemSoc = soc;
            // Prepares to send txData under the name file_name with time fTime, then stores the
            // crypto pair the same way as the receiving constructor does.
            ymodem_init_tx(ref cw, ref cr, txData, file_name, fTime);
            }

        /// <summary>
        /// costruttore con seriale
        /// </summary>
        /// <param name="modemSp"></param>
        public ymodem(System.IO.Ports.SerialPort modemSp)
            {
            // Only stores the port; ymodem_init_rx or ymodem_init_tx must be called before
            // ymodemTask, because nothing else here sets direction, state or the frame buffer.
            if (modemSp != null)
                ymodemSP = modemSp;
            }

        /// <summary>
        /// costruttore con seriale
        /// </summary>
        /// <param name="modemSp"></param>
        /// <param name="txBuff"></param>
        public ymodem(System.IO.Ports.SerialPort modemSp, string txBuff)
            {
            if (modemSp != null)
                ymodemSP = modemSp;
            // An empty buffer selects receive mode; any other string is sent with an empty name
            // and a time of 0.
            if (txBuff != "")
                {
                ymodem_init_tx(txBuff, "", 0);
                }
            else
                {
                ymodem_init_rx();
                }
            }

        /// <summary>
        /// costruttore con seriale
        /// </summary>
        /// <param name="modemSp"></param>
        /// <param name="txData"></param>
        /// <param name="file_name"></param>
        /// <param name="fTime"></param>
        public ymodem(System.IO.Ports.SerialPort modemSp, string txData, string file_name, ulong fTime)
            {
            if (modemSp != null)
                ymodemSP = modemSp;
            // Sends txData over the serial port in clear; no crypto objects are involved.
            ymodem_init_tx(txData, file_name, fTime);
            }

        /// <summary>
        /// Riceve un byte dal SOCKET o dalla SERIALE. 
        /// Il byte ricevuto dal SOCKET viene decrittato con crypto_rc4.
        /// </summary>
        /// <param name="bySupp">buffer che riceve il byte letto</param>
        /// <returns></returns>
        private int kernel_read(ref byte[] bySupp)
            {
            // Returns the number of bytes read, 0 or 1, with the byte in bySupp[0]; ymodemTask
            // treats only a result of 1 as a received byte.
            try
                {
                int len = 0;
                if (ymodemSoc != null)
                    {
                    // Reads at most one byte per call.
                    byte[] inMessage = new byte[1];
                    len = ymodemSoc.Receive(inMessage, inMessage.Length, SocketFlags.None);
                    // iso-8859-1 maps each byte 0 to 255 to the char of the same value and back,
                    // so the trip through a string changes no value apart from what crypto_rc4
                    // does.
                    String sup = System.Text.Encoding.GetEncoding("iso-8859-1").GetString(inMessage, 0, len);
                    cryYmodemR.crypto_rc4(ref sup, ref sup, sup.Length);
                    //copia nel buffer in uscita
                    bySupp = System.Text.Encoding.GetEncoding("iso-8859-1").GetBytes(sup);
                    }
                else
                    {
                    // The serial path runs only when no socket was given; a missing or closed port
                    // reads as no data and returns 0.
                    if (ymodemSP != null && ymodemSP.IsOpen)
                        {
                        // Polls without blocking: with nothing buffered it returns 0, so
                        // ymodemTask can go on to its timeout checks.
                        if (ymodemSP.BytesToRead != 0)
                            {
                            bySupp[0] = (byte)ymodemSP.ReadByte();
                            // bySupp.Length is 1 here, because ymodemTask passes a one-byte array
                            // and the serial path never replaces it.
                            len = bySupp.Length;
                            }
                        else
                            len = 0;
                        }
                    }
                return len;
                }
            catch (SocketException e)
                {
                // Socket errors are logged and rethrown; ymodemTask turns them into a
                // ymodemException.
                System.Console.WriteLine(e.Message + "\n");
                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.ERROR, 1, "ymodem.kernel_read:" + e.Message + "\n");
                // Something failed.
                throw e;
                }
            catch (System.IO.IOException e)
                {
                // Serial I/O errors are logged and rethrown; ymodemTask logs them again in its
                // general handler and rethrows them.
                System.Console.WriteLine(e.Message + "\n");
                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.ERROR, 1, "ymodem.kernel_read:" + e.Message + "\n");
                throw e;
                }
            }

        /// <summary>
        /// Scrive una stringa sul SOCKET (cryptata RC4) o sulla SERIALE (in chiaro).
        /// </summary>
        /// <param name="strSupp">Stringa da inviare sul SOCKET (o sulla SERIALE come char)</param>
        /// <returns></returns>
        private int kernel_write(ref string strSupp)
            {
            // Returns the byte count sent on the socket, or the encoded length on the serial path
            // even when the port is not open and nothing is written.
            if (ymodemSoc != null)
                {
                // Every frame and control byte goes through here, so all outgoing socket bytes
                // pass through the one write crypto object before encoding.
                cryYmodemW.crypto_rc4(ref strSupp, ref strSupp, strSupp.Length);
                byte[] buffOut = System.Text.Encoding.GetEncoding("iso-8859-1").GetBytes(strSupp);
                return ymodemSoc.Send(buffOut, buffOut.Length, SocketFlags.None);
                }
            else
                {
                // On the serial port the text goes out unchanged, one byte per char.
                byte[] buffOut = System.Text.Encoding.GetEncoding("iso-8859-1").GetBytes(strSupp);
                if (ymodemSP.IsOpen)
                    ymodemSP.Write(buffOut, 0, buffOut.Length);
                return buffOut.Length;
                }

            }

        /// <summary>
        /// Checks a complete frame held in frame. The block number and its complement must sum to
        /// 255 (for example 1 and 254), and the CRC over the 128 or 1024 data bytes must equal the
        /// two bytes after them, high byte first. Logs and returns false on either mismatch.
        /// </summary>
        private bool ymodem_validate_frame()
            {
            int max_packet_size;
            // The start byte alone sets the packet size; only SOH and STX frames reach this
            // method.
            if (frame[0] == YMODEM_SOH)
                {
                max_packet_size = 128;
                }
            else
                {
                max_packet_size = 1024;
                }
            if ((frame[1] + frame[2]) != 255)
                {
                Console.WriteLine("YMODEM: Receive invalid frame");
                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.ERROR, 3, "ymodem.ymodem_validate_frame: Receive invalid frame\n");
                return false;
                }
            // Always copies the 1024 data positions frame[3] to frame[1026], which fit inside the
            // 1029-char buffer; for a SOH frame only the first 128 go into the CRC.
            byte[] tmpBUff = new byte[1024];
            for (int i = 0; i < 1024; i++)
                tmpBUff[i] = (byte)frame[i + 3];
            ushort crc1 = externCGlobalFun.crypto_crc16_ymodem(tmpBUff, (ushort)max_packet_size);
            // For SOH the CRC sits at frame[131] and frame[132]; for STX it sits at frame[1027]
            // and frame[1028].
            ushort crc2 = (ushort)((frame[max_packet_size + 3] << 8) | frame[max_packet_size + 4]);
            if (crc1 != crc2)
                {
                Console.WriteLine("YMODEM: Receive invalid crc");
                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.ERROR, 3, "ymodem.ymodem_validate_frame: Receive invalid crc\n");
                return false;
                }
            return true;
            }

        /// <summary>
        /// Builds the closing frame that tells the receiver no more files follow: SOH, block 0,
        /// complement 255, 128 zero bytes and the CRC of those zeros, 133 bytes in all.
        /// </summary>
        private void ymodem_send_null_header()
            {
            byte[] tmpBUff = new byte[128];
            StringBuilder tmpStr = new StringBuilder("");
            tmpStr.Append((char)YMODEM_SOH);
            tmpStr.Append((char)0);
            tmpStr.Append((char)255);

            // The builder starts with 3 chars, so each pass appends a zero until it holds 131, and
            // copies data positions 3 to 130 into tmpBUff for the CRC.
            for (int i = 3; i < 128 + 3; i++)
                {
                if (i >= tmpStr.Length)
                    tmpStr.Append((char)0);
                tmpBUff[i - 3] = (byte)tmpStr[i];
                }

            Console.WriteLine("YMODEM: Sending null header");
            Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.INFORMATION, 3, "ymodem.ymodem_send_null_header: Sending null header\n");
            ushort crc = externCGlobalFun.crypto_crc16_ymodem(tmpBUff, 128);
            // CRC high byte first, matching the order ymodem_validate_frame reads.
            tmpStr.Append((char)(crc >> 8));
            tmpStr.Append((char)(byte)crc);
            string str = tmpStr.ToString();
            kernel_write(ref str);
            }

        /// <summary>
        /// Builds block 0: SOH, 0, 255, then the name ended by a NUL, the length and the time as
        /// decimal text joined by a space, zero padding up to 128 data bytes, and the CRC. For
        /// example, name "a", length 1500 and time 0 give the data text a, NUL, "1500 0", then
        /// NULs. The receiver parses exactly this layout.
        /// </summary>
        private void ymodem_send_header()
            {
            StringBuilder tmpStr = new StringBuilder("");
            tmpStr.Append((char)YMODEM_SOH);
            tmpStr.Append((char)0);
            tmpStr.Append((char)255);
            tmpStr.Append(name + "\0");
            tmpStr.Append((ulong)data_len);
            tmpStr.Append(" ");
            tmpStr.Append(file_time);
            Console.WriteLine("YMODEM: Sending header, File=" + name + ", Length=" + data_len + ", Time=" + file_time);
            Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.INFORMATION, 3, "YMODEM: ymodem_send_header: Sending header, File=" + name + ", Length=" + data_len + ", Time=" + file_time);
            byte[] tmpBUff = new byte[128];
            // Appends zeros after the header text up to position 130 and copies the 128 data
            // positions into tmpBUff for the CRC.
            for (int i = 3; i < 128 + 3; i++)
                {
                if (i >= tmpStr.Length)
                    tmpStr.Append((char)0);
                tmpBUff[i - 3] = (byte)tmpStr[i];
                }

            ushort crc = externCGlobalFun.crypto_crc16_ymodem(tmpBUff, 128);
            tmpStr.Append((char)(crc >> 8));
            tmpStr.Append((char)(byte)crc);
            string str = tmpStr.ToString();
            kernel_write(ref str);
            }

        /// <summary>
        /// Sends the block that starts at data_inx under block number seq. A remaining count of 128
        /// or less gets a SOH frame; anything larger gets a STX frame with up to 1024 bytes, and
        /// the rest of the packet is filled with CPMEOF. For data_len 1500, block 1 carries bytes 0
        /// to 1023 in STX, and block 2 carries 476 bytes plus 548 fill chars, also in STX.
        /// </summary>
        private void ymodem_send_block()
            {
            ushort crc;
            StringBuilder tmpStr = new StringBuilder("");
            Console.WriteLine("YMODEM: Sending block " + (long)seq);
            Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.INFORMATION, 3, "YMODEM: ymodem_send_block: Sending block " + (long)seq);
            // Bytes not yet acknowledged; this is 0 for an empty payload, which still sends one
            // SOH block made only of fill.
            int k = data_len - data_inx;
            int packet_size;
            if (k <= 128)
                {
                packet_size = 128;
                tmpStr.Append((char)YMODEM_SOH);
                }
            else
                {
                if (k > 1024)
                    {
                    k = 1024;
                    }
                packet_size = 1024;
                tmpStr.Append((char)YMODEM_STX);
                }
            tmpStr.Append(seq);
            // Complement of seq, so seq 1 gives 254 and the pair sums to 255.
            tmpStr.Append((char)(byte)~(byte)seq);
            // Takes k chars from data_inx; k is capped at 1024, so the slice stays within tx_data.
            tmpStr.Append(tx_data.Substring(data_inx, k));

            byte[] tmpBUff = new byte[packet_size];
            int i;
            // Pads the data area with CPMEOF up to the packet size while copying it into tmpBUff
            // for the CRC.
            for (i = 3; i < packet_size + 3; i++)
                {
                if (i >= tmpStr.Length)
                    tmpStr.Append((char)YMODEM_CPMEOF);
                tmpBUff[i - 3] = (byte)tmpStr[i];
                }
            crc = externCGlobalFun.crypto_crc16_ymodem(tmpBUff, (ushort)packet_size);
            tmpStr.Append((char)(crc >> 8));
            tmpStr.Append((char)(byte)crc);

            string str = tmpStr.ToString();
            kernel_write(ref str);
            }

        /// <summary>
        /// A single byte, not a frame; in TX_EOT it is resent when an unexpected reply arrives.
        /// </summary>
        private void ymodem_send_eot()
            {
            Console.WriteLine("YMODEM: Sending EOT");
            Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.INFORMATION, 3, "YMODEM: ymodem_send_eot: Sending EOT\n");
            string str = ((char)YMODEM_EOT) + "";
            kernel_write(ref str);
            }

        /// <summary>
        /// Used by the receiver to abort on a bad header, block number, length, early EOT or
        /// timeout.
        /// </summary>
        private void ymodem_send_can()
            {
            Console.WriteLine("YMODEM: Sending CAN");
            Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.INFORMATION, 3, "YMODEM: ymodem_send_can: Sending CAN\n");
            string str = ((char)YMODEM_CAN) + "";
            kernel_write(ref str);
            }

        /// <summary>
        /// Sent by the receiver when a complete frame fails ymodem_validate_frame, asking for the
        /// same frame again.
        /// </summary>
        private void ymodem_send_nak()
            {
            Console.WriteLine("YMODEM: Sending NAK");
            Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.INFORMATION, 3, "YMODEM: ymodem_send_nak: Sending NAK\n");
            string str = ((char)YMODEM_NAK) + "";
            kernel_write(ref str);
            }

        /// <summary>
        /// Acknowledges a good frame or the EOT; the sender moves on only after this byte.
        /// </summary>
        private void ymodem_send_ack()
            {
            Console.WriteLine("YMODEM: Sending ACK");
            Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.INFORMATION, 3, "YMODEM: ymodem_send_ack: Sending ACK\n");
            string str = ((char)YMODEM_ACK) + "";
            kernel_write(ref str);
            }

        /// <summary>
        /// The receiver sends this after the header, after EOT, and once a second while waiting in
        /// INIT or DATA_INIT.
        /// </summary>
        public void ymodem_send_c()
            {
            Console.WriteLine("YMODEM: Sending C");
            Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.INFORMATION, 3, "YMODEM: ymodem_send_c: Sending C\n");
            string str = ((char)YMODEM_C) + "";
            kernel_write(ref str);
            }

        /// <summary>
        /// Resets the receiver, then stores the crypto objects; on a socket they must be set before
        /// the first kernel_read or kernel_write, because both use them without a null check.
        /// </summary>
        public void ymodem_init_rx(ref crypto cw, ref crypto cr)
            {
            ymodem_init_rx();
            cryYmodemR = cr;
            cryYmodemW = cw;
            }

        /// <summary>
        /// Allocates a 1029-char frame, the size of the largest STX frame, and sets the receiver to
        /// wait for the first frame start. The timer starts now, so ymodemTask sends the first C
        /// after about a second of silence.
        /// </summary>
        public void ymodem_init_rx()
            {
            Console.WriteLine("YMODEM: Receive file");
            Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.INFORMATION, 3, "YMODEM: ymodem_init_rx: Receive file\n");
            frame = new char[1029];
            frame_len = 0;
            retry_count = (char)0;
            // rx_data stays null until a header is accepted.
            rx_data = null;
            direction = ymodem_direction.YMODEM_DIRECTION_RX;
            state = ymodem_stateRX_TX.YMODEM_STATE_RX_INIT;
            timer = DateTime.Now;
            }

        /// <summary>
        /// Puts the sender in TX_INIT, waiting for C; data_inx and seq are set only when the first
        /// block is requested.
        /// </summary>
        public void ymodem_init_tx(string txData, string file_name, ulong fTime)
            {
            direction = ymodem_direction.YMODEM_DIRECTION_TX;
            state = ymodem_stateRX_TX.YMODEM_STATE_TX_INIT;
            tx_data = txData;
            data_len = txData.Length;
            name = file_name;
            file_time = fTime;
            timer = DateTime.Now;
            Console.WriteLine("YMODEM: Send file \"" + name + "\", Length=" + data_len);
            Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.INFORMATION, 3, "YMODEM: ymodem_init_tx: Send file \"" + name + "\", Length=" + data_len);
            }

        /// <summary>
        /// Same as the plain overload, but also stores the crypto pair used on the socket.
        /// </summary>
        public void ymodem_init_tx(ref crypto cw, ref crypto cr, string txData, string file_name, ulong fTime)
            {
            ymodem_init_tx(txData, file_name, fTime);
            cryYmodemR = cr;
            cryYmodemW = cw;
            }

        /// <summary>
        /// Advances the sender by one received byte and returns a ymodem_state code. The expected
        /// sequence is C, header, ACK, C, then each block answered by ACK or NAK, then EOT, ACK, C,
        /// null header and ACK. Unexpected bytes are logged and ignored, except in TX_EOT.
        /// </summary>
        private int ymodem_tx_receive_byte(byte byte_)
            {
            // CAN ends the transfer in any state, before the state switch is consulted.
            if (byte_ == YMODEM_CAN)
                {
                Console.WriteLine("YMODEM: Receive CAN");
                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.INFORMATION, 3, "YMODEM: ymodem_tx_receive_byte: Receive CAN");
                return (int)ymodem_state.YMODEM_FAIL;
                }
            switch (state)
                {
                case ymodem_stateRX_TX.YMODEM_STATE_TX_INIT:
                        if (byte_ == YMODEM_C)
                            {
                            Console.WriteLine("YMODEM: Receive C");
                            Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.INFORMATION, 3, "YMODEM: ymodem_tx_receive_byte: Receive C");
                            // The header goes out in answer to the first C.
                            ymodem_send_header();
                            state = ymodem_stateRX_TX.YMODEM_STATE_TX_HEADER;
                            timer = DateTime.Now;
                            }
                        else
                            {
                            Console.WriteLine("YMODEM: Received unexpected " + (long)byte_);
                            Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.INFORMATION, 3, "YMODEM: ymodem_tx_receive_byte: Received unexpected " + (long)byte_);
                            }
                        break;
                case ymodem_stateRX_TX.YMODEM_STATE_TX_HEADER:
                        if (byte_ == YMODEM_ACK)
                            {
                            Console.WriteLine("YMODEM: Receive ACK\n");
                            Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.INFORMATION, 3, "YMODEM: ymodem_tx_receive_byte: Receive ACK\n");
                            // Waits for a second C before sending data, because the receiver sends
                            // ACK and then C after the header.
                            state = ymodem_stateRX_TX.YMODEM_STATE_TX_DATA_INIT;
                            timer = DateTime.Now;
                            }
                        else
                            {
                            if (byte_ == YMODEM_NAK)
                                {
                                Console.WriteLine("YMODEM: Receive NAK\n");
                                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.INFORMATION, 3, "YMODEM: ymodem_tx_receive_byte: Receive NAK\n");
                                // NAK means the header arrived damaged, so the same header is
                                // rebuilt and resent.
                                ymodem_send_header();
                                timer = DateTime.Now;
                                }
                            else
                                {
                                Console.WriteLine("YMODEM: Received unexpected " + (long)byte_);
                                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.INFORMATION, 3, "YMODEM: ymodem_tx_receive_byte: Received unexpected " + (long)byte_);
                                }
                            }
                        break;
                case ymodem_stateRX_TX.YMODEM_STATE_TX_DATA_INIT:
                        if (byte_ == YMODEM_C)
                            {
                            Console.WriteLine("YMODEM: Receive C");
                            Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.INFORMATION, 3, "YMODEM: ymodem_tx_receive_byte: Receive C");
                            // The first data block is number 1 and starts at offset 0.
                            seq = (char)1;
                            data_inx = 0;
                            ymodem_send_block();
                            state = ymodem_stateRX_TX.YMODEM_STATE_TX_DATA;
                            timer = DateTime.Now;
                            }
                        else
                            {
                            Console.WriteLine("YMODEM: Received unexpected " + (long)byte_);
                            Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.ERROR, 3, "YMODEM: ymodem_tx_receive_byte: Received unexpected " + (long)byte_);
                            }
                        break;
                case ymodem_stateRX_TX.YMODEM_STATE_TX_DATA:
                        if (byte_ == YMODEM_NAK)
                            {
                            Console.WriteLine("YMODEM: Receive NAK");
                            Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.INFORMATION, 3, "YMODEM: ymodem_tx_receive_byte: Receive NAK");
                            // Resends the same block; seq and data_inx do not change until an ACK
                            // arrives.
                            ymodem_send_block();
                            timer = DateTime.Now;
                            }
                        else
                            {
                            if (byte_ == YMODEM_ACK)
                                {
                                Console.WriteLine("YMODEM: Receive ACK");
                                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.INFORMATION, 3, "YMODEM: ymodem_tx_receive_byte: Receive ACK");
                                // If the acknowledged block held everything that remained, the
                                // payload is done. With data_len 1500: after block 1, 1500 is over
                                // 1024, so data_inx goes to 1024 and block 2 is sent; after block
                                // 2, 476 remains, so EOT follows.
                                if ((data_len - data_inx) <= 1024)
                                    {
                                    ymodem_send_eot();
                                    // From here seq is reused as a count of EOT resends.
                                    seq = (char)0;
                                    state = ymodem_stateRX_TX.YMODEM_STATE_TX_EOT;
                                    timer = DateTime.Now;
                                    }
                                else
                                    {
                                    seq = (char)(byte)(seq + 1);
                                    data_inx += 1024;
                                    ymodem_send_block();
                                    timer = DateTime.Now;
                                    }
                                }
                            else
                                {
                                Console.WriteLine("YMODEM: Received unexpected " + (long)byte_);
                                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.ERROR, 3, "YMODEM: ymodem_tx_receive_byte: Received unexpected " + (long)byte_);
                                }
                            }
                        break;
                case ymodem_stateRX_TX.YMODEM_STATE_TX_EOT:
                        if (byte_ == YMODEM_ACK)
                            {
                            Console.WriteLine("YMODEM: Receive ACK");
                            Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.INFORMATION, 3, "YMODEM: ymodem_tx_receive_byte: Receive ACK");
                            state = ymodem_stateRX_TX.YMODEM_STATE_TX_NULL_INIT;
                            timer = DateTime.Now;
                            }
                        else
                            {
                            Console.WriteLine("YMODEM: Received unexpected " + (long)byte_);
                            Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.ERROR, 3, "YMODEM: ymodem_tx_receive_byte: Received unexpected " + (long)byte_);
                            // Any reply other than ACK resends EOT; seq counts up from 0, so EOT
                            // goes out up to 9 more times, and the 10th unexpected byte returns
                            // DONE.
                            seq = (char)(seq + 1);
                            if (seq < 10)
                                {
                                ymodem_send_eot();
                                }
                            else
                                {
                                return (int)ymodem_state.YMODEM_DONE;
                                }
                            }
                        break;
                case ymodem_stateRX_TX.YMODEM_STATE_TX_NULL_INIT:
                        if (byte_ == YMODEM_C)
                            {
                            Console.WriteLine("YMODEM: Receive C");
                            Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.INFORMATION, 3, "YMODEM: ymodem_tx_receive_byte: Receive C");
                            // The receiver's C after the EOT ACK asks whether another file
                            // follows; the null header answers that none does.
                            ymodem_send_null_header();
                            state = ymodem_stateRX_TX.YMODEM_STATE_TX_NULL;
                            timer = DateTime.Now;
                            }
                        else
                            {
                            Console.WriteLine("YMODEM: Received unexpected " + (long)byte_);
                            Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.ERROR, 3, "YMODEM: ymodem_tx_receive_byte: Received unexpected " + (long)byte_);
                            }
                        break;
                case ymodem_stateRX_TX.YMODEM_STATE_TX_NULL:
                        if (byte_ == YMODEM_ACK)
                            {
                            Console.WriteLine("YMODEM: Receive ACK, transmission complete");
                            Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.INFORMATION, 3, "YMODEM: ymodem_tx_receive_byte: Receive ACK, transmission complete");
                            // Besides the EOT resend limit, this is the only path on which the
                            // sender returns DONE.
                            return (int)ymodem_state.YMODEM_DONE;
                            }
                        else
                            {
                            if (byte_ == YMODEM_NAK)
                                {
                                Console.WriteLine("YMODEM: Receive NAK");
                                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.INFORMATION, 3, "YMODEM: ymodem_tx_receive_byte:Receive NAK");
                                ymodem_send_null_header();
                                timer = DateTime.Now;
                                }
                            else
                                {
                                Console.WriteLine("YMODEM: Received unexpected " + (long)byte_);
                                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.ERROR, 3, "YMODEM: ymodem_tx_receive_byte: Received unexpected " + (long)byte_);
                                }
                            }
                        break;
                }
            // Every case that does not return leaves the transfer in progress.
            return (int)ymodem_state.YMODEM_BUSY;
            }

        /// <summary>
        /// Feeds one byte to the receiver. Between frames it looks for a frame start, EOT or CAN.
        /// Inside a frame it stores bytes until 133 (SOH) or 1029 (STX) are held, then validates
        /// the frame and handles it according to state: header, data block or closing null header.
        /// Returns a ymodem_state code, and resets frame_len to 0 after each complete frame that
        /// does not end the transfer.
        /// </summary>
        private int ymodem_rx_receive_byte(byte byte_)
            {
            if (frame_len != 0)
                {
                // frame_len was set to 1 by the start byte, so data goes in from frame[1].
                frame[frame_len++] = (char)byte_;
                // A frame is complete at 3 + 128 + 2 or 3 + 1024 + 2 bytes.
                if ((frame_len == 133 && frame[0] == YMODEM_SOH) || (frame_len == 1029 && frame[0] == YMODEM_STX))
                    {
                    if (ymodem_validate_frame())
                        {
                        char index = frame[1];
                        if (state == ymodem_stateRX_TX.YMODEM_STATE_RX_HEADER)
                            {
                            // The header must be block 0; any other number cancels the transfer.
                            if (index != 0)
                                {
                                Console.WriteLine("YMODEM: Invalid sequence in header");
                                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.ERROR, 3, "YMODEM: ymodem_rx_receive_byte:Invalid sequence in header");
                                ymodem_send_can();
                                return (int)ymodem_state.YMODEM_FAIL;
                                }
                            // Data area after the 3-byte prefix, reaching into the CRC chars; the
                            // file name runs up to the first NUL.
                            string tmpStr = new string(frame, 3, 1026);
                            int occuIdx = tmpStr.IndexOf('\0');
                            string tmpUrl = tmpStr.Substring(0, occuIdx);
                            // Text after the name's NUL. The length is the decimal text before the
                            // first space, so "1500 0" gives 1500 and the time part is ignored.
                            tmpStr = new string(frame, 3 + occuIdx + 1, 1026 - 1 - occuIdx);
                            occuIdx = tmpStr.IndexOf('\0');
                            int tmpDataLen = int.Parse(tmpStr.Substring(0, occuIdx).Split(' ')[0]);
                            Console.WriteLine("YMODEM: Receive file \"" + tmpUrl + "\", Length= " + tmpDataLen + "\n");
                            Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.INFORMATION, 3, "YMODEM: ymodem_rx_receive_byte:Receive file \"" + tmpUrl + "\", Length= " + tmpDataLen + "\n");

                            // Lengths above 2000000 are refused with CAN before any buffer is
                            // allocated.
                            if (tmpDataLen > 2000000)
                                {
                                Console.WriteLine("YMODEM: Invalid file length");
                                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.ERROR, 3, "YMODEM: ymodem_rx_receive_byte:Invalid file length");
                                ymodem_send_can();
                                return (int)ymodem_state.YMODEM_FAIL;
                                }
                            // The buffer is sized exactly to the announced length; data blocks are
                            // copied into it in order.
                            rx_data = new char[tmpDataLen];
                            data_len = tmpDataLen;
                            data_inx = 0;
                            seq = (char)1;
                            state = ymodem_stateRX_TX.YMODEM_STATE_RX_DATA_INIT;
                            retry_count = (char)0;
                            // ACK for the header, then C to ask for block 1, which is the order
                            // the sender waits for in TX_HEADER and TX_DATA_INIT.
                            ymodem_send_ack();
                            ymodem_send_c();
                            }
                        else
                            if (state == ymodem_stateRX_TX.YMODEM_STATE_RX_DATA || state == ymodem_stateRX_TX.YMODEM_STATE_RX_DATA_INIT)
                            {
                            if (index == seq)
                                {
                                Console.WriteLine("YMODEM: Receive block " + (int)seq);
                                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.INFORMATION, 3, "YMODEM: ymodem_rx_receive_byte:Receive block " + (int)seq);
                                int max_packet_size;
                                if (frame[0] == YMODEM_SOH)
                                    {
                                    max_packet_size = 128;
                                    }
                                else
                                    {
                                    max_packet_size = 1024;
                                    }
                                // Copies at most what is still missing, which strips the fill from
                                // the last block. With data_len 1500 and data_inx 1024, an STX
                                // block copies 476 bytes.
                                int data_to_copy = data_len - data_inx;
                                if (max_packet_size > data_to_copy)
                                    {
                                    max_packet_size = data_to_copy;
                                    }
                                // Blocks that arrive after the whole length is stored are
                                // acknowledged without copying.
                                if (data_to_copy != 0)
                                    {
                                    for (long i = 0; i < max_packet_size; i++)
                                        {
                                        rx_data[data_inx + i] = frame[i + 3];
                                        }
                                    data_inx += max_packet_size;
                                    }
                                // Wraps from 255 to 0 through the byte cast, matching the sender's
                                // numbering.
                                seq = (char)(byte)(seq + 1);
                                ymodem_send_ack();
                                }
                            else
                                {
                                // A repeat of the previous block, for example when the sender
                                // missed the ACK, is acknowledged again without copying, so no
                                // data is stored twice.
                                if (index == (char)(byte)(seq - 1))
                                    {
                                    ymodem_send_ack();
                                    }
                                else
                                    {
                                    // Any other block number means the two sides are out of step,
                                    // so the receiver cancels.
                                    ymodem_send_can();
                                    return (int)ymodem_state.YMODEM_FAIL;
                                    }
                                }
                            }
                        else
                            {
                            // In RX_NULL a frame is the closing header. A non-zero name byte at
                            // frame[3] announces another file, which is refused with CAN; a zero
                            // ends the transfer with DONE.
                            if (frame[3] != 0)
                                {
                                ymodem_send_can();
                                Console.WriteLine("YMODEM: Multiple file transfer cancelled");
                                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.INFORMATION, 3, "YMODEM: ymodem_rx_receive_byte: Multiple file transfer cancelled");
                                return (int)ymodem_state.YMODEM_FAIL;
                                }
                            else
                                {
                                ymodem_send_ack();
                                Console.WriteLine("YMODEM: File transfer complete");
                                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.INFORMATION, 3, "YMODEM: ymodem_rx_receive_byte: File transfer complete");
                                return (int)ymodem_state.YMODEM_DONE;
                                }
                            }
                        }
                    else
                        {
                        // A damaged frame is answered with NAK and discarded; the state stays the
                        // same, so the resent copy is handled as before.
                        ymodem_send_nak();
                        }
                    // Ready for the next frame start byte.
                    frame_len = 0;
                    }
                }
            else
                {
                // SOH or STX starts a frame. The first one moves INIT to HEADER, and the first one
                // after the header moves DATA_INIT to DATA.
                if (byte_ == YMODEM_SOH || byte_ == YMODEM_STX)
                    {
                    frame[0] = (char)byte_;
                    frame_len = 1;
                    if (state == ymodem_stateRX_TX.YMODEM_STATE_RX_INIT)
                        {
                        state = ymodem_stateRX_TX.YMODEM_STATE_RX_HEADER;
                        }
                    if (state == ymodem_stateRX_TX.YMODEM_STATE_RX_DATA_INIT)
                        {
                        state = ymodem_stateRX_TX.YMODEM_STATE_RX_DATA;
                        }
                    }
                else
                    {
                    if (byte_ == YMODEM_EOT)
                        {
                        Console.WriteLine("YMODEM: Receive EOT");
                        Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.INFORMATION, 3, "YMODEM: ymodem_rx_receive_byte: Receive EOT");
                        // EOT is accepted only once every announced byte is stored; otherwise the
                        // receiver cancels.
                        if (data_inx != data_len)
                            {
                            Console.WriteLine("YMODEM: Incomplete file received");
                            Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.ERROR, 3, "YMODEM: ymodem_rx_receive_byte:Incomplete file received");
                            ymodem_send_can();
                            return (int)ymodem_state.YMODEM_FAIL;
                            }
                        // ACK and C ask the sender for its closing header, which the receiver then
                        // handles in RX_NULL.
                        ymodem_send_ack();
                        ymodem_send_c();
                        state = ymodem_stateRX_TX.YMODEM_STATE_RX_NULL;
                        retry_count = (char)0;
                        }
                    else
                        {
                        // CAN from the sender ends the transfer without a reply.
                        if (byte_ == YMODEM_CAN)
                            {
                            Console.WriteLine("YMODEM: Receive CAN");
                            Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.INFORMATION, 3, "YMODEM: ymodem_rx_receive_byte:Receive CAN");
                            return (int)ymodem_state.YMODEM_FAIL;
                            }
                        else
                            {
                            // Other bytes between frames are logged and skipped.
                            Console.WriteLine("YMODEM: Received unexpected " + (long)byte_);
                            Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.ERROR, 3, "YMODEM: ymodem_rx_receive_byte:Received unexpected " + (long)byte_);
                            }
                        }
                    }
                }
            return (int)ymodem_state.YMODEM_BUSY;
            }

        /// <summary>
        /// Runs one step of the transfer and must be called repeatedly until it returns DONE (1) or
        /// FAIL (2). The sender handles at most one byte per call and fails when the elapsed
        /// Seconds value exceeds YMODEM_TIMEOUT. The receiver drains every available byte. It then
        /// either resends C once a second while waiting for a header or first block, or sends CAN
        /// and fails when more than 10 seconds have passed in its other states.
        /// </summary>
        public int ymodemTask()
            {
            int ret = (int)ymodem_state.YMODEM_BUSY;
            try
                {
                // Measured once per call, before any byte is read.
                TimeSpan tmpTime = DateTime.Now - timer;
                byte[] inMessage = new byte[1];
                if (direction == ymodem_direction.YMODEM_DIRECTION_TX)
                    {
                    // The sender's timer is reset inside ymodem_tx_receive_byte only on expected
                    // replies and NAKs; unexpected bytes do not reset it.
                    if (tmpTime.Seconds > YMODEM_TIMEOUT)
                        {
                        Console.WriteLine("YMODEM: Timeout");
                        Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.ERROR, 3, "YMODEM: ymodemTask:Timeout");
                        return (int)ymodem_state.YMODEM_FAIL;
                        }
                    if (kernel_read(ref inMessage) == 1)
                        {
                        ret = ymodem_tx_receive_byte(inMessage[0]);
                        }
                    }
                else
                    {
                    // Reads until no byte is available or a result other than BUSY appears; each
                    // processed byte restarts the timer.
                    while (kernel_read(ref inMessage) == 1)
                        {
                        // The byte cast leaves the result of 0 to 2 unchanged.
                        ret = (byte)ymodem_rx_receive_byte(inMessage[0]);
                        if (ret != (int)ymodem_state.YMODEM_BUSY)
                            return ret;
                        timer = DateTime.Now;
                        }
                    // While waiting for the header or the first block, silence is answered with C
                    // after each second, up to 10 times; the 11th second without data fails the
                    // transfer.
                    if ((state == ymodem_stateRX_TX.YMODEM_STATE_RX_INIT) || (state == ymodem_stateRX_TX.YMODEM_STATE_RX_DATA_INIT))
                        {
                        if (tmpTime.Seconds >= 1)
                            {
                            retry_count++;
                            if (retry_count > 10)
                                {
                                Console.WriteLine("YMODEM: Timeout");
                                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.ERROR, 3, "YMODEM: ymodemTask:Timeout");
                                return (int)ymodem_state.YMODEM_FAIL;
                                }
                            ymodem_send_c();
                            timer = DateTime.Now;
                            }
                        }
                    else
                        {
                        // In the other receive states the limit is YMODEM_TIMEOUT / 3, which is
                        // 10; the receiver sends CAN so that the sender stops too.
                        if (tmpTime.Seconds > (YMODEM_TIMEOUT / 3))
                            {
                            Console.WriteLine("YMODEM: Timeout");
                            Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.ERROR, 3, "YMODEM: ymodemTask:Timeout");
                            ymodem_send_can();
                            return (int)ymodem_state.YMODEM_FAIL;
                            }
                        }
                    }
                }
            catch (SocketException e)
                {
                // Socket failures are logged together with the current frame contents and rethrown
                // as a ymodemException.
                Console.WriteLine("YMODEM: Exception " + e.Message);
                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.ERROR, 1, "ymodem.ymodemTask:Exception " + e.Message);
                Console.WriteLine(new String(frame));
                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.ERROR, 1, "ymodem.ymodemTask:Exception " + new String(frame));
                // Something failed.
                timer = DateTime.Now;
                // The message is the frame text when that is non-empty, otherwise the socket error
                // text.
                string msg = e.Message;
                string frameText = new String(frame);
                if (frameText != "")
                    msg = frameText;
                throw new Elnevex.SigNETPro.TechnicalServices.SigNETControllerComms.Comms.ymodemException(msg);
                }
            catch (Exception e)
                {
                // Any other exception, including the serial I/O errors rethrown by kernel_read, is
                // logged and rethrown.
                Console.WriteLine("YMODEM: Exception ");
                Elnevex.SigNETPro.TechnicalServices.LogManager.LogManager.Instance.log(Elnevex.SigNETPro.TechnicalServices.LogManager.abLogger.typeLog.ERROR, 1, "ymode.ymodemTask:Exception " + e.ToString());
                throw e;
                }

            // BUSY unless a handler returned another code; the TX path passes on its handler's
            // result directly.
            return ret;
            }

        /// <summary>
        /// restituisce la stringa dei dati ricevuti
        /// </summary>
        /// <returns></returns>
        public string getData()
            {
            // Turns the received chars back into a string, one char per byte; before DONE,
            // positions not yet filled are included as they are.
            string datiRichiesti = new string(rx_data);
            return datiRichiesti;
            }

        /// <summary>
        /// restituisce i dati trasferiti
        /// </summary>
        /// <param name="data">dati richiesti</param>
        /// <param name="index">indice di partenza</param>
        public void getData(ref byte[] data, int index)
            {
            string datiRichiesti = new string(rx_data);
            // Replaces data only when index lies inside the received text; otherwise the caller's
            // array is left as it was. The bytes come back through iso-8859-1, one per char.
            if (datiRichiesti.Length > index)
                data = System.Text.Encoding.GetEncoding("iso-8859-1").GetBytes(datiRichiesti.Substring(index));
            }

        /// <summary>
        /// restituisce la lunghezza della stringa dei dati ricevuti
        /// </summary>
        /// <returns></returns>
        public int getLengData()
            {
            // The announced length when receiving, or the payload length when sending; it is not
            // the count of bytes stored so far.
            return data_len;
            }
        }
    }
