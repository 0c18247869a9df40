using System;
using System.ComponentModel;
using System.Threading;

namespace WELVALIA.Installer.WpfUi
{
    /// <summary>
    /// Runs prerequisite checks on a background worker that can be cancelled; the work checks
    /// CancellationPending between checks. CancelAndWait returns once the work has stopped.
    /// </summary>
    internal class BackgroundPrerequisitesCheck
    {
        private readonly BackgroundWorker _worker = new BackgroundWorker { WorkerSupportsCancellation = true };
        private readonly ManualResetEvent _stopped = new ManualResetEvent(true);

        public BackgroundPrerequisitesCheck(Action<BackgroundWorker> work)
        {
            _worker.DoWork += (sender, args) =>
            {
                try
                {
                    work(_worker);
                }
                finally
                {
                    _stopped.Set();
                }
            };
        }

        public void Execute()
        {
            _stopped.Reset();
            _worker.RunWorkerAsync();
        }

        public void CancelAndWait()
        {
            _worker.CancelAsync();
            _stopped.WaitOne();
        }
    }
}
