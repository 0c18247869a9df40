/*
 * Chainable setters for a report record: each writes fields on the given instance and returns that
 * same instance, so calls can be strung together after creating it.
 */
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities.Realms;

namespace WELVALIA.Core
{
  internal static class ReportEventDataExtensions
  {
    public static ReportEventDataSerializable AddUserAndRealm(this ReportEventDataSerializable reportEventData, string username, RealmKey realm)
    {
      reportEventData.user = username;
      reportEventData.realm = realm.Text;

      return reportEventData;
    }
    public static ReportEventDataSerializable AddRealm(this ReportEventDataSerializable reportEventData, RealmKey realm)
    {
      reportEventData.realm = realm.Text;

      return reportEventData;
    }
    public static ReportEventDataSerializable AddComponent(this ReportEventDataSerializable reportEventData, string componentType, string componentKey, string componentName)
    {
      reportEventData.component_type = componentType;
      // The display name comes from the component type catalog and is null for an unknown or null
      // type.
      reportEventData.component_type_name = ComponentTypesRepository.GetNameOrNull(componentType);
      reportEventData.component_key = componentKey;
      reportEventData.component_name = componentName;

      return reportEventData;
    }

  }
}
