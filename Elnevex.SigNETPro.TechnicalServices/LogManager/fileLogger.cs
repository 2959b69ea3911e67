/*
 * Appends one tab-separated line for each filtered entry to a text file. Before a line is written,
 * a file that has reached 1 MiB is rotated out to numbered copies.
 */
using System;
using System.IO;

namespace Elnevex.SigNETPro.TechnicalServices.LogManager
{
    /// <summary>
    /// Writes log lines to a file; a full file moves to path.1 (path.1 to path.2, ...) and at most
    /// maxFiles files are kept.
    /// </summary>
    public class fileLogger : abLogger
    {
        private const long MaxFileSize = 1024 * 1024;
        private string _path;
        private uint _maxFiles;

        public fileLogger(string path, uint levelFilter, uint typeFilter, uint maxFiles) : base(levelFilter, typeFilter)
        {
            _path = path;
            _maxFiles = maxFiles;
            // The file's folder is created here, so write only has to append to the file.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
        }

        protected override void write(uint type, uint level, string message, string user)
        {
            if (File.Exists(_path) && new FileInfo(_path).Length >= MaxFileSize)
            {
                // Rotation with maxFiles 3 deletes path.2, moves path.1 to path.2, then moves path
                // to path.1, which leaves path, path.1 and path.2.
                File.Delete(_path + "." + (_maxFiles - 1));
                for (uint i = _maxFiles - 1; i > 1; i--)
                {
                    if (File.Exists(_path + "." + (i - 1)))
                    {
                        File.Move(_path + "." + (i - 1), _path + "." + i);
                    }
                }
                File.Move(_path, _path + ".1");
            }
            // (typeLog)type prints the enum name, or the plain number for a type outside the enum.
            File.AppendAllText(_path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + (typeLog)type + "\t" + level + "\t" + (user ?? "") + "\t" + message + Environment.NewLine);
        }
    }
}
