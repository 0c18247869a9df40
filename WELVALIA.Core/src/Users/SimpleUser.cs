/*
 * Lightweight user record with name, Guid and realm text.
 */
namespace WELVALIA.Core.Users
{
    public class SimpleUser
    {
        public string Name { get; set; }
        public string Guid { get; set; }
        public string Realm { get; set; }
    }
}
