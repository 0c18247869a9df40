/*
 * Holds a component's current compatibility level, the highest compatibility level recorded for
 * it, and its version string in serializable form. Equality compares all three fields, so two
 * stored states can be checked for a change.
 */
using System;

namespace WELVALIA.Core.Services.ComponentRegistration.Data
{
    [Serializable]
    public class ComponentStateSerializable
    {
        public int CurrentCompatibility { get; set; }
        public int HighestSeenCompatibility { get; set; }
        public string CurrentVersion { get; set; }
        public override bool Equals(object otherObj)
        {
            if (otherObj == null)
            {
                return false;
            }

            var other = otherObj as ComponentStateSerializable;
            if (other == null)
            {
                return false;
            }

            if (this.CurrentCompatibility != other.CurrentCompatibility)
            {
                return false;
            }

            if (this.HighestSeenCompatibility != other.HighestSeenCompatibility)
            {
                return false;
            }

            if (this.CurrentVersion != other.CurrentVersion)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Combines the three fields with the usual multiply-by-23 scheme, starting from 17. A null
        /// CurrentVersion contributes 0. Equals compares the same three fields, so equal objects
        /// always hash equally.
        /// </summary>
        public override int GetHashCode()
        {
            return (((((17 * 23)
                + this.CurrentCompatibility.GetHashCode()) * 23
                + this.HighestSeenCompatibility.GetHashCode()) * 23)
                + (this.CurrentVersion != null ? this.CurrentVersion.GetHashCode() : 0));
        }
    }
}
