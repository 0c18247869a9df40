/*
 * Keeps every hard token in memory, keyed by serial number, in front of another IHardTokenStorage.
 * Reads are served from the dictionary, and writes go to the underlying storage first and then to
 * the dictionary. The lock is static, so it is shared by all instances. If loading or a cache
 * update fails, UnloadCache sets _forceUseUnderlyingStorage and drops the dictionary, and from
 * then on every method passes straight through. With useCopy, tokens are deep-cloned on the way in
 * and out, so callers never hold the cached objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Force.DeepCloner;
using WELVALIA.Core.HardTokens;
using NLog;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Utilities.Collections;
using WELVALIA.Core.Authentication;
using WELVALIA.Core.Authentication.Otp;

namespace WELVALIA.Core.HardTokens.Storage
{
    public class PermanentCachingHardTokenStorage : PermanentCachingBase, IHardTokenStorage
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IHardTokenStorage _underlyingStorage;
        /// <summary>
        /// Keyed by SerialNumber. UnloadCache sets it to null, so it may only be touched while
        /// _forceUseUnderlyingStorage is false.
        /// </summary>
        private Dictionary<string, HardTokenData> _hardTokens = new Dictionary<string, HardTokenData>();
        private static readonly ReaderWriterLockSlim _rwLockHardTokens = new ReaderWriterLockSlim();

        /// <summary>
        /// The cache is filled in the constructor, so the underlying storage must be ready when the
        /// object is built.
        /// </summary>
        public PermanentCachingHardTokenStorage(IHardTokenStorage underlyingStorage)
        {
            Logger.Debug("PermanentCachingHardTokenStorage instantiated");
            this._underlyingStorage = underlyingStorage;
            LoadHardTokens();
        }

        /// <summary>
        ///     Unloads/Disables the cache and causes all cache calls to be passed through to the
        ///     underlying <see cref="IHardTokenStorage" />.
        /// </summary>
        private void UnloadCache()
        {
            WithWriteLock(_rwLockHardTokens, () =>
            {
                _forceUseUnderlyingStorage = true;
                // Every public method checks _forceUseUnderlyingStorage before touching this
                // field, so the null is never dereferenced through those paths.
                _hardTokens = null; // garbage collector should cleanup if anything else is referencing it too
            });
            Logger.Error("Error occured in PermanentCachingStorage, using DB connection only (HardTokenStorage)");
        }

        /// <summary>
        /// Copies all tokens from the underlying storage under the write lock. Two tokens with the
        /// same serial make Dictionary.Add throw. That failure, or a count mismatch, is logged, and
        /// the cache is unloaded once the lock has been released.
        /// </summary>
        private void LoadHardTokens()
        {
            bool unloadCache = false;

            WithWriteLock(_rwLockHardTokens, () =>
            {
                try
                {
                    var hardTokens = _underlyingStorage.GetHardTokens();

                    foreach (var hardToken in hardTokens)
                    {
                        _hardTokens.Add(hardToken.SerialNumber, hardToken);
                    }

                    // Check that all were succesfully added
                    if (_hardTokens.Count != hardTokens.Count)
                    {
                        throw new Exception("Cache LoadHardTokens not succesfull");
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Error occured, turning off cache, " + GetCaller() + ".");
                    unloadCache = true;
                }
            });

            if (unloadCache)
            {
                UnloadCache();
            }
        }

        #region IHardTokenStorage implementation

        /// <summary>
        /// Duplicates are found by scanning cached serial numbers. The underlying write happens
        /// before the cache insert, so if it throws, the exception reaches the caller and the cache
        /// is left unchanged. If only the insert fails, the token is already stored, and the cache
        /// is switched off so reads come from the underlying storage.
        /// </summary>
        public void CreateHardToken(HardTokenData hardTokenData)
        {
            if (!_forceUseUnderlyingStorage)
            {
                var unloadCache = false;
                // A clone is cached, so the caller's object can change later without altering the
                // cache.
                hardTokenData = useCopy && hardTokenData != null ? hardTokenData.DeepClone() : hardTokenData;
                WithWriteLock(_rwLockHardTokens, () =>
                {
                    // Check it already exists
                    if (_hardTokens.Values.Any(ht => ht.SerialNumber.Equals(hardTokenData.SerialNumber)))
                    {
                        throw WelvaliaHardTokenAlreadyExistsException.Construct(hardTokenData.SerialNumber);
                    }

                    // Create in underlying storage
                    _underlyingStorage.CreateHardToken(hardTokenData);
                    try
                    {
                        // Add new
                        _hardTokens.Add(hardTokenData.SerialNumber, hardTokenData);                         
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Error occured, turning off cache, " + GetCaller() + ".");
                        unloadCache = true;
                    }
                });

                if (unloadCache)
                {
                    // Unload cache and make pass through calls to underlying storage
                    UnloadCache();
                }
            }
            else
            {
                _underlyingStorage.CreateHardToken(hardTokenData);
            }
        }

        /// <summary>
        /// An unknown serial throws WelvaliaHardTokenNotFoundException without calling the
        /// underlying storage. Otherwise the underlying delete runs first and the cache entry is
        /// removed after it.
        /// </summary>
        public void DeleteHardToken(string hardTokenSerialNumber)
        {
            if (!_forceUseUnderlyingStorage)
            {
                var unloadCache = false;

                WithWriteLock(_rwLockHardTokens, () =>
                {
                    HardTokenData hardToken;
                    if (!_hardTokens.TryGetValue(hardTokenSerialNumber, out hardToken))
                    {
                        throw new WelvaliaHardTokenNotFoundException(
                            string.Format("HardToken with serial number '{0}' was not found", hardTokenSerialNumber));
                    }

                    // Delete in underlying storage
                    _underlyingStorage.DeleteHardToken(hardTokenSerialNumber);
                    try
                    {
                        // Remove
                        _hardTokens.Remove(hardTokenSerialNumber);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Error occured, turning off cache, " + GetCaller() + ".");
                        unloadCache = true;
                    }

                });

                if (unloadCache)
                {
                    // Unload cache and make pass through calls to underlying storage
                    UnloadCache();
                }
            }
            else
            {
                _underlyingStorage.DeleteHardToken(hardTokenSerialNumber);
            }
        }

        /// <summary>
        /// Available means AssignedUserGuid is null or empty. Any exception inside the read turns
        /// the cache off, and control falls through to the underlying query below.
        /// </summary>
        public IList<HardTokenData> GetAvailableHardTokens()
        {
            if (!_forceUseUnderlyingStorage)
            {
                try
                {
                    return WithReadLock(_rwLockHardTokens, () =>
                    {
                        var _hardTokensWithoutUser = _hardTokens.Values.Where(w => string.IsNullOrEmpty(w.AssignedUserGuid));

                        return useCopy ? _hardTokensWithoutUser.ToList().DeepClone()
                                        : _hardTokensWithoutUser.ToList();
                    });
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Error occured, turning off cache, " + GetCaller() + ".");
                    this.UnloadCache();
                }
            }

            // If cache is forced to be unloaded
            return _underlyingStorage.GetAvailableHardTokens();
        }

        /// <summary>
        /// An unknown serial is only logged at Debug level; null is passed to Option.Create instead
        /// of throwing.
        /// </summary>
        public Option<HardTokenData> GetHardToken(string hardTokenSerialNumber)
        {
            if (!_forceUseUnderlyingStorage)
            {
                return WithReadLock(_rwLockHardTokens, () =>
                {
                    HardTokenData hardToken;
                    if (!_hardTokens.TryGetValue(hardTokenSerialNumber, out hardToken))
                    {
                        Logger.Debug("Hard token with serial number '{0}' could not be loaded", hardTokenSerialNumber);
                    }
                    return Option.Create(useCopy && hardToken != null ? hardToken.DeepClone() : hardToken);
                });
            }

            // If cache is forced to be unloaded
            return _underlyingStorage.GetHardToken(hardTokenSerialNumber);
        }

        public IList<HardTokenData> GetHardTokens()
        {
            if (!_forceUseUnderlyingStorage)
            {
                return WithReadLock(_rwLockHardTokens, () =>
                    useCopy ? _hardTokens.Values.ToList().DeepClone() :  _hardTokens.Values.ToList());
            }

            // If cache is forced to be unloaded
            return _underlyingStorage.GetHardTokens();
        }

        /// <summary>
        /// Fails with WelvaliaHardTokenNotFoundException when the serial is not cached. Otherwise
        /// the underlying update runs first and the cache entry is then replaced; a failure in that
        /// last step unloads the cache.
        /// </summary>
        public void UpdateHardToken(HardTokenData hardTokenData)
        {
            if (!_forceUseUnderlyingStorage)
            {
                if (!_hardTokens.ContainsKey(hardTokenData.SerialNumber))
                {
                    throw WelvaliaHardTokenNotFoundException.Construct(hardTokenData.SerialNumber);
                }
                var unloadCache = false;
                hardTokenData = useCopy && hardTokenData != null ? hardTokenData.DeepClone() : hardTokenData;
                WithWriteLock(_rwLockHardTokens, () =>
                {
                    // Update in underlying storage
                    _underlyingStorage.UpdateHardToken(hardTokenData);
                    try
                    {
                        // Update
                        _hardTokens[hardTokenData.SerialNumber] = hardTokenData;
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Error occured, turning off cache, " + GetCaller() + ".");
                        unloadCache = true;
                    }
                });
                if (unloadCache)
                {
                    // Unload cache and make pass through calls to underlying storage
                    UnloadCache();
                }
            }
            else
            {
                _underlyingStorage.UpdateHardToken(hardTokenData);
            }
        }

        #endregion
    }
}
