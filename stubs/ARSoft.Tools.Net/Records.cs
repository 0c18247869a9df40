// Stand-in for ARSoft.Tools.Net (not served for net48): the DNS message and record types the code reads.
using System.Collections.Generic;

namespace ARSoft.Tools.Net.Dns
{
    /// <summary>
    /// Only NS and SRV are defined here, whereas ARSoft.Tools.Net lists every common record type.
    /// </summary>
    public enum RecordType : ushort
    {
        Ns = 2,
        Srv = 33,
    }

    public enum ReturnCode : ushort
    {
        NoError = 0,
        FormatError = 1,
        ServerFailure = 2,
        NxDomain = 3,
        NotImplemented = 4,
        Refused = 5,
    }

    public abstract class DnsRecordBase
    {
        protected DnsRecordBase(string name, int timeToLive)
        {
            Name = name;
            TimeToLive = timeToLive;
        }

        public string Name { get; private set; }
        public int TimeToLive { get; private set; }

        protected abstract string RecordDataToString();

        /// <summary>
        /// Zone-file form, for example "_x._tcp.example.com 600 IN SRV 1 0 8000 host".
        /// </summary>
        public override string ToString()
        {
            return Name + " " + TimeToLive + " IN " + RecordDataToString();
        }
    }

    public class SrvRecord : DnsRecordBase
    {
        public SrvRecord(string name, int timeToLive, ushort priority, ushort weight, ushort port, string target)
            : base(name, timeToLive)
        {
            Priority = priority;
            Weight = weight;
            Port = port;
            Target = target;
        }

        public ushort Priority { get; private set; }
        public ushort Weight { get; private set; }
        public ushort Port { get; private set; }
        public string Target { get; private set; }

        protected override string RecordDataToString()
        {
            return "SRV " + Priority + " " + Weight + " " + Port + " " + Target;
        }
    }

    public class NsRecord : DnsRecordBase
    {
        public NsRecord(string name, int timeToLive, string nameServer) : base(name, timeToLive)
        {
            NameServer = nameServer;
        }

        public string NameServer { get; private set; }

        protected override string RecordDataToString()
        {
            return "NS " + NameServer;
        }
    }

    /// <summary>
    /// Carries only the master name. ARSoft.Tools.Net's SoaRecord also holds the responsible name,
    /// serial number and timers, and prints them.
    /// </summary>
    public class SoaRecord : DnsRecordBase
    {
        public SoaRecord(string name, int timeToLive, string masterName) : base(name, timeToLive)
        {
            MasterName = masterName;
        }

        public string MasterName { get; private set; }

        protected override string RecordDataToString()
        {
            return "SOA " + MasterName;
        }
    }

    public class DnsMessage
    {
        public DnsMessage()
        {
            AnswerRecords = new List<DnsRecordBase>();
            AuthorityRecords = new List<DnsRecordBase>();
        }

        public ReturnCode ReturnCode { get; set; }
        public List<DnsRecordBase> AnswerRecords { get; private set; }
        public List<DnsRecordBase> AuthorityRecords { get; private set; }
    }
}
