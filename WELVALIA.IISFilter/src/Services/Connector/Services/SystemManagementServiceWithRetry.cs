/*
 * Forwards directory-related queries to the ISystemManagementService behind the
 * AutoRetryableService base, each wrapped as a lambda for WithAllTheHelpICanGet. These cover
 * mobile-number schema properties, directory groups, user class properties, mapping object names
 * to sAMAccountNames, and cached-user invalidation. Results come back from the inner service
 * unchanged.
 */
using System.Collections.Generic;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;

namespace WELVALIA.Services.Connector.Services
{
    public class SystemManagementServiceWithRetry : AutoRetryableService<ISystemManagementService>, ISystemManagementService
    {
        public SystemManagementServiceWithRetry(ServiceCreator createServiceFunction) : base(createServiceFunction)
        {
        }

        public AllowedSchemaPropertyCollection GetAllowedSchemaPropertiesForMobileNumber()
        {
            return WithAllTheHelpICanGet(() => Service.GetAllowedSchemaPropertiesForMobileNumber());
        }

        public IList<ActiveDirectoryGroup> GetActiveDirectoryGroups()
        {
            return WithAllTheHelpICanGet(() => Service.GetActiveDirectoryGroups());
        }

        public IDictionary<string, string> GetUserClassProperties()
        {
            return WithAllTheHelpICanGet(() => Service.GetUserClassProperties());
        }

        public IList<string> ObjectNamesToSamAccountNames(IList<string> objectNames)
        {
            // The objectNames list is captured by reference rather than copied, and the returned
            // list comes from the inner service.
            return WithAllTheHelpICanGet(() => Service.ObjectNamesToSamAccountNames(objectNames));
        }

        public void InvalidateCachedUser(string username)
        {
            WithAllTheHelpICanGet(() => Service.InvalidateCachedUser(username));
        }
    }
}
