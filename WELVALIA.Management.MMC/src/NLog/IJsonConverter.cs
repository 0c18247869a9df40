namespace NLog
{
    using System.Text;

    /// <summary>
    /// User defined Json value converter
    /// </summary>
    public interface IJsonConverter
    {
        /// <summary>
        /// Serializes a value to String
        /// </summary>
        /// <param name="value">Input value for JSON serialization</param>
        /// <param name="builder">Output destination</param>
        /// <returns>Serialized value as JSON</returns>
        bool SerializeObject(object value, StringBuilder builder);
    }
}
