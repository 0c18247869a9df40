/*
 * Copies every table except DbInfo from one storage to another, table by table in enum order, and
 * can first check that the target holds no rows. Each table's CLR type is found by reflection
 * through the ContextAndLockObject property named after the ContextForEntity value. Rows pass
 * through the source's time normalization and a caller-supplied fixEntity, then are added to the
 * target in batches.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Reflection;

using NLog;

namespace WELVALIA.Core.Storage
{
	public static class Copying_Database
	{
		private static Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Rows per page: with 2500 source rows the loop runs with skip 0, 1000 and 2000, saving
		/// the target after each page.
		/// </summary>
		private const int migrationBulkSize = 1000;

		/// <summary>
		/// Throws on the first table that has rows; the tables checked before it are not changed.
		/// </summary>
		public static void CheckEmpty(StorageWrapper to)
		{
			foreach (ContextForEntity entity in Enum.GetValues(typeof(ContextForEntity)))
			{
				if (entity == ContextForEntity.DbInfo)
				{
					continue; // this table is handled separately
				}

				Logger.Debug("Checking if {0} is empty", entity);

				// GenericTypeArguments of DbSet<T> gives T; a ContextForEntity value with no
				// matching property makes GetProperty return null, and this line then throws.
				Type entityType = typeof(ContextAndLockObject).GetProperty(entity.ToString()).PropertyType.GenericTypeArguments.FirstOrDefault();

				using (ContextAndLockObject toContextAndLockObject = to.GetDbContext(entity, StorageAccessType.Write))
				{
					int found = (toContextAndLockObject.GetDbContext().Set(entityType) as System.Linq.IQueryable<object>).Count();
					Logger.Trace("Count: {0}", found);

					if (found > 0)
					{
						Logger.Error("Target database is not empty - found records for entity {0}", entity);
						throw new Exception("Target database is not empty");
					}
				}
			}
		}

		public static void Copy(StorageWrapper from, StorageWrapper to, bool removeDataIfNeeded, Func<object,object> fixEntity)
		{
			foreach (ContextForEntity entity in Enum.GetValues(typeof(ContextForEntity)))
			{
				if (entity == ContextForEntity.DbInfo)
				{
					continue; // this table is handled separately
				}

				Logger.Debug("Migration for {0}: started at: {1}", entity, DateTime.Now.TimeOfDay);

				Type entityType = typeof(ContextAndLockObject).GetProperty(entity.ToString()).PropertyType.GenericTypeArguments.FirstOrDefault();
				// The table name comes from the entity's [Table] attribute and is used in the
				// DELETE statement below.
				string tableName = ((TableAttribute)entityType.GetCustomAttribute(typeof(TableAttribute))).Name;

				//clear tables that should not normally contain any data as a first step
				if (removeDataIfNeeded)
				{
					using (ContextAndLockObject toWriteContextAndLockObject = to.GetDbContext(entity, StorageAccessType.Write))
					{
						toWriteContextAndLockObject.GetDbContext().Database.ExecuteSqlCommand("DELETE from " + tableName);
					}
				}

				using (ContextAndLockObject fromWriteContextAndLockObject = from.GetDbContext(entity, StorageAccessType.Write)) //write to lock the old database for any writes
				using (ContextAndLockObject toWriteContextAndLockObject = to.GetDbContext(entity, StorageAccessType.Write))
				{
					IDbContext fromContext = fromWriteContextAndLockObject.GetDbContext();
					IDbContext toContext = toWriteContextAndLockObject.GetDbContext();

					IQueryable<BasicDataEntry> set = (fromContext.Set(entityType) as IQueryable<BasicDataEntry>);


					System.Data.Entity.DbSet targetSet = toContext.Set(entityType);

					// count is read once before paging; ordering by Id keeps the Skip/Take pages
					// stable, so no row is read twice or missed.
					for (int count = set.Count(), skip = 0; skip < count; skip += migrationBulkSize)
					{
						// Each page is materialized and each row's times are normalized through
						// the source instance; the object fixEntity returns is what gets added.
						targetSet.AddRange(set.OrderBy(s => s.Id).Skip(skip).Take(migrationBulkSize).AsEnumerable().Select(e => FixDateTimeFromDb(e, fromWriteContextAndLockObject.FixDateTimeFromDb)).Select(fixEntity));

						toContext.SaveChanges();
					}
				}

				Logger.Debug("Migration for {0}: finished at: {1}", entity, DateTime.Now.TimeOfDay);
			}

			Logger.Debug("Finishing migration at: {0}", DateTime.Now.TimeOfDay);
		}

		/// <summary>
		/// Objects that are not BasicDataEntry come back unchanged; the fix changes the entity in
		/// place and returns the same object.
		/// </summary>
		private static object FixDateTimeFromDb(object entity, Func<DateTime, DateTime> fixingFunc)
		{
			BasicDataEntry asBasic = entity as BasicDataEntry;

			if (asBasic != null)
			{
				asBasic.FixDateTimeFromDb(fixingFunc);
			}

			return entity;
		}
	}
}
