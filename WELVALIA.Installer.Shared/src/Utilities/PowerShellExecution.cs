/*
 * Runs a PowerShell command in a hidden, non-interactive process without a profile, and returns
 * its exit code and whatever it wrote to standard error. The command is fed through standard input
 * rather than the command line. OutputHandler gathers the error lines asynchronously while the
 * process runs.
 */
using System.Diagnostics;
using System.IO;
using System.Text;

namespace WELVALIA.Installer.Shared.Utilities
{
    internal class PowerShellExecution
    {
        public struct Result
        {
            public int ExitCode;
            public string ErrorOutput;
        }

        public static Result RunPowershellCommand(string command)
        {
            // The trailing newline ends the last line, so PowerShell, reading standard input
            // because of "-command -", executes it.
            command += "\n";

            var powerShellStartInfo = new ProcessStartInfo
            {
                FileName = "powershell.exe",
                Arguments = "-noprofile -noninteractive -windowstyle hidden -command -",
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = true,
                RedirectStandardInput = true,
                UseShellExecute = false,
                RedirectStandardError = true
            };

            using (System.Diagnostics.Process proc = new System.Diagnostics.Process())
            {
                proc.StartInfo = powerShellStartInfo;
                var output = new OutputHandler();

                proc.ErrorDataReceived += output.HandleOutput;

                proc.Start();
                proc.BeginErrorReadLine();

                using (var commandStream = new MemoryStream(Encoding.UTF8.GetBytes(command)))
                {
                    commandStream.CopyTo(proc.StandardInput.BaseStream);
                }

                // Closing standard input marks the end of the script. Without it PowerShell keeps
                // waiting for more input, and WaitForExit never returns.
                proc.StandardInput.BaseStream.Close();
                proc.WaitForExit();
                proc.CancelErrorRead();

                var result = new Result();
                result.ExitCode = proc.ExitCode;
                result.ErrorOutput = output.GetOutput();

                return result;
            }
        }

        private class OutputHandler
        {
            private StringBuilder sb = new StringBuilder();
            public void HandleOutput(object sender, DataReceivedEventArgs e)
            {
                if (e.Data != null)
                {
                    // Lines are appended with no separator, so a multi-line error comes back
                    // joined into one string.
                    sb.Append(e.Data);
                }
            }

            public string GetOutput()
            {
                return sb.ToString();
            }
        }

    }
}
