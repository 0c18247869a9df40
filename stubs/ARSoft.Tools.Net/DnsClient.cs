// Stand-in for ARSoft.Tools.Net (not served for net48): the resolver, handing each query on to the served DnsClient package.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lookup = global::DnsClient;
using Proto = global::DnsClient.Protocol;

namespace ARSoft.Tools.Net.Dns
{
    public class DnsClient
    {
        private static readonly DnsClient DefaultClient = new DnsClient();

        public static DnsClient Default
        {
            get { return DefaultClient; }
        }

        private readonly Lookup.LookupClient _lookup = new Lookup.LookupClient(
            new Lookup.LookupClientOptions { UseCache = false, ThrowDnsErrors = false, ContinueOnDnsError = false });

        /// <summary>
        /// Returns null when no server answered.
        /// </summary>
        public DnsMessage Resolve(string name, RecordType recordType)
        {
            Lookup.IDnsQueryResponse response;
            try
            {
                response = _lookup.Query(name, (Lookup.QueryType)(ushort)recordType);
            }
            catch (Lookup.DnsResponseException)
            {
                return null;
            }

            var message = new DnsMessage { ReturnCode = (ReturnCode)(ushort)response.Header.ResponseCode };
            Convert(response.Answers, message.AnswerRecords);
            Convert(response.Authorities, message.AuthorityRecords);
            return message;
        }

        public IAsyncResult BeginResolve(string name, RecordType recordType, AsyncCallback requestCallback, object state)
        {
            var task = Task.Factory.StartNew(s => Resolve(name, recordType), state);
            if (requestCallback != null)
            {
                task.ContinueWith(t => requestCallback(t));
            }
            return task;
        }

        public DnsMessage EndResolve(IAsyncResult ar)
        {
            return ((Task<DnsMessage>)ar).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Only SRV, NS and SOA records are copied, and other types are dropped. ARSoft.Tools.Net
        /// instead yields a typed record for each type it parses, and also fills the additional
        /// section, which Resolve leaves out here.
        /// </summary>
        private static void Convert(IEnumerable<Proto.DnsResourceRecord> records, List<DnsRecordBase> target)
        {
            foreach (var record in records)
            {
                var name = Plain(record.DomainName);
                var srv = record as Proto.SrvRecord;
                var ns = record as Proto.NsRecord;
                var soa = record as Proto.SoaRecord;
                if (srv != null)
                {
                    target.Add(new SrvRecord(name, record.TimeToLive, srv.Priority, srv.Weight, srv.Port, Plain(srv.Target)));
                }
                else if (ns != null)
                {
                    target.Add(new NsRecord(name, record.TimeToLive, Plain(ns.NSDName)));
                }
                else if (soa != null)
                {
                    target.Add(new SoaRecord(name, record.TimeToLive, Plain(soa.MName)));
                }
            }
        }

        /// <summary>
        /// Names are handed out without the trailing root dot.
        /// </summary>
        private static string Plain(Lookup.DnsString name)
        {
            return name.Value.TrimEnd('.');
        }
    }
}
