/*
 * Maps the Servers table: a unique Name of up to 255 characters plus Details text.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace WELVALIA.Core.Storage
{
    [Table("Servers")]
    public class ServerEntry : BasicDataEntry
    {
        [MaxLength(255)]
        [Index(IsUnique = true)]
        public string Name { get; set; }

        public string Details { get; set; }
    }
}
