/*
 * Runs an external program without a window, optionally feeding it standard input, and returns its
 * exit code together with everything it wrote to standard output and standard error. Output is
 * collected line by line through asynchronous events, so both pipes are drained while input is
 * being written. Run_PowerShell routes a command through Run, and QuoteArgument builds a
 * double-quoted command-line argument.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using NLog;

namespace WELVALIA.Utilities
{
	public static class ExternalCommandExecution
	{
		private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

		public struct Result
		{
			public int ExitCode;
			public string StandardOutput;
			public string StandardError;
		}

		public static Result Run(string fileName, string arguments, string standardInput)
		{
			Logger.Trace("Running external command: {0} {1}", fileName, arguments);
			var psi = new ProcessStartInfo
			{
				WindowStyle = ProcessWindowStyle.Hidden,
				CreateNoWindow = true,
				FileName = fileName,
				Arguments = arguments,
				UseShellExecute = false,
				RedirectStandardInput = standardInput != null,
				RedirectStandardOutput = true,
				RedirectStandardError = true
			};
			try
			{
				using (var p = new Process())
				{
					p.StartInfo = psi;
					var sboutput = new StringBuilder();
					var sberr = new StringBuilder();
					// A null Data marks the end of the stream and is skipped.
					p.OutputDataReceived += (s, e) =>
					{
						if (e.Data != null)
						{
							Logger.Trace("External command output: {0}", e.Data);
							sboutput.AppendLine(e.Data);
						}
					};
					p.ErrorDataReceived += (s, e) =>
					{
						if (e.Data != null)
						{
							Logger.Trace("External command error: {0}", e.Data);
							sberr.AppendLine(e.Data);
						}
					};
					Logger.Trace("Starting process");
					p.Start();
					Logger.Trace("Process started");
					// Reading starts before input is written, so a child that prints while reading
					// cannot stall on a full output pipe.
					p.BeginOutputReadLine();
					p.BeginErrorReadLine();
					if (standardInput != null)
					{
						Logger.Trace("Sending standard input");
						using (var input = new MemoryStream(Encoding.UTF8.GetBytes(standardInput)))
						{
							var buffer = new byte[4096];
							int read;
							while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
							{
								p.StandardInput.BaseStream.Write(buffer, 0, read);
							}
						}
						Logger.Trace("Closing standard input");
						// Closing the stream signals end of input; without this, a child that
						// reads to the end would wait forever.
						p.StandardInput.BaseStream.Close();
						Logger.Trace("Standard input closed");
					}
					Logger.Trace("Waiting for exit");
					// The parameterless WaitForExit also waits for the asynchronous output
					// handlers to finish, so both builders are complete afterwards.
					p.WaitForExit();
					Logger.Trace("Waiting for exit succeeded");
					Logger.Trace("Exit code: {0}", p.ExitCode);
					var standardOutput = sboutput.ToString();
					var standardError = sberr.ToString();
					Logger.Trace("Has standard output: {0}", standardOutput.Trim() != "");
					Logger.Trace("Has standard error: {0}", standardError.Trim() != "");
					Logger.Trace("Exit code: {0}", p.ExitCode);
					return new Result
					{
						ExitCode = p.ExitCode,
						StandardOutput = standardOutput,
						StandardError = standardError
					};
				}
			}
			catch (Exception e)
			{
				// Any start or I/O failure is reported as exit code 1, with the message in
				// StandardError and StandardOutput left null.
				return new Result
				{
					ExitCode = 1,
					StandardError = "Exception: " + e.Message,
				};
			}
		}

		public static Result Run_PowerShell(string command)
		{
			Logger.Trace("Running command using PowerShell: {0}", command);
			// "-command -" makes PowerShell read the script from standard input, and the trailing
			// newline ends its last line.
			return Run("powershell.exe", "-noprofile -noninteractive -windowstyle hidden -command -", command + "\n");
		}

		public static String QuoteArgument(String arg, bool banCharsPotentiallyProblematicInBat)
		{
			var quotedArg = new StringBuilder();
			quotedArg.Append('"');
			// Quotes and backslashes are doubled, e.g. a"b\c becomes "a""b\\c". NUL and U+FEFF
			// always throw, and CR or LF throw when the flag is set.
			foreach (var currentChar in arg)
			{
				if (currentChar == 0 || currentChar == 0xFEFF) throw new Exception("Invalid character in argument: " + (int)currentChar);

				if (banCharsPotentiallyProblematicInBat)
				{
					if (currentChar == '\n' || currentChar == '\r') throw new Exception("Invalid character in argument: " + (int)currentChar);
				}

				// quote signs are doubled
				if (currentChar == '"') quotedArg.Append('"');
				// backslashes are doubled
				if (currentChar == '\\') quotedArg.Append('\\');
				quotedArg.Append(currentChar);
			}
			quotedArg.Append('"');
			return quotedArg.ToString();
		}
	}
}
