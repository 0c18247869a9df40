/*
 * Reads imported users one record at a time through out parameters.
 */
namespace WELVALIA.Core.Realms.Import
{
    interface IRealmImportParser
    {
        bool GetNext(out string user, out string phone, out string email, out string displayname);
    }
}
