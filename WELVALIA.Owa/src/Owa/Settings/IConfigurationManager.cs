/*
 * Contract that returns one application setting, looked up by its name.
 */
namespace WELVALIA.Owa.Settings
{
    public interface IConfigurationManager
    {
        string GetAppSetting(string name);
    }
}
