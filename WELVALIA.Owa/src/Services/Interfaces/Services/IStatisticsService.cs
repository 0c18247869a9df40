/*
 * One-way WCF contract for sending statistics events; callers never wait for or receive a reply.
 */
using System.ServiceModel;
using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Services.Interfaces.Services
{
    [ServiceContract]
    public interface IStatisticsService : IRetryableService
    {
        [OperationContract(IsOneWay = true)]
        void SendEvent(StatsEventData eventData);
    }
}
