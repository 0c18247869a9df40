/*
 * Base class with helpers that run a delegate while holding a ReaderWriterLockSlim in read or
 * write mode. The lock is released in a finally block, so an exception from the delegate does not
 * leave it held, and a Func's result is passed back.
 */
using System.Threading;
using NLog;
using System;
using System.Runtime.CompilerServices;

namespace WELVALIA.Core
{
  public class PermanentCachingBase
  {
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    internal bool useCopy = true;

    /// <summary>
    /// volatile makes every read of the flag see the latest write from any thread without taking a
    /// lock.
    /// </summary>
    internal volatile bool _forceUseUnderlyingStorage = false;

    protected T WithReadLock<T>(ReaderWriterLockSlim rwLock, Func<T> f)
    {
      try
      {
        rwLock.EnterReadLock();
        return f();
      }
      finally
      {
        rwLock.ExitReadLock();
      }
    }

    protected T WithWriteLock<T>(ReaderWriterLockSlim rwLock, Func<T> f)
    {
      try
      {
		  rwLock.EnterWriteLock();
        return f();
      }
      finally
      {
        rwLock.ExitWriteLock();
      }
    }

    protected void WithReadLock(ReaderWriterLockSlim rwLock, Action f)
    {
      try
      {
        rwLock.EnterReadLock();
        f();
        return;
      }
      finally
      {
        rwLock.ExitReadLock();
      }
    }

    protected void WithWriteLock(ReaderWriterLockSlim rwLock, Action f)
    {
      try
      {
        rwLock.EnterWriteLock();
        f();
        return;
      }
      finally
      {
        rwLock.ExitWriteLock();
      }
    }

    /// <summary>
    /// Takes rwLock then rwLock2 and releases them in reverse order; callers sharing both locks
    /// should pass them in one fixed order so threads do not wait on each other. Exceptions from f
    /// are logged and swallowed, so the caller gets no error.
    /// </summary>
    protected void WithWriteLock(ReaderWriterLockSlim rwLock, ReaderWriterLockSlim rwLock2, Action f)
    {      
      try
      {        
        rwLock.EnterWriteLock();
        rwLock2.EnterWriteLock();
        f();      
      }
      catch (Exception e)
      {
        Logger.Error(e, "WithWriteLock");
      }
      finally
      {
        try
        {
          rwLock2.ExitWriteLock();  
          rwLock.ExitWriteLock();
        }
        catch (Exception e)
        {
          Logger.Error(e, "WithWriteLock2");
        }
      }
    }


    /// <summary>
    /// CallerMemberName fills caller with the calling member's name, so GetCaller() returns that
    /// name.
    /// </summary>
    public static string GetCaller([CallerMemberName] string caller = null)
    {
      return caller;
    }
  }
}
