/*
 * Entity Framework entity classes for the stored tables, each mapped to its table by a [Table]
 * attribute and sharing an Int64 Id from BasicDataEntry. Index attributes define the database
 * indexes. Composite unique indexes group their columns by a shared index name and set each
 * column's position with Order.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Xml.Serialization;

using NLog;
using WELVALIA.Core;
using System.ComponentModel.DataAnnotations;
using System.Xml.Schema;
using System.Data.Entity.Infrastructure.Annotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Concurrent;
using Newtonsoft.Json;

namespace WELVALIA.Core.Storage
{
    /// <summary>
    /// Id is the key and the paging order used while copying between databases.
    /// </summary>
    public class BasicDataEntry
    {
        public Int64 Id { get; set; }

        /// <summary>
        /// This is used to fix time fields that were read from the older database.
        /// </summary>
        /// <param name="fixingFunc">function used to fix a DateTime</param>
        public virtual void FixDateTimeFromDb(Func<DateTime,DateTime> fixingFunc)
        {
            //keep this function empty unless time fields are used
        }
    }


    #region Users

    [Table("Users")]
    public class DbUserEntry : BasicDataEntry
    {
        public string Name { get; set; }

        /// <summary>
        /// Realm is the second column of the unique pair with NormalizedName, so the same
        /// normalized name may exist once per realm; Realm also has its own non-unique index.
        /// </summary>
        [MaxLength(255)]
        [Index]
        [Index("IX_Users_NormalizedName_Realm", IsUnique = true, Order = 2)]
        public string Realm { get; set; }

        [MaxLength(255)]
        [Required]
        [Index]
        [Index("IX_Users_NormalizedName_Realm", IsUnique = true, Order = 1)]
        public string NormalizedName { get; set; }

        /// <summary>
        /// Guid must be unique across all users, whatever their realm.
        /// </summary>
        [MaxLength(255)]
        [Required]
        [Index(IsUnique = true)]
        public string Guid { get; set; }

        public string Details { get; set; }
    }

    #endregion

    #region Components

    [Table("Components")]
    public class DbComponentEntry : BasicDataEntry
    {
        /// <summary>
        /// The pair of ComponentId and ComponentType is unique, so one id can repeat across
        /// different types.
        /// </summary>
        [MaxLength(255)]
        [Index]
        [Index("IX_Components_ComponentId_ComponentType", IsUnique = true, Order = 1)]
        public string ComponentId { get; set; }

        [MaxLength(64)]
        [Index]
        [Index("IX_Components_ComponentId_ComponentType", IsUnique = true, Order = 2)]
        public string ComponentType { get; set; }

        public string Details { get; set; }
    }

    #endregion

    #region HardTokens

    [Table("HardTokens")]
    public class DbHardTokenEntry : BasicDataEntry
    {
        [MaxLength(255)]
        [Index(IsUnique = true)]
        public string SerialNumber { get; set; }

        public string AssignedUserGuid { get; set; }

        public string Details { get; set; }
    }

    #endregion

    #region Mrks

    [Table("Mrks")]
    public class DbMrkEntry : BasicDataEntry
    {
        /// <summary>
        /// UserName, UserRealm, ComponentId and ComponentType form one unique index, so the same
        /// combination of the four values cannot be stored twice.
        /// </summary>
        [MaxLength(255)]
        [Index]
        [Index("IX_Mrks_Unique", IsUnique = true, Order = 1)]
        public string UserName { get; set; }

        [MaxLength(255)]
        [Index]
        [Index("IX_Mrks_Unique", IsUnique = true, Order = 2)]
        public string UserRealm { get; set; }

        [MaxLength(255)]
        [Index("IX_Mrks_Unique", IsUnique = true, Order = 3)]
        public string ComponentId { get; set; }

        [MaxLength(64)]
        [Index("IX_Mrks_Unique", IsUnique = true, Order = 4)]
        public string ComponentType { get; set; }

        public string Details { get; set; }
    }
    #endregion
}
