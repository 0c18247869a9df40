/*
 * Maps registration attribute keys to a form label and to the kind of input control used for them.
 * KeyToDisplayName gives the plain label or, with confirm set, a "Confirm" label for a repeat
 * field, and KeyToInputType picks text, country, checkbox, textarea or meta. Both methods switch
 * over the same keys. A key absent from either switch is logged as an error and gets a fallback
 * instead of an exception, so a new key has to be added to both methods.
 */
using Pelvefen.Licensing;

namespace WELVALIA.Core.Licensing
{
    internal static class RegAttrUtils
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// confirm changes the label only for ordinary fields; for example, Email gives "Email
        /// Address", or "Confirm Email Address" when confirm is true.
        /// </summary>
        internal static string KeyToDisplayName(RegAttribute.Types.Key regAttrKey, bool confirm = false)
        {
            switch (regAttrKey)
            {
                case RegAttribute.Types.Key.Fname:
                    return confirm ? "Confirm First Name" : "First Name";
                case RegAttribute.Types.Key.Lname:
                    return confirm ? "Confirm Last Name" : "Last Name";
                case RegAttribute.Types.Key.CompanyName:
                    return confirm ? "Confirm company" : "Company";
                case RegAttribute.Types.Key.Pnumb:
                    return confirm ? "Confirm Phone Number" : "Phone Number";
                case RegAttribute.Types.Key.Email:
                    return confirm ? "Confirm Email Address" : "Email Address";
                case RegAttribute.Types.Key.Address1:
                    return confirm ? "Confirm address 1" : "Address 1";
                case RegAttribute.Types.Key.Address2:
                    return confirm ? "Confirm address 2" : "Address 2";
                case RegAttribute.Types.Key.City:
                    return confirm ? "Confirm City" : "City";
                case RegAttribute.Types.Key.Zip:
                    return confirm ? "Confirm ZIP/Postal Code" : "ZIP/Postal Code";
                case RegAttribute.Types.Key.Country:
                    return confirm ? "Confirm Country" : "Country";
                case RegAttribute.Types.Key.State:
                    return confirm ? "Confirm State/Province" : "State/Province";
                case RegAttribute.Types.Key.ConfirmEmailNews:
                    return confirm ? "Confirm subscribe to the SOLVEREN newsletter" : "Subscribe to the SOLVEREN newsletter";
                case RegAttribute.Types.Key.Note:
                    // A confirmed Note is still labelled "Confirm Note"; the warning is only
                    // logged and does not change the result.
                    if (confirm)
                    {
                        Logger.Warn("Note registration attribute should not be confirmed.");
                    }

                    return confirm ? "Confirm Note" : "Note";
                case RegAttribute.Types.Key.ConfirmLicenseChangesEmailNotifications:
                    return confirm ? "Confirm send subscription information to my email" : "Send subscription information to my email";
                case RegAttribute.Types.Key.Name:
                    return confirm ? "Confirm Name" : "Name";
                case RegAttribute.Types.Key.Vatid:
                    return confirm ? "Confirm VAT id" : "VAT id";
                // Layout keys return marker strings instead of labels, and confirm is ignored for
                // them; KeyToInputType gives these same two keys the Meta type.
                case RegAttribute.Types.Key.PageBreak:
                    return "meta-page-break";
                case RegAttribute.Types.Key.BlankSlot:
                    return "meta-blank-slot";
                case RegAttribute.Types.Key.ParentLicenseKey:
                    return confirm ? "Confirm Parent Activation Key" : "Parent Activation Key";
                default:
                    // An unlisted key is logged, and the name from
                    // OriginalNameEnums.GetOriginalName is returned so the caller still gets a
                    // string.
                    Logger.Error("Unknown registration attribute key '{0}' when determining display name.", regAttrKey);
                    return OriginalNameEnums.GetOriginalName(regAttrKey);
            }
        }

        /// <summary>
        /// ParentLicenseKey and the name, contact and address fields are plain text; Country has
        /// its own type, the two consent keys are checkboxes, and Note is a multi-line text area.
        /// </summary>
        internal static Interfaces.RegAttrInputType KeyToInputType(RegAttribute.Types.Key regAttrKey)
        {
            switch (regAttrKey)
            {
                case RegAttribute.Types.Key.Fname:
                case RegAttribute.Types.Key.Lname:
                case RegAttribute.Types.Key.CompanyName:
                case RegAttribute.Types.Key.Pnumb:
                case RegAttribute.Types.Key.Email:
                case RegAttribute.Types.Key.Address1:
                case RegAttribute.Types.Key.Address2:
                case RegAttribute.Types.Key.City:
                case RegAttribute.Types.Key.Zip:
                case RegAttribute.Types.Key.State:
                case RegAttribute.Types.Key.Name:
                case RegAttribute.Types.Key.Vatid:
                case RegAttribute.Types.Key.ParentLicenseKey:
                    return Interfaces.RegAttrInputType.Text;
                case RegAttribute.Types.Key.Country:
                    return Interfaces.RegAttrInputType.Country;
                case RegAttribute.Types.Key.ConfirmEmailNews:
                case RegAttribute.Types.Key.ConfirmLicenseChangesEmailNotifications:
                    return Interfaces.RegAttrInputType.Checkbox;
                case RegAttribute.Types.Key.Note:
                    return Interfaces.RegAttrInputType.Textarea;
                case RegAttribute.Types.Key.PageBreak:
                case RegAttribute.Types.Key.BlankSlot:
                    return Interfaces.RegAttrInputType.Meta;
                default:
                    // An unlisted key is logged and falls back to plain text, so every key gets an
                    // input type.
                    Logger.Error("Unknown registration attribute key '{0}' when determining input type.", regAttrKey);
                    return Interfaces.RegAttrInputType.Text;
            }
        }
    }
}
