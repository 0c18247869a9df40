/*
 * Plain data item for one schema property: its name, display name and preferred flag.
 */
namespace WELVALIA.Management.MMC.UI.ViewModels
{
    public class SchemaPropertyViewModel
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public bool Preferred { get; set; }
    }

}
