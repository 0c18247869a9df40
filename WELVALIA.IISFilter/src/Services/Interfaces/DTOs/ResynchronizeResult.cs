/*
 * Serializable outcome of a resynchronization attempt, carrying a single success flag.
 */
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.DTOs
{
    [DataContract]
    public class ResynchronizeResult
    {
        public ResynchronizeResult(bool resynchronized)
        {
            Resynchronized = resynchronized;
        }

        /// <summary>
        /// A bare instance made with this constructor reads as not resynchronized.
        /// </summary>
        public ResynchronizeResult() : this(false)
        {
        }
        
        [DataMember]
        public bool Resynchronized { get; set; }

        /// <summary>
        /// Builds a new instance on each read, so a caller that changes the returned flag does not
        /// affect any other result.
        /// </summary>
        public static ResynchronizeResult Failure
        {
            get { return new ResynchronizeResult(false); }
        }
    }
}
