/*
 * Stores a hard token in flat form: the serial number and assigned user GUID as separate fields,
 * and the whole token as compact JSON in Data. ToHardTokenData reads it back from that JSON.
 */
using Newtonsoft.Json;

namespace WELVALIA.Core.HardTokens.Storage
{
    public class AdHardTokenData
    {
        private const string HashKey = "Hash";

        public string SerialNumber { get; set; }

        public string AssignedUserGuid { get; set; }

        public string Data { get; set; }

        public AdHardTokenData(string serialNumber, string assignedUserGuid, string data)
        {
            SerialNumber = serialNumber;
            AssignedUserGuid = assignedUserGuid;
            Data = data;
        }

        public AdHardTokenData(HardTokenData hardTokenData)
        {
            if (hardTokenData == null) throw new System.ArgumentNullException("hardTokenData");
            SerialNumber = hardTokenData.SerialNumber;
            AssignedUserGuid = hardTokenData.AssignedUserGuid;
            // SerialNumber and AssignedUserGuid are copies taken when the object is built; later
            // changes to Data do not update them.
            Data = JsonConvert.SerializeObject(hardTokenData, Formatting.None);
        }

        public HardTokenData ToHardTokenData()
        {
            return (HardTokenData)JsonConvert.DeserializeObject(Data, typeof(HardTokenData));
        }      
    }
}
