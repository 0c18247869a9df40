/*
 * Holds the fixed catalog of component types. Each entry is a ComponentTypeInfo with a key, a
 * display name and flags saying how it may be listed, configured, registered, whitelisted and used
 * with FIDO. Get builds a new list of thirteen entries on every call, so a caller may change the
 * list or its items without affecting later calls. GetNameOrNull maps a key to its display name by
 * rebuilding that list and searching it.
 */
using System.Collections.Generic;
using WELVALIA.Services.Interfaces.ApiDTOs;
using System.Linq;

namespace WELVALIA.Core
{
  public static class ComponentTypesRepository
  {
    /// <summary>
    /// Shared by the only two entries with HasSolutions set, tying both to the same solution type.
    /// </summary>
    private const string SolutionTypeKey_Exchange = "exchange";

    /// <summary>
    /// Each block below fills one descriptor and appends it, so list order is declaration order. A
    /// new type is added by appending another block with every flag set explicitly.
    /// </summary>
    public static List<ComponentTypeInfo> Get()
    {
      var t = new List<ComponentTypeInfo>();

      {
        // The first six entries, whose keys all start with iis_, are the only ones with
        // IsIisFilter set. Apart from key and name, the first two differ from the other four only
        // in also having solutions.
        var i = new ComponentTypeInfo();
        i.Key = "iis_owa";
        i.Name = "Outlook Web App";
        i.SupportsWhitelist = true;
        i.IsIisFilter = true;
        i.ShownInComponentLists = true;
        i.ShownInStatistics = true;
        i.HasMoreComponents = true;
        i.HasPreLoadedMrk = false;
        i.HasComponentSettings = true;
        i.HasLocalLoginSettings = false;
        i.CanBeRegistered = true;
        i.CanBeUnregistered = true;
        i.IsSystemComponent = false;
        i.SupportsFIDO = true;
        // FIDO_UseLocalOrigin is false wherever SupportsFIDO is set, except for windows_login.
        i.FIDO_UseLocalOrigin = false;

        i.HasSolutions = true;
        i.SolutionTypeKey = SolutionTypeKey_Exchange;

        t.Add(i);
      }

      {
        var i = new ComponentTypeInfo();
        i.Key = "iis_owa_ctrl_panel";
        i.Name = "Exchange Control Panel";
        i.SupportsWhitelist = true;
        i.IsIisFilter = true;
        i.ShownInComponentLists = true;
        i.ShownInStatistics = true;
        i.HasMoreComponents = true;
        i.HasPreLoadedMrk = false;
        i.HasComponentSettings = true;
        i.HasLocalLoginSettings = false;
        i.CanBeRegistered = true;
        i.CanBeUnregistered = true;
        i.IsSystemComponent = false;
        i.SupportsFIDO = true;
        i.FIDO_UseLocalOrigin = false;

        i.HasSolutions = true;
        i.SolutionTypeKey = SolutionTypeKey_Exchange;

        t.Add(i);
      }

      {
        var i = new ComponentTypeInfo();
        i.Key = "iis_sharepoint";
        i.Name = "SharePoint";
        i.SupportsWhitelist = true;
        i.IsIisFilter = true;
        i.ShownInComponentLists = true;
        i.ShownInStatistics = true;
        i.HasMoreComponents = true;
        i.HasPreLoadedMrk = false;
        i.HasComponentSettings = true;
        i.HasLocalLoginSettings = false;
        i.CanBeRegistered = true;
        i.CanBeUnregistered = true;
        i.IsSystemComponent = false;
        i.SupportsFIDO = true;
        i.FIDO_UseLocalOrigin = false;
        t.Add(i);
      }

      {
        var i = new ComponentTypeInfo();
        i.Key = "iis_rwa";
        i.Name = "Remote Web Access";
        i.SupportsWhitelist = true;
        i.IsIisFilter = true;
        i.ShownInComponentLists = true;
        i.ShownInStatistics = true;
        i.HasMoreComponents = true;
        i.HasPreLoadedMrk = false;
        i.HasComponentSettings = true;
        i.HasLocalLoginSettings = false;
        i.CanBeRegistered = true;
        i.CanBeUnregistered = true;
        i.IsSystemComponent = false;
        i.SupportsFIDO = true;
        i.FIDO_UseLocalOrigin = false;
        t.Add(i);
      }

      {
        var i = new ComponentTypeInfo();
        i.Key = "iis_dynamics";
        i.Name = "Dynamics CRM";
        i.SupportsWhitelist = true;
        i.IsIisFilter = true;
        i.ShownInComponentLists = true;
        i.ShownInStatistics = true;
        i.HasMoreComponents = true;
        i.HasPreLoadedMrk = false;
        i.HasComponentSettings = true;
        i.HasLocalLoginSettings = false;
        i.CanBeRegistered = true;
        i.CanBeUnregistered = true;
        i.IsSystemComponent = false;
        i.SupportsFIDO = true;
        i.FIDO_UseLocalOrigin = false;
        t.Add(i);
      }

      {
        var i = new ComponentTypeInfo();
        i.Key = "iis_rdweb";
        i.Name = "Remote Desktop Web Access";        
        i.SupportsWhitelist = true;
        i.IsIisFilter = true;
        i.ShownInComponentLists = true;
        i.ShownInStatistics = true;
        i.HasMoreComponents = true;
        i.HasPreLoadedMrk = false;
        i.HasComponentSettings = true;
        i.HasLocalLoginSettings = false;
        i.CanBeRegistered = true;
        i.CanBeUnregistered = true;
        i.IsSystemComponent = false;
        i.SupportsFIDO = true;
        i.FIDO_UseLocalOrigin = false;
        t.Add(i);
      }

      {
        var i = new ComponentTypeInfo();
        // windows_login is the only entry without whitelist support and the only one with
        // HasPreLoadedMrk, HasLocalLoginSettings and FIDO_UseLocalOrigin set.
        i.Key = "windows_login";
        i.Name = "Windows Login";
        i.SupportsWhitelist = false;
        i.IsIisFilter = false;
        i.ShownInComponentLists = true;
        i.ShownInStatistics = true;
        i.HasMoreComponents = true;
        i.HasPreLoadedMrk = true;
        i.HasComponentSettings = true;
        i.HasLocalLoginSettings = true;
        i.CanBeRegistered = true;
        i.CanBeUnregistered = true;
        i.IsSystemComponent = false;
        i.SupportsFIDO = true;
        i.FIDO_UseLocalOrigin = true;
        t.Add(i);
      }

      {
        var i = new ComponentTypeInfo();
        // rdp has the non-IIS defaults except that FIDO is not supported; custom at the end is set
        // up with exactly the same flags.
        i.Key = "rdp";
        i.Name = "RDP";
        i.SupportsWhitelist = true;
        i.IsIisFilter = false;
        i.ShownInComponentLists = true;
        i.ShownInStatistics = true;
        i.HasMoreComponents = true;
        i.HasPreLoadedMrk = false;
        i.HasComponentSettings = true;
        i.HasLocalLoginSettings = false;
        i.CanBeRegistered = true;
        i.CanBeUnregistered = true;
        i.IsSystemComponent = false;
        i.SupportsFIDO = false;
        i.FIDO_UseLocalOrigin = false;
        t.Add(i);
      }

      {
        var i = new ComponentTypeInfo();
        // radius and identity_provider_connector are hidden from component lists and have no
        // component settings, though both still count in statistics. They differ only in FIDO
        // support, which radius lacks.
        i.Key = "radius";
        i.Name = "RADIUS";
        i.SupportsWhitelist = true;
        i.IsIisFilter = false;
        i.ShownInComponentLists = false;
        i.ShownInStatistics = true;
        i.HasMoreComponents = true;
        i.HasPreLoadedMrk = false;
        i.HasComponentSettings = false;
        i.HasLocalLoginSettings = false;
        i.CanBeRegistered = true;
        i.CanBeUnregistered = true;
        i.IsSystemComponent = false;
        i.SupportsFIDO = false;
        i.FIDO_UseLocalOrigin = false;
        t.Add(i);
      }

      {
        var i = new ComponentTypeInfo();
        // adfs has the same flags as the IIS entries without solutions, apart from IsIisFilter.
        i.Key = "adfs";
        i.Name = "AD FS";
        i.SupportsWhitelist = true;
        i.IsIisFilter = false;
        i.ShownInComponentLists = true;
        i.ShownInStatistics = true;
        i.HasMoreComponents = true;
        i.HasPreLoadedMrk = false;
        i.HasComponentSettings = true;
        i.HasLocalLoginSettings = false;
        i.CanBeRegistered = true;
        i.CanBeUnregistered = true;
        i.IsSystemComponent = false;
        i.SupportsFIDO = true;
        i.FIDO_UseLocalOrigin = false;
        t.Add(i);
      }

      {
        var i = new ComponentTypeInfo();
        // webconsole is the only system component. It cannot be registered or unregistered, is
        // left out of statistics, has HasMoreComponents off, and is the only entry with a
        // Description_ForIpWhitelisting note.
        i.Key = "webconsole";
        i.Name = "Web Console";
        i.Description_ForIpWhitelisting = "applies also to Management Tools";
        i.SupportsWhitelist = true;
        i.IsIisFilter = false;
        i.ShownInComponentLists = true;
        i.ShownInStatistics = false;
        i.HasMoreComponents = false;
        i.HasPreLoadedMrk = false;
        i.HasComponentSettings = true;
        i.HasLocalLoginSettings = false;
        i.CanBeRegistered = false;
        i.CanBeUnregistered = false;
        i.IsSystemComponent = true;
        i.SupportsFIDO = true;
        i.FIDO_UseLocalOrigin = false;
        t.Add(i);
      }

      {
        var i = new ComponentTypeInfo();
        i.Key = "identity_provider_connector";
        i.Name = "Identity Provider Connector";
        i.SupportsWhitelist = true;
        i.IsIisFilter = false;
        i.ShownInComponentLists = false;
        i.ShownInStatistics = true;
        i.HasMoreComponents = true;
        i.HasPreLoadedMrk = false;
        i.HasComponentSettings = false;
        i.HasLocalLoginSettings = false;
        i.CanBeRegistered = true;
        i.CanBeUnregistered = true;
        i.IsSystemComponent = false;
        i.SupportsFIDO = true;
        i.FIDO_UseLocalOrigin = false;
        t.Add(i);
      }

      {
        var i = new ComponentTypeInfo();
        i.Key = "custom";
        i.Name = "Custom";
        i.SupportsWhitelist = true;
        i.IsIisFilter = false;
        i.ShownInComponentLists = true;
        i.ShownInStatistics = true;
        i.HasMoreComponents = true;
        i.HasPreLoadedMrk = false;
        i.HasComponentSettings = true;
        i.HasLocalLoginSettings = false;
        i.CanBeRegistered = true;
        i.CanBeUnregistered = true;
        i.IsSystemComponent = false;
        i.SupportsFIDO = false;
        i.FIDO_UseLocalOrigin = false;
        t.Add(i);
      }

      return t;
    }

    /// <summary>
    /// Returns the display name for a key, or null when componentType is null or matches no entry.
    /// SingleOrDefault would throw if two entries shared a key, which the distinct keys above
    /// avoid.
    /// </summary>
    public static string GetNameOrNull(string componentType)
    {
      // Each call rebuilds all thirteen descriptors, so a lookup inside a loop repeats that work.
      ComponentTypeInfo t = Get().SingleOrDefault(x => x.Key == componentType);

			if (t != null)
			{
				return t.Name;
			}

      return null;
    }
}
}
