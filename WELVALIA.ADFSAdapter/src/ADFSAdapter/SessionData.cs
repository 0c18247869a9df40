/*
 * Holds per-session authentication state: the user name, which credential kinds are offered, and
 * the current push challenge id and identicon. It converts that state to and from an XML string
 * with XmlSerializer, which writes these public fields. Deserialize throws on text that is not a
 * matching XML document.
 */
using System.Xml.Serialization;
using System.IO;
using System.ServiceProcess;

namespace WELVALIA.ADFSAdapter
{
    public class SessionData
    {
        public string userName;
        public bool secondFactorNotNeeded;
        public bool credentialOtpSms;
        public bool credentialOtpGen;
        public bool credentialPush;
        public string pushChallengeId;
        public string pushIdenticon;



        internal string Serialize()
        {

            using (StringWriter sw = new StringWriter())
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(SessionData));
                xmlSerializer.Serialize(sw, this);
                return sw.ToString();
            }
        }


        internal static SessionData Deserialize(string str)
        {
            using (StringReader sr = new StringReader(str))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(SessionData));
                return (SessionData)xmlSerializer.Deserialize(sr);
            }
        }

    }
}
