/*
 * Input kinds for registration attributes, with fixed numbers zero through four.
 */
namespace WELVALIA.Core.Licensing.Interfaces
{
    public enum RegAttrInputType
    {
        Text = 0,
        Textarea = 1,
        Checkbox = 2,
        Country = 3,
        Meta = 4
    }
}
