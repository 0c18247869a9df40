/*
 * Runs one paged directory search and hands its results out once, either as a lazy sequence or
 * through single-result helpers. The underlying FindAll runs only when the first result is needed.
 * Results pulled early to answer count questions wait in a queue, so enumeration still returns
 * them first. Every consuming call marks the object as used and a second one throws, so adjust the
 * searcher via Configure before consuming, and dispose the object to release the search results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices;
using NLog;


namespace WELVALIA.Utilities.Network
{
    public class DirectorySearcherWithoutLimits : IEnumerable<SearchResult>, IDisposable
    {
        private DirectorySearcher directorySearcher;
        private SearchResultCollection resultsFromSource;
        private IEnumerator origEnumerator;
        /// <summary>
        /// Holds results already read from the source by the count checks but not yet handed out.
        /// </summary>
        private Queue<SearchResult> waiting = new Queue<SearchResult>();
        /// <summary>
        /// Counts results read from the source so far; once encounteredCountIsFinal is set, it is
        /// the total.
        /// </summary>
        private int encounteredCount = 0;
        private bool encounteredCountIsFinal;
        private bool alreadyEnumerated;
        
        public DirectorySearcherWithoutLimits(
            string filter,
            DirectoryEntry rootDe)
        {
            // A nonzero PageSize makes the search paged, so with SizeLimit 0, results beyond the
            // server's per-query size limit still arrive. The client timeout is set above the
            // server limit.
            directorySearcher = new DirectorySearcher(rootDe)
            {
                ReferralChasing = ReferralChasingOption.All,
                ServerTimeLimit = new TimeSpan(0, 0, 0, 120),
                ClientTimeout = new TimeSpan(0, 0, 0, 135),
                ServerPageTimeLimit = new TimeSpan(0, 0, 0, 100),
                SizeLimit = 0,
                PageSize = 499,
                Filter = filter,
                CacheResults = false
            };
        }

        public DirectorySearcher Configure()
        {
            CheckAlreadyEnumerated();
            return directorySearcher;
        }

        public void Dispose()
        {
            if (null != resultsFromSource)
            {
                resultsFromSource.Dispose();
                resultsFromSource = null;
            }

            directorySearcher.Dispose();
            directorySearcher = null;
        }

        public IEnumerator<SearchResult> GetEnumerator()
        {
            CheckAlreadyEnumerated();
            alreadyEnumerated = true;
            return new DirectorySearcherWithoutLimitsEnumerator(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private class DirectorySearcherWithoutLimitsEnumerator : IEnumerator<SearchResult>
        {
            private DirectorySearcherWithoutLimits parent;
            private SearchResult current;

            public DirectorySearcherWithoutLimitsEnumerator(DirectorySearcherWithoutLimits parent)
            {
                this.parent = parent;
            }

            public SearchResult Current
            {
                get { return this.current; }
            }

            object IEnumerator.Current
            {
                get { return this.current; }
            }

            public void Dispose()
            {
            }

            public bool MoveNext()
            {
                // Queued results were read before anything still in the source, so returning them
                // first keeps the original order.
                if (parent.waiting.Count > 0)
                {
                    current = parent.waiting.Dequeue();
                }
                else
                {
                    current = parent.GetNextFromSource();
                }

                return current != null;
            }

            public void Reset()
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// With one result, CountIsZero reads it into the queue (count 1), and CountIsMoreThanOne
        /// then hits the end (count stays 1), so that queued item is returned.
        /// </summary>
        public SearchResult GetSingle()
        {
            CheckAlreadyEnumerated();
            alreadyEnumerated = true;
            if (CountIsZero())
            {
                throw new Exception("No items available");
            }

            if (CountIsMoreThanOne())
            {
                throw new Exception("More items available");
            }

            return waiting.Dequeue();
        }

        /// <summary>
        /// Reads only one result from the source; any further results are never read.
        /// </summary>
        public SearchResult GetFirst()
        {
            CheckAlreadyEnumerated();
            alreadyEnumerated = true;
            if (CountIsZero())
            {
                throw new Exception("No items available");
            }

            return waiting.Dequeue();
        }

        /// <summary>
        /// Runs a separate FindAll and counts every result, after which the object cannot be
        /// enumerated. If a count check already reached the end, it returns that count without
        /// querying or marking the object as used.
        /// </summary>
        public int GetTotalCount()
        {
            if (encounteredCountIsFinal)
            {
                return encounteredCount;
            }

            CheckAlreadyEnumerated();
            alreadyEnumerated = true;
            using (var res = directorySearcher.FindAll())
            {
                encounteredCount = res.Count;
                encounteredCountIsFinal = true;
                return encounteredCount;
            }
        }

        public bool CountIsZero()
        {
            return 0 == GetCount(1);
        }

        public bool CountIsOne()
        {
            return 1 == GetCount(2);
        }

        public bool CountIsMoreThanOne()
        {
            return 1 < GetCount(2);
        }

        /// <summary>
        /// Stops after maxInterestingCount results or at the end of the source. Each pass either
        /// raises the count or marks it final, so the loop always ends.
        /// </summary>
        private int GetCount(int maxInterestingCount)
        {
            while (!this.encounteredCountIsFinal && this.encounteredCount < maxInterestingCount)
            {
                var nextFromSource = GetNextFromSource();
                if (null != nextFromSource)
                {
                    waiting.Enqueue(nextFromSource);
                }
            }

            return this.encounteredCount;
        }
        
        private SearchResult GetNextFromSource()
        {
            EnsureEnumeratorPrepared();
            bool result = origEnumerator.MoveNext();
            if (result)
            {
                encounteredCount++;
                return (SearchResult)origEnumerator.Current;
            }

            this.encounteredCountIsFinal = true;
            return null;
        }

        private void EnsureEnumeratorPrepared()
        {
            if (null == this.origEnumerator)
            {
                // The collection is kept in a field so Dispose can release it.
                resultsFromSource = directorySearcher.FindAll();
                this.origEnumerator = resultsFromSource.GetEnumerator();
            }
        }

        private void CheckAlreadyEnumerated()
        {
            if (alreadyEnumerated)
            {
                throw new Exception("Results were already enumerated");
            }
        }
    }
}
