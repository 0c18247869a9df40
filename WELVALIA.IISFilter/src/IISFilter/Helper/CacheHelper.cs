/*
 * Thin wrappers over the process-wide ASP.NET runtime cache that log and swallow cache exceptions,
 * so callers see null on a failed read and false on a failed write.
 */
using System;
using System.Web;
using NLog;

namespace WELVALIA.IISFilter.Helper
{
	public static class CacheHelper
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		public static T Get<T>(string cacheKey) where T : class
		{
			// A null or empty key yields null without touching the cache.
			if (string.IsNullOrEmpty(cacheKey))
			{
				return null;
			}

			try
			{
				return HttpRuntime.Cache.Get(cacheKey) as T;
			}
			catch (Exception e)
			{
				Logger.Error(e, "Exception fetching item from cache");
				return null;
			}
		}

		public static bool Set<T>(string cacheKey, T item) where T : class
		{
			try
			{
				HttpRuntime.Cache.Insert(cacheKey, item);
				return true;
			}
			catch (Exception e)
			{
				Logger.Error(e, "Exception saving item to cache");
				return false;
			}
		}
	}
}
