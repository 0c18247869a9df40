/*
 * Caches the component registration returned by the server and hands the same object to every
 * caller. It loads the registration on first use or, when alwaysTryReload is set, on every call. A
 * single lock serializes loads, so concurrent callers never start parallel registrations.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebControls;
using System;
using System.Collections.Generic;
using WELVALIA.ExternalComponentCommon.OllSharePoint;
using Microsoft.ApplicationServer.Claims;
using WELVALIA.Utilities.Logging;
using Microsoft.SharePoint.IdentityModel;
using System.ServiceModel.Web;
using System.Web;
using System.ServiceModel;
using WELVALIA.Services.External;
using System.Security.Claims;

namespace WELVALIA.ExternalComponentCommon.TFA
{
    public class ComponentRegistrationGetter_External : IComponentRegistrationGetter
    {
        private Services.Interfaces.ApiDTOs.ComponentRegistration loadedComponentRegistration;
        private object loadedComponentRegistrationLock = new object();

        private bool alwaysTryReload;

        public ComponentRegistrationGetter_External(bool alwaysTryReload)
        {
            this.alwaysTryReload = alwaysTryReload;
        }

        public Services.Interfaces.ApiDTOs.ComponentRegistration GetComponentRegistration(string componentType, Dictionary<string, string> additionalParams)
        {
            lock (loadedComponentRegistrationLock)
            {
                // The cached Version goes out as getSettingsOnlyAfterVersion, which is null on
                // first load. A null reply leaves the cache unchanged, so until one load succeeds
                // this method returns null.
                if (loadedComponentRegistration == null || alwaysTryReload)
                {
                    // canBeComponentStartup is false here, so these loads never consume the
                    // startup flag in ComponentRegistrationHelper.
                    var componentRegistration = ThreadHelper.InOtherThread(() => Services.Connector.ComponentRegistrationHelper.RegisterComponent(
                        componentType, additionalParams, false, loadedComponentRegistration?.Version));

                    if (componentRegistration != null)
                    {
                        loadedComponentRegistration = componentRegistration;
                    }
                }
                return loadedComponentRegistration;
            }
        }
    }
}
