/*
 * Holds pending registration and login options in memory, each stamped with its UTC insertion time
 * and keyed by byte-array content. A read removes the entry and rejects it when it is older than
 * its own Timeout in milliseconds. The first Add starts a background loop that drops entries past
 * that same deadline once a minute.
 */
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Fido;
using Fido2NetLib;
using Fido2NetLib.Objects;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq;

namespace WELVALIA.CredentialProvider.Fido
{
    /// <summary>
    /// Basic in-memory implementation of IFidoStorage.
    /// It cleans up timed-out requests in a very crude way.
    /// </summary>
    public class InMemoryFidoStorage : IFidoStorage
    {
        /// <summary>
        /// Each value pairs the insertion time with the options; comparing keys by content lets a
        /// deserialized id find an entry stored under a different array instance.
        /// </summary>
        ConcurrentDictionary<byte[], Tuple<DateTime, CredentialCreateOptions>> storedCredentialOptions
            = new ConcurrentDictionary<byte[], Tuple<DateTime, CredentialCreateOptions>>(new ByteArrayComparer());

        ConcurrentDictionary<byte[], Tuple<DateTime, AssertionOptions>> storedAssertionOptions
            = new ConcurrentDictionary<byte[], Tuple<DateTime, AssertionOptions>>(new ByteArrayComparer());

        /// <summary>
        /// Null until the first Add; after that the cleanup loop runs for the object's lifetime.
        /// </summary>
        BackgroundWorker _cleanupWorker;

        public void AddCredentialOptions(byte[] key, CredentialCreateOptions value)
        {
            // Assigning through the indexer overwrites any entry with the same id and gives it a
            // new timestamp.
            storedCredentialOptions[key] = Tuple.Create(Timestamp, value);

            StartCleanupWorkerIfNeeded();
        }

        public CredentialCreateOptions GetAndInvalidateCredentialOptions(byte[] key)
        {
            if (!storedCredentialOptions.TryRemove(key, out var result))
            {
                throw new ArgumentException("Credential options not found.");
            }

            // The deadline is the insertion time plus Timeout in milliseconds; an entry stored at
            // 10:00:00 with Timeout 60000 expires after 10:01:00. The entry has already been
            // removed, so a late answer cannot retry.
            if (result.Item1.AddMilliseconds(result.Item2.Timeout) < Timestamp)
            {
                throw new WelvaliaException("The FIDO credential creating timed out. Please try again.");
            }

            return result.Item2;
        }

        public void AddAssertionOptions(byte[] key, AssertionOptions value)
        {
            storedAssertionOptions[key] = Tuple.Create(Timestamp, value);

            StartCleanupWorkerIfNeeded();
        }

        public AssertionOptions GetAndInvalidateAssertionOptions(byte[] key)
        {
            // A missing key means the id was never stored, was already used or was swept by the
            // cleanup loop.
            if (!storedAssertionOptions.TryRemove(key, out var result))
            {
                throw new ArgumentException("Assertion options not found.");
            }

            if (result.Item1.AddMilliseconds(result.Item2.Timeout) < Timestamp)
            {
                throw new WelvaliaException("The FIDO login timed out. Please start logging in again.");
            }

            return result.Item2;
        }

        private void StartCleanupWorkerIfNeeded()
        {
            if (_cleanupWorker != null)
            {
                return;
            }

            _cleanupWorker = new BackgroundWorker();
            _cleanupWorker.DoWork += (o, args) =>
            {
                while (true)
                {
                    CleanupTimedOutData();

                    // The sweep runs once a minute, so an expired entry can remain for up to about
                    // a minute; reads check expiry themselves.
                    System.Threading.Thread.Sleep(60 * 1000);
                }
            };

            _cleanupWorker.RunWorkerAsync();
        }

        private static DateTime Timestamp => DateTime.UtcNow;

        private void CleanupTimedOutData()
        {
            var now = Timestamp;

            // Enumerating a ConcurrentDictionary allows removals while the loop runs, so expired
            // keys are removed during the iteration.
            foreach (var key in storedCredentialOptions.Where((co) =>
            {
                return co.Value.Item1.AddMilliseconds(co.Value.Item2.Timeout) < now;
            }).Select((kv) =>
            {
                return kv.Key;
            }))
            {
                storedCredentialOptions.TryRemove(key, out var result);
            }

            foreach (var key in storedAssertionOptions.Where((ao) =>
            {
                return ao.Value.Item1.AddMilliseconds(ao.Value.Item2.Timeout) < now;
            }).Select((kv) =>
            {
                return kv.Key;
            }))
            {
                storedAssertionOptions.TryRemove(key, out var result);
            }

        }
    }
}
