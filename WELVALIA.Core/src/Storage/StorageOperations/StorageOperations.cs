/*
 * Runs at most one data export at a time on a background task and keeps its progress in a single
 * DataExportState. StartExport checks and replaces that state under _lockObj, then hands the work
 * to Export.DoExport. The task writes the outcome back under the same lock, and GetState returns a
 * deep copy, so readers never hold the live object.
 */
using System;
using System.Threading.Tasks;
using Force.DeepCloner;
using WELVALIA.Constants;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Shared;
using NLog;

namespace WELVALIA.Core.Storage.StorageOperations
{
    public class StorageOperations : IStorageOperations
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly ICoreConfigurationProvider _integrationModeProvider;
        private readonly IStorageProvider _storageProvider;

        private DataExportState _currentExportState;

        private readonly object _lockObj = new object();

        public StorageOperations(
            ICoreConfigurationProvider integrationModeProvider, 
            IStorageProvider storageProvider)
        {
            _integrationModeProvider = integrationModeProvider;
            _storageProvider = storageProvider;
        }

        public void StartExport(DataExportSettings settings)
        {
            lock (_lockObj)
            {
                // A new export may start when none has run yet or the last one has completed,
                // whether it succeeded or failed.
                if (_currentExportState != null && !_currentExportState.State.Completed)
                {
                    throw new WelvaliaException("A data export is already in progress on this Authentication Server.");
                }

                // The state is replaced inside the lock before the task starts, so a second
                // StartExport is refused at once and GetState already sees the new export.
                _currentExportState = CreateDataExportState(settings);
            }

            // StartExport returns without waiting; every exception is caught inside the task, so
            // failures show up only through GetState and the log.
            Task.Run(() =>
            {
                Exception exception = null;
                try
                {
                    Export.DoExport(settings, _integrationModeProvider, _storageProvider);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "An error occurred during export.");
                    exception = ex;
                }

                lock (_lockObj)
                {
                    // Completed is set whatever the outcome; Success is set only when DoExport
                    // returned normally, and Message only on failure.
                    _currentExportState.State.Completed = true;

                    if (exception == null)
                    {
                        _currentExportState.State.Success = true;
                    }
                    else
                    {
                        // Only WelvaliaException messages are shown to the caller; any other
                        // failure gets a generic message, and its details go only to the log.
                        if (exception is WelvaliaException)
                        {
                            _currentExportState.State.Message = exception.Message;
                        }
                        else
                        {
                            _currentExportState.State.Message =
                                "An error occurred during data export. Please check logs for details.";
                        }
                    }
                }
            });
        }

        private static DataExportState CreateDataExportState(DataExportSettings settings)
        {
            // The masking is done on a deep copy, so the caller's settings object keeps the real
            // connection string for the export, while the stored state shows **** instead.
            DataExportSettings clonedSettings = settings.DeepClone();
            if(clonedSettings.DbConnectionString != null)
            {
                clonedSettings.DbConnectionString = "****";
            }

            return new DataExportState
            {
                Settings = clonedSettings,
                State = new TaskState
                {
                    WhenStarted = DateTime.UtcNow
                }
            };
        }

        public DataExportState GetState()
        {
            lock (_lockObj)
            {
                // A copy is returned so callers cannot change the shared state outside the lock.
                return _currentExportState.DeepClone();
            }
        }
    }
}
