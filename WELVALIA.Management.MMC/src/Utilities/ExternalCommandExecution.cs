/*
 * Runs a program with a hidden window, captures its standard output and error as text, and can
 * feed it standard input; it returns the exit code and both streams. Run_PowerShell reuses Run by
 * passing the script through standard input. QuoteArgument builds quoted argument strings for such
 * command lines.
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
		public struct Result
		{
			public int ExitCode;
			public string StandardOutput;
			public string StandardError;
		}

		private static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Any exception, including a failure to start the program, yields ExitCode 1 with the
		/// message in StandardError and a null StandardOutput.
		/// </summary>
		public static Result Run(string fileName, string arguments, string standardInput = null)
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
				RedirectStandardError = true,
			};
			try
			{
				using (var process = new Process())
				{
					process.StartInfo = psi;
					var sboutput = new StringBuilder();
					var sberr = new StringBuilder();
					// The handlers append each line with a newline; a null Data marks the end of
					// the stream and is skipped.
					process.OutputDataReceived += (s, e) =>
					{
						if (e.Data != null)
						{
							Logger.Trace("External command output: {0}", e.Data);
							sboutput.AppendLine(e.Data);
						}
					};
					process.ErrorDataReceived += (s, e) =>
					{
						if (e.Data != null)
						{
							Logger.Trace("External command error: {0}", e.Data);
							sberr.AppendLine(e.Data);
						}
					};

					Logger.Trace("Starting process");
					process.Start();
					Logger.Trace("Process started");

					// Asynchronous reading starts before input is written, so a child that fills
					// its output pipe while still reading input cannot stall both sides.
					process.BeginOutputReadLine();
					process.BeginErrorReadLine();

					if (standardInput != null)
					{
						Logger.Trace("Sending standard input");

						// Writes UTF-8 bytes straight to the base stream, bypassing the
						// StandardInput writer's encoding. It then closes the stream so the child
						// sees the end of input; a child that reads to the end of input would
						// otherwise never exit.
						using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(standardInput)))
						{
							var buffer = new byte[4096];
							int bytesRead;
							while ((bytesRead = ms.Read(buffer, 0, buffer.Length)) > 0)
							{
								process.StandardInput.BaseStream.Write(buffer, 0, bytesRead);
							}
						}
						Logger.Trace("Closing standard input");
						process.StandardInput.BaseStream.Close();
						Logger.Trace("Standard input closed");
					}

					Logger.Trace("Waiting for exit");
					// The parameterless WaitForExit also waits for the redirected asynchronous
					// streams to drain, so the builders are complete afterwards.
					process.WaitForExit();
					Logger.Trace("Waiting for exit succeeded");

					Logger.Trace("Exit code: {0}", process.ExitCode);

					var sout = sboutput.ToString();
					var serr = sberr.ToString();

					Logger.Trace("Has standard output: {0}", sout.Trim() != "");
					Logger.Trace("Has standard error: {0}", serr.Trim() != "");

					Logger.Trace("Exit code: {0}", process.ExitCode);

					return new Result
					{
						ExitCode = process.ExitCode,
						StandardOutput = sout,
						StandardError = serr,
					};
				}
			}
			catch (Exception e)
			{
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
			// '-command -' makes PowerShell read the script from standard input; the appended
			// newline terminates its last line.
			return Run(
				"powershell.exe",
				"-noprofile -noninteractive -windowstyle hidden -command -",
				command + "\n");
		}

		/// <summary>
		/// Wraps arg in double quotes, doubling each quote and each backslash, so a"b\c becomes
		/// "a""b\\c". NUL and U+FEFF always throw; CR and LF throw only when the flag is set.
		/// </summary>
		public static string QuoteArgument(string arg, bool banCharsPotentiallyProblematicInBat)
		{
			var res = new StringBuilder();
			res.Append('"');
			foreach (var c in arg)
			{
				if (c == '\0' || c == '\uFEFF')
				{
					throw new Exception("Invalid character in argument: " + (int)c);
				}

				if (banCharsPotentiallyProblematicInBat)
				{
					// cmd.exe: "If Enable Delayed Expansion is in effect, carriage return and
					// line-feed cannot be escaped with a caret."
					if (c == '\n' || c == '\r')
					{
						throw new Exception("Invalid character in argument: " + (int)c);
					}
				}

				if (c == '"')
				{
					res.Append('"');
				}
				if (c == '\\')
				{
					res.Append('\\');
				}
				res.Append(c);
			}
			res.Append('"');
			return res.ToString();
		}
	}
}
