/*
 * Makes a unique folder under the temp directory, writes named text files into it, and deletes it
 * with its contents on Dispose.
 */
using System;
using System.IO;

namespace Installer.Tests
{
    /// <summary>A folder under the temp dir, removed afterwards.</summary>
    public sealed class Scratch : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "installer-tests-" + Guid.NewGuid().ToString("N"));

        public Scratch()
        {
            Directory.CreateDirectory(Dir);
        }

        public string File(string name, string content)
        {
            var path = Path.Combine(Dir, name);
            // Spelled out because the method named File hides the class.
            System.IO.File.WriteAllText(path, content);
            return path;
        }

        public void Dispose()
        {
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }
}
