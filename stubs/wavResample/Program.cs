// Stands in for wavResample.exe, which AudioForm.wavResampling runs as
// `wavResample.exe --rate <hz> "<in>.wav" "<out>.wav"` to write the input resampled to <hz>. It
// hands on to Debian's sox.
using System.Diagnostics;

namespace wavResample
{
    static class Program
    {
        static int Main(string[] args)
        {
            // The caller passes Windows paths.
            ProcessStartInfo info = new ProcessStartInfo("sox", "\"" + args[2].Replace('\\', '/') + "\" -r " + args[1]
                + " \"" + args[3].Replace('\\', '/') + "\"");
            info.UseShellExecute = false;
            using (Process sox = Process.Start(info))
            {
                sox.WaitForExit();
                return sox.ExitCode;
            }
        }
    }
}
