/*
 * Maps licensing-service message types onto this program's own license models. An alert list
 * becomes a status word, and licensed items and unit counts become LicenseItem and
 * LicenseResource. Service enums are cast straight to local enums, and upper-case strings from an
 * offline activation file are switched to local enums. LicensePermissions uses these while filling
 * its permission sets. The casts depend on each local enum keeping the same numeric values as its
 * service counterpart. The string switches throw LicenseException for any value they do not list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVALIA.Core.Licensing.Interfaces;
using NLog;
using Alert = Zalsarel.Licensing.License.Types.Alert;
using Units = Zalsarel.Licensing.License.Types.Units;
using LicensePool_PathItem = Zalsarel.Licensing.LicensePool.Types.PathItem;

namespace WELVALIA.Core.Licensing
{
    internal static class LicConversionUtils
    {
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        #region To LicenseItem

        /// <summary>
        /// Severity is ranked Error over Warning over Normal, so a list holding one Warning and one
        /// Error gives "Error". An empty list gives "Normal". A non-empty list whose alerts have
        /// none of the three severities logs an error and gives "Unknown". Each Count() walks the
        /// sequence again, and a null sequence throws.
        /// </summary>
        internal static string LicenseAlertsToStatus(IEnumerable<Alert> licAlerts)
        {
            if (licAlerts.Count() == 0) return "Normal";
            if (licAlerts.Count(a => a.Severity == Alert.Types.Severity.Error) > 0) return "Error";
            if (licAlerts.Count(a => a.Severity == Alert.Types.Severity.Warning) > 0) return "Warning";
            if (licAlerts.Count(a => a.Severity == Alert.Types.Severity.Normal) > 0) return "Normal";
            Logger.Error("Cannot determine subscription status from alerts.");
            return "Unknown";
        }

        /// <summary>
        /// IsRelevant is true only when the product consumes the primary unit, or the secondary
        /// unit if one is defined. With no product, the name is null, the code is 0 and IsRelevant
        /// is false.
        /// </summary>
        internal static LicenseItem LicensedItemToLicenseItem(this Zalsarel.Licensing.License.Types.LicensedItem licensedItem, IUnitsInfo unitInfo)
        {
            return new LicenseItem
            {
                Consumed = licensedItem.Units.Consumed,
                Free = licensedItem.Units.Free,
                Total = licensedItem.Units.Total,
                Offline = licensedItem.Units.Offline,
                Product = licensedItem.Product?.DisplayName,
                ProductCode = licensedItem.Product?.ProductCode ?? 0,
                IsRelevant = licensedItem.Product != null ? licensedItem.Product.UnitToConsume == unitInfo.Primary.Unit || unitInfo.Secondary != null && licensedItem.Product.UnitToConsume == unitInfo.Secondary.Value.Unit : false
            };
        }

        internal static LicenseResource LicenseUnitsToLicenseResource(Units licenseUnits)
        {
            return new LicenseResource
            {
                Consumed = licenseUnits.Consumed,
                Free = licenseUnits.Free,
                Total = licenseUnits.Total,
                Offline = licenseUnits.Offline
            };
        }

        /// <summary>
        /// This is a plain numeric cast, so ItemType must mirror the service's path-item values.
        /// The container, program, model-type, model-state and description conversions below follow
        /// the same rule.
        /// </summary>
        internal static PathItem.ItemType PathItemTypeToItemType(this LicensePool_PathItem.Types.Type pathItem)
        {
            return (PathItem.ItemType)pathItem;
        }

        internal static LicenseContainerType ContainerTypeToLicenseContainerType(this Zalsarel.Licensing.License.Types.ContainerType containerType)
        {
            return (LicenseContainerType)containerType;
        }

        internal static LicenseProgram ProgramToLicenseProgram(this Zalsarel.Licensing.License.Types.Program program)
        {
            return (LicenseProgram)program;
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "trial" or null throws LicenseException.
        /// OfflineLicenseTypeToLicenseDescription accepts the same three strings.
        /// </summary>
        internal static LicenseProgram OfflineLicenseTypeToLicenseProgram(string licenseType_offline)
        {
            switch (licenseType_offline)
            {
                case "FULL_PAID": return LicenseProgram.Full;
                case "TRIAL": return LicenseProgram.Trial;
                case "NFR": return LicenseProgram.NotForResale;
                default: throw new LicenseException(string.Format("Unknown offline activation type '{0}'", licenseType_offline));
            }
        }

        internal static LicenseModelType LicenseModelTypeToLicenseModelType(Zalsarel.Licensing.License.Types.Model.Types.Type licenseModelType)
        {
            return (LicenseModelType)licenseModelType;
        }

        internal static LicenseModelState LicenseModelStateToLicenseModelState(Zalsarel.Licensing.License.Types.Model.Types.State licenseModelState)
        {
            return (LicenseModelState)licenseModelState;
        }

        internal static LicenseDescription LicenseDescriptionToLicenseDescription(Zalsarel.Licensing.PermissionsStates.Types.LicenseDescription licenseDescription)
        {
            return (LicenseDescription)licenseDescription;
        }

        /// <summary>
        /// These are the four model types an offline file can name. Anything else throws.
        /// </summary>
        internal static LicenseModelType OfflineLicenseTypeToLicenseModelType(string licenseModelType_offline)
        {
            switch (licenseModelType_offline)
            {
                case "TRADITIONAL": return LicenseModelType.Traditional;
                case "FREEMIUM": return LicenseModelType.Freemium;
                case "SUBSCRIPTION": return LicenseModelType.Subscription;
                case "MSP": return LicenseModelType.Msp;
                default: throw new LicenseException(string.Format("Unknown offline activation model type '{0}'", licenseModelType_offline));
            }
        }

        /// <summary>
        /// There are eight recognized states. Any other string, null included, throws.
        /// </summary>
        internal static LicenseModelState OfflineLicenseStatusToLicenseModelState(string licenseModelStatus_offline)
        {
            switch (licenseModelStatus_offline)
            {
                case "INACTIVE": return LicenseModelState.Inactive;
                case "FREE_OR_TRIAL": return LicenseModelState.FreeOrTrial;
                case "PRODUCTIVE": return LicenseModelState.Productive;
                case "EXTENDED": return LicenseModelState.Extended;
                case "EXPIRED": return LicenseModelState.Expired;
                case "SUSPENDED": return LicenseModelState.Suspended;
                case "UNSUBSCRIBED": return LicenseModelState.Unsubscribed;
                case "CANCELED": return LicenseModelState.Canceled;
                default: throw new LicenseException(string.Format("Unknown offline activation model status '{0}'", licenseModelStatus_offline));
            }
        }

        internal static LicenseDescription OfflineLicenseTypeToLicenseDescription(string licenseType_offline)
        {
            switch (licenseType_offline)
            {
                case "FULL_PAID": return LicenseDescription.Full;
                case "TRIAL": return LicenseDescription.Trial;
                case "NFR": return LicenseDescription.NotForResale;
                default: throw new LicenseException(string.Format("Unknown offline activation type '{0}'", licenseType_offline));
            }
        }
        #endregion
    }
}
