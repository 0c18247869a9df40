using Microsoft.VisualBasic.Devices;
using NLog;
using System;

using WELVALIA.Installer.Shared.Tasks;
namespace WELVALIA.Installer.Shared.Prerequisites
{
    /// <summary>
    /// Requires more than 2GB of available memory to install Reporting Engine (Elasticsearch).
    /// </summary>
    public class ElasticsearchRamPrereq : PrerequisiteBase
    {
        //this is a minimum during the installation process   
        private const short defaultElasticsearchMemory = 2;//2GB
        /// <summary>
        /// 2 * 1024^3 = 2147483648, which still fits in uint (maximum 4294967295); a larger value
        /// in the short would overflow this constant.
        /// </summary>
        private const uint defaultElasticsearchMemoryInBytes = (uint)defaultElasticsearchMemory * 1024 * 1024 * 1024; //2GB in bytes
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        ///<summary>
        /// Returns the title of the task.
        ///</summary>
        public override string Title => "Reporting Engine - available memory";

        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            try
            {
                Logger.Trace("Checking available memory");
                ulong availableRam = new ComputerInfo().AvailablePhysicalMemory; //bytes
                Logger.Info($"Available memory - {availableRam} bytes.");
                // Strictly greater: exactly 2 GB available fails.
                if (availableRam > defaultElasticsearchMemoryInBytes)
                {
                    return TaskBase.Success;
                }
                Logger.Error("Not enough available memory for Reporting Engine");
                return TaskBase.Failure($"To successfully Install/Upgrade Reporting Engine (Elasticsearch), at least additional {defaultElasticsearchMemory} GB of available operational memory is required during the Install/Upgrade process.");
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error while checking available memory");
                return TaskBase.Success;
            }
        }
    }
}
