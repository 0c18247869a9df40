/*
 * Reads --root and --port and copies the running assembly into the application's bin folder so
 * ApplicationHost can create AppWorker there. It then accepts listener requests forever and queues
 * each one on the thread pool. Each request is snapshotted and processed by one shared AppWorker
 * proxy, created lazily under appLock, and its response is written back. If the application's
 * domain has been unloaded, the proxy is dropped and recreated once for the same request. Any
 * other failure is logged and answered with a bare 500.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Web.Hosting;

namespace AspNetHost
{
    /// <summary>
    /// Example host standing in for IIS: serves one ASP.NET application folder at
    /// http://localhost:PORT/ through System.Web.Hosting.ApplicationHost behind an HttpListener.
    /// Usage: AspNetHost.exe --root DIR [--port N]. The application's bin/ holds its assemblies;
    /// the host copies itself there, as ApplicationHost loads it in the application's domain.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string root = null;
            int port = 8080;
            // Reads arguments in pairs; a trailing flag with no value and unknown flags are
            // ignored, so "--root site --port" leaves the port at 8080.
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--root") root = args[i + 1];
                else if (args[i] == "--port") port = int.Parse(args[i + 1]);
            }
            if (root == null)
            {
                Console.Error.WriteLine("Usage: AspNetHost.exe --root DIR [--port N]");
                return 2;
            }

            // Relative roots are resolved against the current directory before being handed to
            // ApplicationHost.
            root = Path.GetFullPath(root);
            string bin = Path.Combine(root, "bin");
            Directory.CreateDirectory(bin);
            string self = typeof(Program).Assembly.Location;
            // Overwrite is true, so a later run replaces the copy left by an earlier one.
            File.Copy(self, Path.Combine(bin, Path.GetFileName(self)), true);

            var listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://localhost:{0}/", port));
            listener.Start();
            Console.WriteLine("Serving {0} on http://localhost:{1}/", root, port);

            // Shared by every queued work item; it is written only under appLock.
            AppWorker app = null;
            var appLock = new object();
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    try
                    {
                        // The snapshot holds the body bytes, so the retry below can process the
                        // same request without rereading the input stream.
                        RequestData request = RequestData.From(context.Request);
                        ResponseData response;
                        try
                        {
                            response = GetApp(ref app, appLock, root).Process(request);
                        }
                        catch (AppDomainUnloadedException)
                        {
                            // ASP.NET restarted the application (for example after a change in bin/).
                            lock (appLock) app = null;
                            // A second failure goes to the outer handler and ends as a 500.
                            response = GetApp(ref app, appLock, root).Process(request);
                        }
                        response.WriteTo(context.Response);
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine(e);
                        // The response may already be closed or partly written, so a failure while
                        // sending the 500 is ignored.
                        try
                        {
                            context.Response.StatusCode = 500;
                            context.Response.Close();
                        }
                        catch (Exception)
                        {
                        }
                    }
                });
            }
        }

        /// <summary>
        /// The ref parameter stores the lazily created proxy into the captured variable all work
        /// items share; the application is mounted at virtual path "/".
        /// </summary>
        private static AppWorker GetApp(ref AppWorker app, object appLock, string root)
        {
            lock (appLock)
            {
                return app ?? (app = (AppWorker)ApplicationHost.CreateApplicationHost(typeof(AppWorker), "/", root));
            }
        }
    }
}
