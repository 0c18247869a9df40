/*
 * Prepares SQLite files and builds their connections: PrepareFile creates the directory and, on
 * Windows only, updates permissions; connection strings enable foreign keys and WAL, or for tests
 * turn journaling and sync off. The ':memory:' name skips all file work.
 */
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Runtime;
using System.Runtime.CompilerServices;
using WELVALIA.Utilities.Config;

namespace WELVALIA.Core.Storage
{
	public static class SqliteCommon
	{
		public const string MemoryFile = ":memory:";

		public static void PrepareFile(string filePath)
		{
			if (filePath != MemoryFile)
			{
				string dir = Path.GetDirectoryName(filePath);
				Directory.CreateDirectory(dir);

				// The permissions are Windows ACLs, which other platforms (Mono) do not have.
				if (System.Environment.OSVersion.Platform != System.PlatformID.Win32NT)
				{
					return;
				}

				var perms = new NonADConfigFileSystemPermissions();
				var dirInfo = new DirectoryInfo(dir);
				// A file inside a folder named db gets the whole folder's permissions updated; any
				// other file gets only its own.
				if (dirInfo.Name == "db")
				{
					perms.Update_Dir(Path.GetDirectoryName(filePath));
				}
				else
				{
					perms.Update(filePath);
				}
			}
		}

		public static DbConnection CreateConnection(string filePath, bool test)
		{
			var conn = new SQLiteConnection()
			{
				ConnectionString = CreateConnectionString(filePath, test),
			};

			if (filePath == MemoryFile)
			{
				// Opened here because an in-memory SQLite database exists only while its
				// connection stays open.
				conn.Open();
			}

			return conn;
		}

		public static string CreateConnectionString(string filePath, bool test)
		{
			var b = new SQLiteConnectionStringBuilder()
			{
				DataSource = filePath,
				ForeignKeys = true,
				JournalMode = SQLiteJournalModeEnum.Wal,
			};

			if (test)
			{
				b.JournalMode = SQLiteJournalModeEnum.Off;
				b.SyncMode = SynchronizationModes.Off;
			}

			return b.ConnectionString;
		}

		public static void HelpConnectionsClosing()
		{
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
		}
	}
}
