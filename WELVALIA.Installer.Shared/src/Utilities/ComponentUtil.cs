/*
 * Translates installer feature names into component objects taken from the factory that is passed
 * in. The result keeps the order of the input list. Each entry is handled on its own, so a
 * repeated feature name gives a repeated component. A null list throws.
 */
using System.Collections.Generic;
using WELVALIA.Installer.Shared.Components;

namespace WELVALIA.Installer.Shared.Utilities
{
    public class ComponentUtil
    {
        public static List<IInstallableComponent> FeaturesToComponents(InstallableComponentFactory installableComponentFactory, List<string> features)
        {
            List<IInstallableComponent> comps = new List<IInstallableComponent>();
            // An empty feature list gives an empty component list. A null entry matches no case,
            // and its switch falls through without error.
            foreach (string feature in features)
            {
                // The match is exact and case-sensitive. Any name not listed here, such as
                // "core_service", is skipped without logging, so a misspelled feature silently
                // adds no component.
                switch (feature)
                {
                    case "Core_Service":
                        comps.Add(installableComponentFactory.AuthenticationServer);
                        break;
                    case "Reports_Elasticsearch":
                        comps.Add(installableComponentFactory.Elasticsearch);
                        break;
                    case "Management_Tools":
                        comps.Add(installableComponentFactory.ManagementTools);
                        break;
                    case "Win_Credential_Provider":
                        comps.Add(installableComponentFactory.WindowsLocal);
                        break;

                    case "Credential_Provider":
                        comps.Add(installableComponentFactory.CredentialProvider);
                        break;
                    case "Radius_Server":
                        comps.Add(installableComponentFactory.RadiusServer);
                        break;
                    case "Web_Exchange":
                        comps.Add(installableComponentFactory.Exchange);
                        break;
                    case "Web_SharePoint":
                        comps.Add(installableComponentFactory.Sharepoint);
                        break;
                    case "Web_RemoteDesktop":
                        comps.Add(installableComponentFactory.RemoteDesktopWeb);
                        break;
                    case "Web_Dynamics":
                        comps.Add(installableComponentFactory.Dynamics);
                        break;
                    case "Web_RemoteAccess":
                        comps.Add(installableComponentFactory.RemoteWebAccess);
                        break;
                    // ADFS components
                    case "ADFS3":
                        comps.Add(installableComponentFactory.ADFS3);
                        break;
                    case "Identity_Provider_Connector":
                        comps.Add(installableComponentFactory.IdentityProviderConnector);
                        break;
                }
            }
            return comps;
        }
    }
}
