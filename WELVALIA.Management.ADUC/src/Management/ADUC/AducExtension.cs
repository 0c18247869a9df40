using System.Linq;
using Microsoft.ManagementConsole;
using WELVALIA.Constants;
using WELVALIA.Management.ADUC.MultiUser;
using WELVALIA.Management.ADUC.SingleUser;
using WELVALIA.Management.ADUC.Tools;
using WELVALIA.Services.Connector;
using WELVALIA.Services.Connector.ConnectionConfig;
using WELVALIA.Utilities.Logging;

namespace WELVALIA.Management.ADUC
{
    /// <summary>
    /// What ADUC loads: extends the property sheet of directory users. ADUC hands the selected
    /// objects as DSOBJECTNAMES; one user gets the single-user page, several the multi-user page.
    /// </summary>
    [SnapInSettings("{6f1c2a4e-8d3b-4f57-9a0e-2c41b7d5e913}", DisplayName = Aduc.PropertySheetName, Description = "User pages of " + Aduc.PropertySheetName)]
    [ExtendsNodeType(UserNodeType)]
    public class AducExtension : PropertySheetExtension
    {
        /// <summary>
        /// ADUC's node type for user objects (the user class's schemaIDGUID).
        /// </summary>
        public const string UserNodeType = "{bf967aba-0de6-11d0-a285-00aa003049e2}";

        /// <summary>
        /// The clipboard format of the selection ADUC shares (CFSTR_DSOBJECTNAMES).
        /// </summary>
        public const string DsObjectNamesFormat = "DsObjectNames";

        private const string LogFileName = "Aduc";

        public AducExtension()
        {
            WelvaliaLoggingConfiguration.ConfigureApplicationLogging(LogFileName);
            Connector.SetDefaultConfig(ConfigCreator.CreateForManagementComponents(DefaultComponentTypes_ForCompatibility.ADUC, CompatibilityConstants.ADUC));
            SharedData.Add(new SharedDataItem(DsObjectNamesFormat));
        }

        protected override void OnAddPropertyPages(PropertyPageCollection propertyPageCollection)
        {
            var objects = BytesToStruct.ExtractADObjectsFromDSOBJECTNAMES(SharedData.GetItem(DsObjectNamesFormat).GetData());
            var users = new BackgroundUsersConversion(objects.Select(o => o.objectName).ToList());
            if (objects.Length == 1)
                propertyPageCollection.Add(new SingleUserPropertyPage(users));
            else
                propertyPageCollection.Add(new MultiUserPropertyPage(users));
        }
    }
}
