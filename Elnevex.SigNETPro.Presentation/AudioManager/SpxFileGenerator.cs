using System;
using System.IO;

namespace Elnevex.SigNETPro.Presentation.AudioManager
{
    /// <summary>
    /// This class is used to generate the audio file (spc_audio.rec)
    /// </summary>
    internal class SpxFileGenerator
    {
        private System.IO.BinaryWriter _bWriter;
        /// <summary>
        /// Type 1 selects .spx input copied whole; any other value selects .wav input, whose
        /// 44-byte header is left out of both the length field and the payload.
        /// </summary>
        private short _type = 1;
        private short _FileFormatVer = 1;
        /// <summary>
        /// The default limit is replaced by whatever the constructor receives.
        /// </summary>
        private int _maxBundleSize = 2000000;
       
        #region Constructors
        /// <summary>
        /// Constructor to initiatlize maximum bundle size
        /// </summary>
        /// <param name="maxBundleSize"></param>
        public SpxFileGenerator(int maxBundleSize)
        {
            _maxBundleSize = maxBundleSize;
        }
        #endregion

        #region Methods

        #region public methods

        /// <summary>
        /// Build audio file with out indexes
        /// </summary>
        /// <param name="messageCount"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public int BuildAudioFile(int messageCount, string path)
        {
            System.IO.BinaryReader br = null;
            byte[] buffer = null;
            System.IO.FileInfo fileInfo = null;
            _bWriter = null;

            try
            {
                // Making a safety measure by creating a backup file 
                // incase length of file goes wrong
                // If the new file is too long, the .bak file is copied back to the .rec file
                fileInfo = new FileInfo(path + "spc_audio.rec");
                // The backup is taken before the .rec file is truncated by FileMode.Create; when
                // no .rec file exists yet there is nothing to back up.
                if (fileInfo.Exists)
                    fileInfo.CopyTo(path + "spc_audio.bak", true);

                // Opening the output stream in write mode to write into the new 
                _bWriter = new BinaryWriter(File.Open(path + "spc_audio.rec", FileMode.Create));
                // Every header field is a 16-bit value in network (big-endian) byte order; the
                // bundle starts with the format version, then each message has type, length, index
                // and payload.
                short headerField = System.Net.IPAddress.HostToNetworkOrder(_FileFormatVer);
                _bWriter.Write(headerField);

                // Process Audio Files of index 0 till messageCount
                for (short i = 0; i < messageCount; i++)
                {
                    //set the file object as pointer to the wanted file
                    if (_type == 1)
                        fileInfo = new FileInfo(path + i.ToString() + ".spx");
                    else
                        fileInfo = new FileInfo(path + i.ToString() + ".wav");


                    headerField = System.Net.IPAddress.HostToNetworkOrder(_type); // Type of audio data
                    _bWriter.Write(headerField);

                    // File Length
                    if (_type == 1)
                        headerField = System.Net.IPAddress.HostToNetworkOrder(checked((short)fileInfo.Length));
                    else
                        headerField = System.Net.IPAddress.HostToNetworkOrder(checked((short)(fileInfo.Length - 44)));

                    _bWriter.Write(headerField);

                    // Save the index of the message
                        {
                            // The index written is the loop counter, so messages are numbered 0 to
                            // messageCount-1 in the order they are appended.
                            headerField = System.Net.IPAddress.HostToNetworkOrder(i);
                            _bWriter.Write(headerField);
                        }
                    // Now appending file content
                    if (_type == 1)
                        br = new BinaryReader(File.Open(path + i.ToString() + ".spx", FileMode.Open));
                    else
                        br = new BinaryReader(File.Open(path + i.ToString() + ".wav", FileMode.Open));

                    // The buffer holds the whole source file, so the WAV branch below skips the
                    // first 44 bytes of it and writes only the rest.
                    buffer = new byte[fileInfo.Length];

                    if (br.Read(buffer, 0, (int)fileInfo.Length) != fileInfo.Length)
                    {
                        // A short read fails like a missing file, in the catch below.
                        throw new EndOfStreamException();
                    }
                    if (_type == 1)
                        _bWriter.Write(buffer, 0, buffer.Length);
                    else
                        _bWriter.Write(buffer, 44, buffer.Length - 44);
                    br.Close();
                }
                _bWriter.Close();

                // Check the modified file spc_audio.rec. If the length exceeds the specifed length then restore it from the backup
                fileInfo = new FileInfo(path + "spc_audio.rec");
                // The size check runs only after the writer is closed, so the length seen includes
                // every header and payload byte; a bundle over the limit is replaced by the
                // backup, or deleted when there is none, and the result is 2.
                if (fileInfo.Length > _maxBundleSize)
                {
                    //re-generate spc_audio.rec file from spc_audio.bak for use on Labview
                    fileInfo = new FileInfo(path + "spc_audio.bak");
                    if (fileInfo.Exists)
                        fileInfo.CopyTo(path + "spc_audio.rec", true);
                    else
                        File.Delete(path + "spc_audio.rec");
                    //then delete the .bak file
                    fileInfo = new FileInfo(path + "spc_audio.bak");
                    fileInfo.Delete();
                    return 2;
                }

                //if OK just return 0
                return 0;
            }
            catch (Exception e)
            {
                // A message too long for its 16-bit length field yields 2, like a bundle over the
                // limit; any other exception, including a missing .spx or .wav file, yields 1. The
                // streams are closed and a bundle begun is replaced by the backup, or deleted when
                // there is none.
                if (br != null)
                    br.Close();
                if (_bWriter != null)
                {
                    _bWriter.Close();
                    fileInfo = new FileInfo(path + "spc_audio.bak");
                    if (fileInfo.Exists)
                        fileInfo.CopyTo(path + "spc_audio.rec", true);
                    else
                        File.Delete(path + "spc_audio.rec");
                }
                return e is OverflowException ? 2 : 1;
            }
        }

        /// <summary>
        /// Build audio createing from an array of of indexes
        /// </summary>
        /// <param name="indexesArray"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public int BuildAudioFile(string[] indexesArray, string path)
        {
            System.IO.BinaryReader br = null;
            byte[] buffer = null;
            System.IO.FileInfo fileInfo = null;
            _bWriter = null;

            try
            {
                // Making a safety measure by creating a backup file 
                // incase length of file goes wrong
                // If the new file is too long, the .bak file is copied back to the .rec file
                fileInfo = new FileInfo(path + "spc_audio.rec");
                if (fileInfo.Exists)
                    fileInfo.CopyTo(path + "spc_audio.bak", true);

                // Opening the output stream in write mode to write into the new 
                _bWriter = new BinaryWriter(File.Open(path + "spc_audio.rec", FileMode.Create));
                short headerField = System.Net.IPAddress.HostToNetworkOrder(_FileFormatVer);
                _bWriter.Write(headerField);

                // Process the Audio Files named in indexesArray
                for (short i = 0; i < indexesArray.Length; i++)
                {
                    //set the file object as pointer to the wanted file
                    if (_type == 1)
                        fileInfo = new FileInfo(path + indexesArray[i] + ".spx");
                    else
                        fileInfo = new FileInfo(path + indexesArray[i] + ".wav");


                    headerField = System.Net.IPAddress.HostToNetworkOrder(_type); // Type of audio data
                    _bWriter.Write(headerField);

                    // File Length
                    if (_type == 1)
                        headerField = System.Net.IPAddress.HostToNetworkOrder(checked((short)fileInfo.Length));
                    else
                        headerField = System.Net.IPAddress.HostToNetworkOrder(checked((short)(fileInfo.Length - 44)));

                    _bWriter.Write(headerField);

                    // Save the index of the message
                    {
                        // The index field comes from the name itself, so each entry must parse as
                        // a short; for example "12" gets index 12 and reads 12.spx, and a name
                        // that does not parse throws and the method returns 1.
                        headerField = System.Net.IPAddress.HostToNetworkOrder(short.Parse(indexesArray[i]));
                        _bWriter.Write(headerField);
                    }
                    // Now appending file content
                    if (_type == 1)
                        br = new BinaryReader(File.Open(path + indexesArray[i] + ".spx", FileMode.Open));
                    else
                        br = new BinaryReader(File.Open(path + indexesArray[i] + ".wav", FileMode.Open));

                    // As in the count-based overload, the whole file is read, and for WAV input
                    // the first 44 bytes are skipped when written.
                    buffer = new byte[fileInfo.Length];

                    if (br.Read(buffer, 0, (int)fileInfo.Length) != fileInfo.Length)
                    {
                        throw new EndOfStreamException();
                    }
                    if (_type == 1)
                        _bWriter.Write(buffer, 0, buffer.Length);
                    else
                        _bWriter.Write(buffer, 44, buffer.Length - 44);
                    br.Close();
                }
                _bWriter.Close();

                // Check the modified file spc_audio.rec. If the length exceeds the specifed length then restore it from the backup
                fileInfo = new FileInfo(path + "spc_audio.rec");
                // An over-limit bundle is rolled back from the backup and the backup deleted;
                // otherwise the .bak file stays beside the new bundle.
                if (fileInfo.Length > _maxBundleSize)
                {
                    //re-generate spc_audio.rec file from spc_audio.bak for use on Labview
                    fileInfo = new FileInfo(path + "spc_audio.bak");
                    if (fileInfo.Exists)
                        fileInfo.CopyTo(path + "spc_audio.rec", true);
                    else
                        File.Delete(path + "spc_audio.rec");
                    //then delete the .bak file
                    fileInfo = new FileInfo(path + "spc_audio.bak");
                    fileInfo.Delete();
                    return 2;
                }

                //if OK just return 0
                return 0;
            }
            catch (Exception e)
            {
                // As in the count-based overload: 2 for a message too long for its length field,
                // else 1; the streams are closed and the backup is put back in place of a bundle
                // partly written.
                if (br != null)
                    br.Close();
                if (_bWriter != null)
                {
                    _bWriter.Close();
                    fileInfo = new FileInfo(path + "spc_audio.bak");
                    if (fileInfo.Exists)
                        fileInfo.CopyTo(path + "spc_audio.rec", true);
                    else
                        File.Delete(path + "spc_audio.rec");
                }
                return e is OverflowException ? 2 : 1;
            }
        }

        #endregion

        #endregion
    }
}
