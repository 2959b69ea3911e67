using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Elnevex.SigNETPro.TechnicalServices.SigNETControllerComms.Comms
{
    /// <summary>
    /// Helpers shared by the panel comms classes: command names, report dates, files, the YMODEM
    /// CRC and LZO1X compression through liblzo2.
    /// </summary>
    public class externCGlobalFun
    {
        /// <summary>
        /// Commands a panel understands (values >= 0) and the idle states of a session (< 0).
        /// </summary>
        public enum commandGroup
        {
            nullCmdStop = -4,
            nullCmdIn = -3,
            nullCmd = -2,
            settime = 0,
            rm_complete,
            rm_next_report,
            rm_report,
            ps_complete,
            info_sn,
            info_time,
            info_deviceid,
            info_firmware_version,
            status,
            output_status,
            zone_status,
            download,
            download_to_merge,
            upload,
            engineer_mode_enable,
            engineer_mode_disable,
            access_state
        }

        /// <summary>
        /// Configuration format of a panel: typePanel_4000 for a PANEL_4000, typePanel_Safe for the
        /// other panel types.
        /// </summary>
        public enum typePanel
        {
            typePanel_4000 = 0,
            typePanel_Safe = 1
        }

        private const int LZO_E_OK = 0;
        private const int LZO_E_ERROR = -1;
        private const int LZO_E_INPUT_OVERRUN = -4;
        private const int LZO_E_OUTPUT_OVERRUN = -5;
        // LZO_VERSION of lzoconf.h (2.10), as the lzo_init() macro passes it.
        private const uint LZO_VERSION = 0x20a0;
        private const string LZO_LIBRARY = "liblzo2.so.2";

        [DllImport(LZO_LIBRARY)]
        private static extern int __lzo_init_v2(uint v, int s1, int s2, int s3, int s4, int s5, int s6, int s7, int s8, int s9);

        [DllImport(LZO_LIBRARY)]
        private static extern int lzo1x_1_compress(byte[] src, UIntPtr srcLen, byte[] dst, ref UIntPtr dstLen, byte[] wrkmem);

        [DllImport(LZO_LIBRARY)]
        private static extern int lzo1x_decompress_safe(byte[] src, UIntPtr srcLen, byte[] dst, ref UIntPtr dstLen, IntPtr wrkmem);

        private static readonly object lzoLock = new object();
        private static bool lzoInitDone = false;
        private static int lzoInitResult = LZO_E_ERROR;

        public externCGlobalFun()
        {
        }

        /// <summary>
        /// Maps the first word of a command line to its commandGroup. "info" is the word the
        /// four info_* queries go out as; an empty line is an idle incoming session. Anything else
        /// that names no group (modem AT strings, for one) gives -1.
        /// </summary>
        public int checkCommand(string command)
        {
            if (command == null)
            {
                return -1;
            }
            string word = command.Split(' ')[0].Trim('\r', '\n');
            if (word == "")
            {
                return (int)commandGroup.nullCmdIn;
            }
            if (word == "info")
            {
                return (int)commandGroup.info_sn;
            }
            if (Enum.IsDefined(typeof(commandGroup), word))
            {
                return (int)Enum.Parse(typeof(commandGroup), word);
            }
            return -1;
        }

        /// <summary>
        /// Due date of the next remote-maintenance report: the due date moved on by freqNextRep
        /// months until it lies in the future. A frequency of 0 or less leaves it as it is.
        /// </summary>
        public DateTime updDDNxtRep(DateTime dueDate, int freqNextRep)
        {
            DateTime next = dueDate;
            if (freqNextRep <= 0)
            {
                return next;
            }
            do
            {
                next = next.AddMonths(freqNextRep);
            }
            while (next <= DateTime.Now);
            return next;
        }

        /// <summary>
        /// The first four bytes as an unsigned integer in network (big-endian) order.
        /// </summary>
        public static uint net_net2hl_(byte[] data)
        {
            return ((uint)data[0] << 24) | ((uint)data[1] << 16) | ((uint)data[2] << 8) | data[3];
        }

        /// <summary>
        /// CRC-16 of YMODEM (polynomial 0x1021, initial value 0) over the first len bytes.
        /// </summary>
        public static ushort crypto_crc16_ymodem(byte[] data, ushort len)
        {
            ushort crc = 0;
            for (int i = 0; i < len; i++)
            {
                crc ^= (ushort)(data[i] << 8);
                for (int bit = 0; bit < 8; bit++)
                {
                    if ((crc & 0x8000) != 0)
                    {
                        crc = (ushort)((crc << 1) ^ 0x1021);
                    }
                    else
                    {
                        crc = (ushort)(crc << 1);
                    }
                }
            }
            return crc;
        }

        /// <summary>
        /// True when the folder of the file exists or could be created.
        /// </summary>
        public bool checkPath(string pathAndFile)
        {
            try
            {
                string folder = Path.GetDirectoryName(pathAndFile.Replace('\\', Path.DirectorySeparatorChar));
                if (!string.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the string to the file, one byte per char (ISO-8859-1).
        /// </summary>
        public void WriteFile(string pathAndFile, string data)
        {
            File.WriteAllBytes(pathAndFile, Encoding.GetEncoding("iso-8859-1").GetBytes(data));
        }

        /// <summary>
        /// Reads the file, or its first len bytes when len is not negative, one char per byte.
        /// </summary>
        public void ReadFile(string pathAndFile, int len, ref string data)
        {
            byte[] content = File.ReadAllBytes(pathAndFile);
            if (len < 0 || len > content.Length)
            {
                len = content.Length;
            }
            data = Encoding.GetEncoding("iso-8859-1").GetString(content, 0, len);
        }

        /// <summary>
        /// LZO1X compression of the string's ISO-8859-1 bytes. Returns 0 or an LZO error code.
        /// </summary>
        public int compress(string data, ref byte[] compressed)
        {
            byte[] plain = Encoding.GetEncoding("iso-8859-1").GetBytes(data);
            byte[] packed;
            int result = lzo_compress(plain, plain.Length, out packed);
            if (result == LZO_E_OK)
            {
                compressed = packed;
            }
            return result;
        }

        /// <summary>
        /// Undoes compress into at most maxLength chars. Returns 0 or an LZO error code.
        /// </summary>
        public int uncompress(byte[] compressed, ref string data, uint maxLength)
        {
            byte[] plain = new byte[maxLength];
            int plainLength = 0;
            int result = lzo_decompress(compressed, compressed.Length, plain, ref plainLength);
            if (result == LZO_E_OK)
            {
                data = Encoding.GetEncoding("iso-8859-1").GetString(plain, 0, plainLength);
            }
            return result;
        }

        /// <summary>
        /// Writes a .cfg file: the configuration XML as the panel sends and takes it, a 4-byte
        /// network-order length of the XML followed by its LZO1X data.
        /// </summary>
        public bool CompressConfig(byte[] xml, string outputFile, typePanel panelType)
        {
            try
            {
                byte[] packed;
                if (lzo_compress(xml, xml.Length, out packed) != LZO_E_OK)
                {
                    return false;
                }
                byte[] cfg = new byte[packed.Length + 4];
                cfg[0] = (byte)(xml.Length >> 24);
                cfg[1] = (byte)(xml.Length >> 16);
                cfg[2] = (byte)(xml.Length >> 8);
                cfg[3] = (byte)xml.Length;
                Array.Copy(packed, 0, cfg, 4, packed.Length);
                File.WriteAllBytes(outputFile, cfg);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the configuration XML held in a .cfg file (see CompressConfig). A file that is
        /// short, does not decompress, or does not match its length gives false.
        /// </summary>
        public bool DecompressConfigurationFile(string compressedFile, string decompressedFile, typePanel panelType)
        {
            try
            {
                byte[] cfg = File.ReadAllBytes(compressedFile);
                if (cfg.Length < 4)
                {
                    return false;
                }
                uint xmlLength = net_net2hl_(cfg);
                byte[] packed = new byte[cfg.Length - 4];
                Array.Copy(cfg, 4, packed, 0, packed.Length);
                byte[] xml = new byte[xmlLength];
                int outLength = 0;
                if (lzo_decompress(packed, packed.Length, xml, ref outLength) != LZO_E_OK || outLength != xml.Length)
                {
                    return false;
                }
                File.WriteAllBytes(decompressedFile, xml);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// LZO1X compression of the first inputLength bytes into output. Returns the compressed
        /// length, or a negative LZO error code (-5 when output is too small).
        /// </summary>
        public int lzoCompress(byte[] input, int inputLength, byte[] output)
        {
            byte[] packed;
            int result = lzo_compress(input, inputLength, out packed);
            if (result != LZO_E_OK)
            {
                return result;
            }
            if (packed.Length > output.Length)
            {
                return LZO_E_OUTPUT_OVERRUN;
            }
            Array.Copy(packed, output, packed.Length);
            return packed.Length;
        }

        /// <summary>
        /// Same as lzo_decompress.
        /// </summary>
        public int lzoDecompress(byte[] input, int inputLength, byte[] output, ref int outputLength)
        {
            return lzo_decompress(input, inputLength, output, ref outputLength);
        }

        /// <summary>
        /// LZO1X decompression of the first inputLength bytes into output. Returns 0 with the
        /// decompressed length in outputLength, or an LZO error code with outputLength 0.
        /// </summary>
        public static int lzo_decompress(byte[] input, int inputLength, byte[] output, ref int outputLength)
        {
            outputLength = 0;
            // No LZO1X stream is shorter than its 3-byte end marker.
            if (inputLength < 3 || inputLength > input.Length)
            {
                return LZO_E_INPUT_OVERRUN;
            }
            int result = lzo_init();
            if (result != LZO_E_OK)
            {
                return result;
            }
            UIntPtr outLen = new UIntPtr((uint)output.Length);
            result = lzo1x_decompress_safe(input, new UIntPtr((uint)inputLength), output, ref outLen, IntPtr.Zero);
            if (result == LZO_E_OK)
            {
                outputLength = (int)outLen.ToUInt32();
            }
            return result;
        }

        private static int lzo_compress(byte[] input, int inputLength, out byte[] packed)
        {
            packed = null;
            if (inputLength < 0 || inputLength > input.Length)
            {
                return LZO_E_INPUT_OVERRUN;
            }
            int result = lzo_init();
            if (result != LZO_E_OK)
            {
                return result;
            }
            // Worst case of LZO1X output, and LZO1X_1_MEM_COMPRESS (16384 dictionary pointers)
            // of work memory.
            byte[] output = new byte[inputLength + inputLength / 16 + 64 + 3];
            byte[] workMemory = new byte[16384 * IntPtr.Size];
            UIntPtr outLen = new UIntPtr((uint)output.Length);
            result = lzo1x_1_compress(input, new UIntPtr((uint)inputLength), output, ref outLen, workMemory);
            if (result == LZO_E_OK)
            {
                Array.Resize(ref output, (int)outLen.ToUInt32());
                packed = output;
            }
            return result;
        }

        /// <summary>
        /// lzo_init() once per process: the library checks the type sizes this side uses
        /// (short, int, long, lzo_uint32_t, lzo_uint, dictionary entry, char*, void*,
        /// lzo_callback_t) against its own.
        /// </summary>
        private static int lzo_init()
        {
            lock (lzoLock)
            {
                if (!lzoInitDone)
                {
                    int p = IntPtr.Size;
                    lzoInitResult = __lzo_init_v2(LZO_VERSION, 2, 4, p, 4, p, p, p, p, 6 * p);
                    lzoInitDone = true;
                }
                return lzoInitResult;
            }
        }
    }
}
