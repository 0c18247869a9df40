namespace WELVALIA.Core.Licensing
{
    /// <summary>
    /// Holds the address, port and certificate path used to connect to the PELVEFEN server; values are
    /// fixed at construction.
    /// </summary>
    public class ECP3Info : IECPInfo
    {
        public ECP3Info(string ecp3Address, int ecp3Port, string ecp3CertPath)
        {
            ECP3Address = ecp3Address;
            ECP3Port = ecp3Port;
            ECP3CertPath = ecp3CertPath;
        }

        public string ECP3Address { get; }
        public int ECP3Port { get; }
        public string ECP3CertPath { get; }
    }
}
