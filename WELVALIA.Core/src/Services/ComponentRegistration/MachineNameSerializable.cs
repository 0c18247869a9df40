/*
 * Serializable machine name made of a name, a description type and a description name, with a
 * case-insensitive comparison.
 */
using System;

namespace WELVALIA.Core.Services.ComponentRegistration
{
    [Serializable]
    public class MachineNameSerializable
    {
        public string Name { get; set; }

        public MachineNameDescriptionTypeSerializable DescriptionType { get; set; }

        public string DescriptionName { get; set; }

        /// <summary>
        /// Description types must match exactly; both strings compare ordinally ignoring case, two
        /// nulls counting as equal. A null other throws NullReferenceException.
        /// </summary>
        public bool EqualsIgnoreCase(MachineNameSerializable other)
        {
            if (DescriptionType != other.DescriptionType)
            {
                return false;
            }
            if (!String.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (!String.Equals(DescriptionName, other.DescriptionName, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            return true;
        }
    }
}
