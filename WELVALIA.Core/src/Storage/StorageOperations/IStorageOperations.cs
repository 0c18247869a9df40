/*
 * Starts a data export from the given settings, and reads the export's state separately through
 * GetState.
 */
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Core.Storage;
using WELVALIA.Utilities;
using System.Security.AccessControl;
using WELVALIA.Utilities.Exceptions;


namespace WELVALIA.Core.Storage.StorageOperations
{
    public interface IStorageOperations
    {
        void StartExport(DataExportSettings settings);
        DataExportState GetState();
    }
}
