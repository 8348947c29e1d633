/*
 * Helpers for tests that check PDFs with external command-line tools: Run starts a tool and
 * returns its standard output, and TempPdf gives a fresh path for a PDF in the temp folder.
 */
using System.Diagnostics;
using System.IO;

namespace docToPDF.Tests
{
    /// <summary>Runs a poppler tool on a file and returns what it prints.</summary>
    internal static class PdfTool
    {
        internal static string Run(string tool, string args)
        {
            ProcessStartInfo info = new ProcessStartInfo(tool, args) { RedirectStandardOutput = true, UseShellExecute = false };
            using (Process p = Process.Start(info))
            {
                // All output is read before WaitForExit, so a full output pipe cannot block the
                // child process while the test waits.
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        internal static string TempPdf()
        {
            // This only makes up a random name; no file is created.
            return Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pdf");
        }
    }
}
