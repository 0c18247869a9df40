/*
 * WCF contract for statistics; only SendEvent and the inherited Ping are WCF operations, and the
 * counter methods are plain members.
 */
using System.ServiceModel;
using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Services.Interfaces.Services {
    [ServiceContract]
    public interface IStatisticsService: IRetryableService {
        /// <summary>
        /// One-way, so callers get no reply and no fault back.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SendEvent(StatsEventData eventData);
        void IncrementStatistics2Fa();
        int[] GetStatistics2FaCounters();        
        int FlushStatistics2FaCountersGetSum();
        void FlushStatistics2FaCounters();
    }
}
