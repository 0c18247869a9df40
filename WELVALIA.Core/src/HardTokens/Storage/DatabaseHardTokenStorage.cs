/*
 * Stores hard token records in a database table, opening one context per call from the storage
 * wrapper: Read access for the three getters and Write access for create, update and delete. Each
 * row keeps the whole HardTokenData as JSON in Details, with SerialNumber and AssignedUserGuid
 * copied into their own columns for querying. Readers deserialize Details and pass every record
 * through Pre27TimeHelper.FixTimes before returning it. Writers serialize the record again, so the
 * columns and the JSON are always written together.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WELVALIA.Core.Storage;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Utilities.Collections;
using Newtonsoft.Json;
using NLog;

namespace WELVALIA.Core.HardTokens.Storage {
    public class DatabaseHardTokenStorage : IHardTokenStorage {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Set once in the constructor; every method gets its context from it.
        /// </summary>
        private IStorageWrapper _storageWrapper;

        public DatabaseHardTokenStorage( IStorageWrapper storageWrapper ) {
            Logger.Debug( "DatabaseHardTokenStorage instantiated" );
            this._storageWrapper = storageWrapper;
        }

        public Option<HardTokenData> GetHardToken( string hardTokenSerialNumber ) {
            Logger.Debug( "Getting hard token with serial number '{0}'", hardTokenSerialNumber );
            
            HardTokenData data = null;
            DbHardTokenEntry entry = null;

            using ( var cookie = this._storageWrapper.GetDbContext( ContextForEntity.HardTokens, StorageAccessType.Read ) ) {
                // The context is disposed right after this query, so later steps use only the
                // entity's Details string. FirstOrDefault takes one row even if several share the
                // serial number.
                entry = ( from ht in cookie.HardTokens where ht.SerialNumber.Equals( hardTokenSerialNumber ) select ht ).FirstOrDefault();                
            }
            // When no row matches, data stays null and is handed to Option.Create as is.
            if( entry != null ) {
                data = JsonConvert.DeserializeObject<HardTokenData>( entry.Details );
                Pre27TimeHelper.FixTimes( data );
            } else {
                Logger.Debug( "Hard token with serial number '{0}' could not be loaded", hardTokenSerialNumber );
            }
            return Option.Create(data);
        }

        public IList<HardTokenData> GetHardTokens() {
            Logger.Debug( "Getting all hard tokens." );

            List<DbHardTokenEntry> entries = new List<DbHardTokenEntry>();
            using( var context = this._storageWrapper.GetDbContext( ContextForEntity.HardTokens, StorageAccessType.Read ) ) {
                // All rows are loaded into memory before the context closes; deserialization then
                // runs with no context open.
                entries = context.HardTokens.ToList();
            }
            var hardTokensData = new ConcurrentDictionary<string, HardTokenData>();
            // Rows are deserialized in parallel, so a ConcurrentDictionary collects the results.
            // TryAdd keys by the SerialNumber inside the JSON, so if two rows carry the same one,
            // only one survives and which one depends on thread timing.
            Parallel.ForEach( entries, ( DbHardTokenEntry entry ) => {
                                           HardTokenData htEntry = JsonConvert.DeserializeObject<HardTokenData>( entry.Details );

                                           Pre27TimeHelper.FixTimes( htEntry );

                                           hardTokensData.TryAdd( htEntry.SerialNumber, htEntry );
                                       } );

            if( hardTokensData.Count == 0 ) {
                Logger.Debug( "No hard token data; returning empty collection." );
            }
            // The parallel loop fills the dictionary in no set order, so sorting by serial number
            // gives callers a stable order; with no rows the result is an empty list.
            return hardTokensData.Values.OrderBy( o => o.SerialNumber ).ToList();
        }

        public IList<HardTokenData> GetAvailableHardTokens() {
            Logger.Debug( "Getting all available hard tokens." );

            List<DbHardTokenEntry> entries = new List<DbHardTokenEntry>();
            using( var context = this._storageWrapper.GetDbContext( ContextForEntity.HardTokens, StorageAccessType.Read ) ) {
                // A token counts as available when its AssignedUserGuid column is null or empty;
                // the filter reads the column, not the JSON, which is why writers keep both in
                // step.
                entries = context.HardTokens.Where( w => string.IsNullOrEmpty( w.AssignedUserGuid ) ).ToList();
            }

            var hardTokensData = new ConcurrentDictionary<string, HardTokenData>();
            Parallel.ForEach( entries, ( DbHardTokenEntry entry ) => {
                                           HardTokenData htEntry = JsonConvert.DeserializeObject<HardTokenData>( entry.Details );

                                           Pre27TimeHelper.FixTimes( htEntry );

                                           hardTokensData.TryAdd( htEntry.SerialNumber, htEntry );
                                       } );

            return hardTokensData.Values.OrderBy( o => o.SerialNumber ).ToList();
        }

        public void CreateHardToken( HardTokenData hardTokenData ) {
            Logger.Debug( "Creating hard token with serial number '{0}'", hardTokenData.SerialNumber );

            // Checked before any context is opened, so an empty serial number never reaches the
            // database.
            if( String.IsNullOrEmpty( hardTokenData.SerialNumber ) ) {
                throw new ArgumentException( "Hard token ID must be set", "hardTokenData" );
            }

            using ( var ctx = this._storageWrapper.GetDbContext( ContextForEntity.HardTokens, StorageAccessType.Write ) ) {
                // The existence check and the insert share one Write context; an existing serial
                // number ends the call with the already-exists exception and nothing is added.
                bool hardTokenExists = ( from ht in ctx.HardTokens where ht.SerialNumber.Equals( hardTokenData.SerialNumber ) select ht ).Any();

                if( hardTokenExists ) {
                    throw WelvaliaHardTokenAlreadyExistsException.Construct(hardTokenData.SerialNumber);
                }

                DbHardTokenEntry entity = new DbHardTokenEntry() {
                    SerialNumber = hardTokenData.SerialNumber,
                    AssignedUserGuid = hardTokenData.AssignedUserGuid,
                    Details = JsonConvert.SerializeObject( hardTokenData ),
                };

                ctx.HardTokens.Add( entity );
                ctx.SaveChanges();
            }
        }

        public void UpdateHardToken( HardTokenData hardTokenData ) {
            Logger.Debug( "Updating hard token with serial number '{0}'", hardTokenData.SerialNumber );

            if( String.IsNullOrEmpty( hardTokenData.SerialNumber ) ) {
                throw new ArgumentException( "Hard token ID must be set", "hardTokenData" );
            }

            using ( var ctx = this._storageWrapper.GetDbContext( ContextForEntity.HardTokens, StorageAccessType.Write ) ) {
                // Only Details and AssignedUserGuid are rewritten below and SerialNumber stays as
                // matched, so an update cannot rename a token.
                DbHardTokenEntry entity = ( from ht in ctx.HardTokens where ht.SerialNumber.Equals( hardTokenData.SerialNumber ) select ht ).FirstOrDefault();
                
                if( entity == null ) {
                    throw WelvaliaHardTokenNotFoundException.Construct(hardTokenData.SerialNumber);
                }

                entity.Details = JsonConvert.SerializeObject( hardTokenData );
                // Keeps the column in step with the JSON so GetAvailableHardTokens sees assignment
                // changes.
                entity.AssignedUserGuid = hardTokenData.AssignedUserGuid;
                ctx.SaveChanges();
            }
        }

        public void DeleteHardToken( string hardTokenSerialNumber ) {
            Logger.Debug( "Deleting hard token with serial number '{0}'", hardTokenSerialNumber );

            using ( var ctx = this._storageWrapper.GetDbContext( ContextForEntity.HardTokens, StorageAccessType.Write ) ) {
                // SingleOrDefault throws InvalidOperationException if more than one row has this
                // serial number, rather than deleting one of them.
                DbHardTokenEntry entity = ( from ht in ctx.HardTokens where ht.SerialNumber.Equals( hardTokenSerialNumber ) select ht ).SingleOrDefault();

                if( entity == null ) {
                    throw new WelvaliaHardTokenNotFoundException( String.Format( "HardToken with serial number '{0}' was not found", hardTokenSerialNumber ) );
                }

                ctx.HardTokens.Remove( entity );
                ctx.SaveChanges();
            }
        }
    }
}
