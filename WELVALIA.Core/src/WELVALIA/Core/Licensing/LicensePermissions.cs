/*
 * Holds two parallel permission sets, primary and secondary, and fills them from online permission
 * responses, consumption results, product-instance details or a base64 offline activation file.
 * Most From methods pick one set through their primary flag. The offline path instead clears both
 * sets, fills the primary one, and fills the secondary one only in narrow cases. Product codes
 * come from IProductLicInfo and unit names from IUnitsInfo, both fixed at construction. Offline
 * loading sets both expirations to Never. Online loading takes the expiration from the response's
 * check-after time, which IsExpired then tests.
 */
using System;
using System.Linq;
using WELVALIA.Core.Licensing.Interfaces;
using NLog;

namespace WELVALIA.Core.Licensing
{
    internal class LicensePermissions
    {
        #region Properties
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Supplies the primary and optional secondary product codes matched against licenses in an
        /// activation file.
        /// </summary>
        private readonly IProductLicInfo _productLicInfo;
        /// <summary>
        /// Unit is compared with service products, while Unit_LF is compared with quantity types in
        /// an activation file. Secondary may be null.
        /// </summary>
        private readonly IUnitsInfo _unitInfo;

        /// <summary>
        /// Both sets are created once here and are later cleared and refilled in place, so a
        /// reference taken from the properties keeps seeing updates.
        /// </summary>
        internal LicensePermissions(IProductLicInfo productLicInfo, IUnitsInfo unitInfo)
        {
            _productLicInfo = productLicInfo;
            _unitInfo = unitInfo;
            Permissions_Primary = new ProductInstancePermissions();
            Permissions_Secondary = new ProductInstancePermissions();
        }

        /// <summary>
        /// FromFile calls this only after its product, expiration and primary-unit checks pass, so
        /// a file failing those checks leaves the earlier permissions untouched.
        /// </summary>
        private void Clear()
        {
            Permissions_Primary.Clear();
            Permissions_Secondary.Clear();
        }

        internal ProductInstancePermissions Permissions_Primary { get; private set; }

        internal ProductInstancePermissions Permissions_Secondary { get; private set; }

        /// <summary>
        /// A null expiration counts as expired. Otherwise the set is expired once that moment is
        /// earlier than the current UTC time, so a set pinned to Never never expires.
        /// </summary>
        internal bool IsExpired(bool primary)
        {
            var pp = primary ? Permissions_Primary : Permissions_Secondary;
            return pp.PermissionsExpiration == null ? true : pp.PermissionsExpiration < ECP3Time.Now;
        }
        #endregion

        #region From
        /// <summary>
        /// Clears the chosen set and rebuilds it from the response's actual state. Timestamps pass
        /// through ECP3Time.ToDateTime, so a 0 expiration date becomes null. The enum fields are
        /// numeric casts through LicConversionUtils.
        /// </summary>
        internal void FromPermissions(Pelvefen.Licensing.GetPermissionsResponse permissions, bool primary)
        {
            var pp = primary ? Permissions_Primary : Permissions_Secondary;

            pp.Clear();

            // The check-after value becomes the moment IsExpired compares against. A value of 0
            // gives null, which IsExpired treats as expired.
            pp.PermissionsExpiration = ECP3Time.ToDateTime(permissions.Permissions.CheckAfter);

            pp.UrlInfo.Username = permissions.Permissions.ActualState.DisplayInfo.Username;
            pp.ExpiryDate = ECP3Time.ToDateTime(permissions.Permissions.ActualState.DisplayInfo.ExpirationDate);
            // Only feature ids are kept, in response order.
            pp.Features = permissions.Permissions.ActualState.Feature.Select(f => f.Id).ToList();

            var displayInfo = permissions.Permissions.ActualState.DisplayInfo;
            pp.DisplayInfo = new DisplayInfo
            {
                LicenseId = displayInfo.LicenseId,
                LicensePoolId = displayInfo.LicensePoolId,
                Username = displayInfo.Username,
                Company = displayInfo.Company,
                Site = displayInfo.Site,
                MspCompany = displayInfo.MspCompany,
                MspCustomer = displayInfo.MspCustomer,
                LicenseModelType = LicConversionUtils.LicenseModelTypeToLicenseModelType(displayInfo.LicenseModel.Type),
                LicenseModelState = LicConversionUtils.LicenseModelStateToLicenseModelState(displayInfo.LicenseModel.State),
                LicenseDescription = LicConversionUtils.LicenseDescriptionToLicenseDescription(displayInfo.LicenseDescription),
            };
        }

        /// <summary>
        /// Only the unit counts and this instance's own consumption are replaced. Every other field
        /// of the set is left as it was.
        /// </summary>
        internal void FromConsume(Zalsarel.Licensing.License.Types.Units licenseUnits, int thisInstanceConsume, bool primary)
        {
            Logger.Debug("Permissions from consume (primary={0})", primary);

            var pp = primary ? Permissions_Primary : Permissions_Secondary;

            pp.Resource = LicConversionUtils.LicenseUnitsToLicenseResource(licenseUnits);
            pp.ThisInstanceConsume = thisInstanceConsume;
        }

        /// <summary>
        /// Loads the sets from an offline activation file and then pins both expirations to Never,
        /// so IsExpired returns false for both until another From call changes them. Prior
        /// consumption and the overusage functions let the file be rejected when earlier use
        /// exceeds its volume plus allowed overuse.
        /// </summary>
        internal void FromOffline(string offlineLicFileContents, uint primaryConsumptionBefore, uint secondaryConsumptionBefore,
                                    Func<uint, uint> overusageFactorComputeFuncPrimary, Func<uint, uint> overusageFactorComputeFuncSecondary,
                                    System.Collections.Generic.List<string> offlineFeatures)
        {
            Logger.Debug("Permissions from offline");

            FromFile(offlineLicFileContents, primaryConsumptionBefore, secondaryConsumptionBefore, overusageFactorComputeFuncPrimary, overusageFactorComputeFuncSecondary, offlineFeatures, true);

            Permissions_Primary.PermissionsExpiration = ECP3Time.Never;
            Permissions_Secondary.PermissionsExpiration = ECP3Time.Never;
        }

        /// <summary>
        /// Decodes the base64 contents, parses them, picks one license, validates it and writes the
        /// sets. It throws LicenseException when the file holds no license, no license with the
        /// primary code, no expiration, or too few primary units. Invalid base64 makes
        /// Convert.FromBase64String throw FormatException.
        /// </summary>
        private void FromFile(string productLicenseFileContents, uint primaryConsumptionBefore, uint secondaryConsumptionBefore,
                                Func<uint, uint> overusageFactorComputeFuncPrimary, Func<uint, uint> overusageFactorComputeFuncSecondary,
                                System.Collections.Generic.List<string> offlineFeatures, bool offline)
        {
            Logger.Debug("Permissions from file (offline={0})", offline);

            LicenseFileParser fileParser = new LicenseFileParser();
            fileParser.ParseFile(Convert.FromBase64String(productLicenseFileContents));

            if (fileParser.Licenses.Count == 0)
            {
                Logger.Error("No usable licenses found in activation file.");
                throw new LicenseException("No usable licenses found in activation file.");
            }

            //subscription with both product codes is preferred
            LicData licData = null;
            // This becomes true only for a license carrying both product codes, with a secondary
            // unit defined and offline false.
            bool useSecondaryUnits = false;
            // Selects licenses carrying both the primary and the secondary product code, and is
            // empty when no secondary code is configured. The query is lazy, so each Count() or
            // First() runs it again over the parsed licenses.
            var lics = from lic in fileParser.Licenses
                       where lic.ActiveProducts.Any(ap => ap.ProductCode == _productLicInfo.ProductCode.ToString())
                       && _productLicInfo.ProductCode_Secondary != null && lic.ActiveProducts.Any(ap => ap.ProductCode == _productLicInfo.ProductCode_Secondary.Value.ToString())
                       select lic;
            // Falls back to licenses that carry only the primary code. When several match, the
            // first is taken and a warning is logged.
            if (lics.Count() == 0)
            {
                var licsOne = from lic in fileParser.Licenses
                              where lic.ActiveProducts.Any(ap => ap.ProductCode == _productLicInfo.ProductCode.ToString())
                              select lic;
                if (licsOne.Count() == 0)
                {
                    Logger.Error("Subscription and product do not match.");
                    throw new LicenseException("Subscription and product do not match.");
                }
                else if (licsOne.Count() > 1)
                    Logger.Warn("More than 1 subscription with product code {0} found in activation file (offline={1}).", _productLicInfo.ProductCode, offline);
                else
                    Logger.Debug("Subscription with product code {0} found in activation file (offline={1}).", _productLicInfo.ProductCode, offline);

                licData = licsOne.First();
            }
            else
            {
                if (lics.Count() > 1)
                    Logger.Warn("More than 1 subscription with product codes {0} and {1} found in activation file (offline={2}).", _productLicInfo.ProductCode, _productLicInfo.ProductCode_Secondary.Value, offline);
                else
                    Logger.Debug("Subscription with product codes {0} and {1} found in activation file (offline={2}).", _productLicInfo.ProductCode, _productLicInfo.ProductCode_Secondary.Value, offline);

                licData = lics.First();

                // Without a secondary unit, the second product code is ignored and only the
                // primary set is filled.
                if (_unitInfo.Secondary != null)
                    useSecondaryUnits = !offline; //no secondary for offline, it does not make sense to have locally tracked secondary
                else
                {
                    Logger.Warn("Skipping product code {0} because secondary unit is not defined (offline={1}).", _productLicInfo.ProductCode_Secondary.Value, offline);
                    useSecondaryUnits = false;
                }
            }

            // First() finds a match here, because licData was chosen for having an active product
            // with the primary code.
            var product = licData.ActiveProducts.Where(ap => ap.ProductCode == _productLicInfo.ProductCode.ToString()).First();
            if (product.ExpirationDateTime == null)
            {
                Logger.Error("No expiration date time found in activation file.");
                throw new LicenseException("No expiration date time found in activation file.");
            }

            // Quantities are matched by the primary Unit_LF name. When several match, the first is
            // used.
            var quantities = licData.Quantity.Where(q => q.Type == _unitInfo.Primary.Unit_LF);
            if (quantities.Count() == 0)
            {
                var lp = string.Format("No usable primary units ({0}) found for subscription.", _unitInfo.Primary.Unit_LF);
                Logger.Error(lp);
                throw new LicenseException(lp);
            }
            else if (quantities.Count() > 1)
                Logger.Warn("More than 1 '{0}' units specified in activation file (offline={1}).", _unitInfo.Primary.Unit_LF, offline);
            else
                Logger.Debug("'{0}' units specified in activation file (offline={1}).", _unitInfo.Primary.Unit_LF, offline);

            var quantity = quantities.First();
            // The check is skipped when nothing was consumed before or no overusage function is
            // given. For example, volume 10 with a function returning 2 allows up to 12, so a
            // prior consumption of 13 throws.
            if (!(primaryConsumptionBefore == 0 || overusageFactorComputeFuncPrimary == null) && primaryConsumptionBefore > quantity.Volume + overusageFactorComputeFuncPrimary(quantity.Volume))
            {
                Logger.Error("Insufficient primary units found for subscription.");
                throw new LicenseException("Insufficient primary units found for subscription.");
            }

            // Both sets are cleared here, so the secondary set stays empty unless the block below
            // fills it.
            Clear();

            // Features come from the caller rather than from the file.
            Permissions_Primary.Features = offlineFeatures;

            Permissions_Primary.DisplayInfo = new DisplayInfo
            {
                LicenseId = licData.PublicID,
                LicenseModelType = LicConversionUtils.OfflineLicenseTypeToLicenseModelType(licData.Model.Type),
                LicenseModelState = LicConversionUtils.OfflineLicenseStatusToLicenseModelState(licData.Model.Status),
                LicenseDescription = LicConversionUtils.OfflineLicenseTypeToLicenseDescription(licData.Type),
            };

            Permissions_Primary.ExpiryDate = product.ExpirationDateTime;
            // A file load starts with nothing consumed, so all volume is free: volume 10 gives
            // Total 10 and Free 10.
            Permissions_Primary.Resource = new LicenseResource
            {
                Consumed = 0,
                Total = quantity.Volume,
                Free = quantity.Volume,
                Offline = 0,
            };
            Permissions_Primary.UrlInfo.AdditionalArguments = licData.NavToken;
            Permissions_Primary.UrlInfo.Username = licData.Username;

            if (useSecondaryUnits)
            {
                var quantitiesScnd = licData.Quantity.Where(q => q.Type == _unitInfo.Secondary.Value.Unit_LF);
                if (quantitiesScnd.Count() == 0)
                {
                    var lp = string.Format("No usable secondary units ({0}) found for activation file.", _unitInfo.Secondary.Value.Unit_LF);
                    Logger.Error(lp);
                    throw new LicenseException(lp);
                }
                else if (quantitiesScnd.Count() > 1)
                    Logger.Warn("More than 1 '{0}' units specified in activation file (offline={1}).", _unitInfo.Secondary.Value.Unit_LF, offline);
                else
                    Logger.Debug("'{0}' units specified in activation file (offline={1}).", _unitInfo.Secondary.Value.Unit_LF, offline);

                var quantityScnd = quantitiesScnd.First();
                // This runs only when prior secondary consumption is positive, the secondary unit
                // is releasable and an overusage function is given. It then applies the same
                // volume-plus-overuse limit as the primary check.
                if (secondaryConsumptionBefore > 0 && _unitInfo.Secondary.Value.Releasable && !(secondaryConsumptionBefore == 0 || overusageFactorComputeFuncSecondary == null) && secondaryConsumptionBefore > quantityScnd.Volume + overusageFactorComputeFuncSecondary(quantityScnd.Volume))
                {
                    Logger.Error("Insufficient secondary units found for subscription.");
                    throw new LicenseException("Insufficient secondary units found for subscription.");
                }

                // The secondary set is given the same list instance as the primary set, so a later
                // change to it shows in both.
                Permissions_Secondary.Features = offlineFeatures;

                Permissions_Secondary.DisplayInfo = new DisplayInfo
                {
                    LicenseId = licData.PublicID,
                    LicenseModelType = LicConversionUtils.OfflineLicenseTypeToLicenseModelType(licData.Model.Type),
                    LicenseModelState = LicConversionUtils.OfflineLicenseStatusToLicenseModelState(licData.Model.Status),
                    LicenseDescription = LicConversionUtils.OfflineLicenseTypeToLicenseDescription(licData.Type),
                };

                Permissions_Secondary.ExpiryDate = product.ExpirationDateTime;
                Permissions_Secondary.Resource = new LicenseResource
                {
                    Consumed = 0,
                    Total = quantityScnd.Volume,
                    Free = quantityScnd.Volume,
                    Offline = 0,
                };
                Permissions_Secondary.UrlInfo.AdditionalArguments = licData.NavToken;
                Permissions_Secondary.UrlInfo.Username = licData.Username;
            }
        }

        /// <summary>
        /// Writes the display name and links into one set without clearing it, so all other fields
        /// stay as they were.
        /// </summary>
        internal void FromProductInstance(Zalsarel.Licensing.ProductInstance productInstance, bool primary)
        {
            var pp = primary ? Permissions_Primary : Permissions_Secondary;

            pp.DisplayName = productInstance.DisplayName;
            pp.UrlInfo.ActivationLink = productInstance.ActivationLink;
            pp.UrlInfo.RenewLink = productInstance.RenewLink;
            pp.UrlInfo.SupportLink = productInstance.SupportLink;
        }
        #endregion
    }
}
