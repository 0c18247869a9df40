/*
 * Translates machine names and component states between their in-memory types and their
 * serializable forms. Machine names map field for field, and the description type goes through a
 * private switch in each direction. Component states convert one way only. The previously stored
 * state is folded in so the highest compatibility seen carries over to the next save.
 */
using WELVALIA.Core.Services.Security;
using WELVALIA.Services.Interfaces.ApiDTOs;
using System;
using System.Linq;

namespace WELVALIA.Core.Services.ComponentRegistration.Data
{
    public static class Conversions
    {
        /// <summary>
        /// Copies Name and DescriptionName unchanged and maps the enum. Members of machineName are
        /// read directly, so a null argument throws.
        /// </summary>
        public static MachineNameSerializable MachineNameToSerializable(MachineName machineName)
        {
            return new MachineNameSerializable
            {
                Name = machineName.Name,
                DescriptionType = DescriptionTypeToSerializable(machineName.DescriptionType),
                DescriptionName = machineName.DescriptionName
            };
        }
        public static MachineName MachineNameFromSerializable(MachineNameSerializable machineName)
        {
            return new MachineName
            {
                Name = machineName.Name,
                DescriptionType = DescriptionTypeFromSerializable(machineName.DescriptionType),
                DescriptionName = machineName.DescriptionName
            };
        }
        /// <summary>
        /// Maps each member explicitly by name rather than by numeric cast, so the two enums need
        /// not share underlying values. Any member not listed throws.
        /// </summary>
        private static MachineNameDescriptionTypeSerializable DescriptionTypeToSerializable(MachineNameDescriptionType descriptionType)
        {
            switch (descriptionType)
            {
                case MachineNameDescriptionType.NONE:
                    return MachineNameDescriptionTypeSerializable.NONE;
                case MachineNameDescriptionType.RUNNING_AS:
                    return MachineNameDescriptionTypeSerializable.RUNNING_AS;
                case MachineNameDescriptionType.INVITED_BY:
                    return MachineNameDescriptionTypeSerializable.INVITED_BY;
                case MachineNameDescriptionType.AUTHENTICATION_SERVER_COMPUTER:
                    return MachineNameDescriptionTypeSerializable.AUTHENTICATION_SERVER_COMPUTER;
                case MachineNameDescriptionType.USING_API:
                    return MachineNameDescriptionTypeSerializable.USING_API;
                default:
                    throw new Exception("Unsupported description type: " + descriptionType.ToString());
            }
        }
        /// <summary>
        /// Inverse of DescriptionTypeToSerializable over the same five members. Keep both switches
        /// in step when adding a description type, or conversion in one direction will throw.
        /// </summary>
        private static MachineNameDescriptionType DescriptionTypeFromSerializable(MachineNameDescriptionTypeSerializable descriptionType)
        {
            switch (descriptionType)
            {
                case MachineNameDescriptionTypeSerializable.NONE:
                    return MachineNameDescriptionType.NONE;
                case MachineNameDescriptionTypeSerializable.RUNNING_AS:
                    return MachineNameDescriptionType.RUNNING_AS;
                case MachineNameDescriptionTypeSerializable.INVITED_BY:
                    return MachineNameDescriptionType.INVITED_BY;
                case MachineNameDescriptionTypeSerializable.AUTHENTICATION_SERVER_COMPUTER:
                    return MachineNameDescriptionType.AUTHENTICATION_SERVER_COMPUTER;
                case MachineNameDescriptionTypeSerializable.USING_API:
                    return MachineNameDescriptionType.USING_API;
                default:
                    throw new Exception("Unsupported description type: " + descriptionType.ToString());
            }
        }

        /// <summary>
        /// Returns null for a null state, so callers can pass an absent state straight through.
        /// previous_orNull is the last stored form and supplies only HighestSeenCompatibility.
        /// </summary>
        public static ComponentStateSerializable ComponentStateToSerializable(ComponentState componentState_orNull, ComponentStateSerializable previous_orNull)
        {
            if (componentState_orNull == null)
            {
                return null;
            }

            return new ComponentStateSerializable
            {
                CurrentCompatibility = componentState_orNull.Compatibility,
                HighestSeenCompatibility = Math.Max(componentState_orNull.Compatibility, (previous_orNull != null) ? previous_orNull.HighestSeenCompatibility : 0),
                CurrentVersion = componentState_orNull.Version,
            };
        }
    }
}
