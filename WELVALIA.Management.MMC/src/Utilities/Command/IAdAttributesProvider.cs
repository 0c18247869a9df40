/*
 * Single lookup from a string key to a string value; the member's name states that the value may
 * be null.
 */
namespace WELVALIA.Utilities.Command {
    public interface IAdAttributesProvider {
        string GetValueOrNull(string key);
    }
}
