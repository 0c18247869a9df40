/*
 * Config for SharePoint: it names itself SharePoint, reports component type iis_sharepoint and
 * forwards both constructors to BaseEnvironmentConfig.
 */
using System;
using WELVALIA.Services.Interfaces.ApiDTOs;

namespace WELVALIA.IISFilter.Environment.SharePoint
{
    public class SharePointConfig : BaseEnvironmentConfig
    {
        public SharePointConfig(Version applicationVersion) : base(applicationVersion) { }

        public SharePointConfig(ComponentRegistration componentRegistration) : base(componentRegistration) { }

        public override String Name { get { return "SharePoint"; } }

        public override String ComponentType { get { return "iis_sharepoint"; } }
    }
}
