// Stands in for SpeexDecD.exe, which AudioForm.play runs as `SpeexDecD.exe "<file>.spx"` to play
// a message on the sound device. It hands on to Debian's speexdec, which decodes the file to a
// temporary WAV, and sox's play, which plays that on the default sound device.
using System;
using System.Diagnostics;
using System.IO;

namespace SpeexDecD
{
    static class Program
    {
        static int Run(string program, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(program, arguments);
            info.UseShellExecute = false;
            using (Process process = Process.Start(info))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        static int Main(string[] args)
        {
            // The caller passes a Windows path.
            string spx = args[0].Replace('\\', '/');
            string wav = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wav");
            try
            {
                int result = Run("speexdec", "\"" + spx + "\" \"" + wav + "\"");
                return result != 0 ? result : Run("play", "-q \"" + wav + "\"");
            }
            finally
            {
                File.Delete(wav);
            }
        }
    }
}
