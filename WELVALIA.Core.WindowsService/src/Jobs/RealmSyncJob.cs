/*
 * Quartz job that synchronizes every realm whose sync is enabled and whose interval has elapsed.
 * Execute waits a random delay, then schedules SyncJob on a continuation and returns without
 * awaiting it. SyncJob guards itself with a static lock taken without waiting, collects the due
 * realms, runs RealmSync.Execute for each in turn, and writes an audit event with the added,
 * updated and deleted counts.
 */
using WELVALIA.Core.Realms;
using WELVALIA.Core.Realms.Storage;
using WELVALIA.Core.Storage;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Utilities.Realms;
using NLog;
using Quartz;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace WELVALIA.Core.WindowsService.Jobs
{
	public class RealmSyncJob : IJob
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		private static object syncLock = new object();

		/// <summary>
		/// Holds the storage, key and sync options captured during enumeration, which are used
		/// later to run the sync.
		/// </summary>
		private class SyncRealm
		{
			public IRealmStorage Storage { get; private set; }
			public RealmSyncOptions Options { get; private set; }
			public RealmKey Key { get; private set; }

			public SyncRealm( IRealmStorage storage, RealmKey key, RealmSyncOptions options )
			{
				Storage = storage;
				Options = options;
				Key = key;
			}
		}

		public async Task Execute(IJobExecutionContext context)
		{
			// Next(1, 12) yields 1 to 11, so delay is 10000 to 110000 ms; for 3 it is 30000 ms,
			// logged as 30 seconds.
			int delay = ( new Random() ).Next( 1, 12 ) * 10000;

			Logger.Trace( string.Format( "Realms synchronize job will started in {0} seconds", delay / 1000 ) );

			// Blocks the calling thread for the delay, then schedules SyncJob after a further
			// delay of the same length.
			System.Threading.Thread.Sleep( delay );

			Task.Delay( delay ).ContinueWith( (task) =>
			{
				this.SyncJob();
			} );
		}

		private void SyncJob()
		{
			// A timeout of 0 means that a run finding the lock held skips at once instead of
			// queuing behind it.
			if ( System.Threading.Monitor.TryEnter( syncLock, 0 ) )
			{
				try
				{
					Logger.Trace( "Realms synchronize job started" );

					var storageProvider = NinjectKernel.Get<IStorageProvider>();
					var licensing = NinjectKernel.Get<ILicensingService>();

					var storage = storageProvider.Get();

					var list = new List<SyncRealm>();

					int n = 0;

					Logger.Trace( "Enumerating..." );

					IRealmStorage realmStorage = storage.realmStorage;
					IEnumerable<WELVALIA.Core.Realms.Realm> realms = realmStorage.GetRealms(false);

					foreach ( var realm in realms )
					{
						++n;

						RealmSyncOptions options = realmStorage.GetSyncOptions( realm.Key );

						// Only realms whose sync type is Enabled are considered.
						if ( RealmSyncOptions.GetType( options ) == RealmSyncType.Enabled )
						{
							TimeSpan interval = TimeSpan.FromHours( options.SyncInterval );

							// SyncInterval counts hours. Example: an interval of 24 with a last
							// sync at 08:00 UTC yesterday makes the realm due after 08:00 UTC
							// today.
							if ( options.LastSync + interval < DateTime.UtcNow )
							{
								Logger.Trace( "Adding realm to sync: {0} (last sync: {1})", realm.Key.Text, RealmSyncOptions.LastSyncAsText( options.LastSync ) );

								list.Add( new SyncRealm( realmStorage, realm.Key, options ) );
							}
						}
					}

					Logger.Trace( "Realms found - total: {0}, to sync: {1}", n, list.Count );

					if ( list.Count > 0 )
					{
						n = 1;

						foreach ( SyncRealm item in list )
						{
							Logger.Trace( "Synchronizing realm no {0} ({1})", n++, item.Key.Text );

							SyncRealmDone done = RealmSync.Execute( storageProvider, item.Storage, item.Key, item.Options, licensing );

							Logger.Trace( "Synchronization for the realm \"{0}\" has been finished", item.Key.Text );

							Realm realm = realms.FirstOrDefault( (w) => w.Key.Id == item.Key.Id );

							if ( realm != null )
							{
								AuditLog.AuditEvent( AuditEvent.UpdateSyncRealm, item.Key.ToString(), EventLogEntryType.SuccessAudit, null, AuditReason.NoReason, string.Format( "Realm \"{0}\" synchronized: Added/Updated/Deleted users {1}/{2}/{3}", realm.Name, done.AddedCount, done.UpdatedCount, done.DeletedCount ), null );
							}
						}
					}
				}
				finally
				{
					System.Threading.Monitor.Exit( syncLock );
				}
			}
			else
			{
				Logger.Trace( "Realms sync job already runs, operation skiped" );
			}
		}
	}
}
