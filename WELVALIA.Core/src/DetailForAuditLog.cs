/*
 * Collects name/value notes and joins them with ", " into one detail string, for example for an
 * audit entry. The three-argument form records only values that changed.
 */
using System;
using System.Collections.Generic;

namespace WELVALIA.Core
{
  /// <summary>
  /// Accumulates strings to prepare the detail for audit log
  /// </summary>
  internal class DetailForAuditLog
  {
    List<string> strings = new List<string>();

    public void Add(string info)
    {
      strings.Add(info);
    }

    public void Add(string name, string value)
    {
      strings.Add(String.Format("{0}: {1}", name, value));
    }

    /// <summary>
    /// Equal values, by Object.Equals, add nothing. Otherwise an entry like "Timeout: 5 -&gt; 10"
    /// is added, with fixValueForLog, when given, applied to both sides first.
    /// </summary>
    public void Add<T>(string name, T before, T after, Func<T,T> fixValueForLog = null)
    {
      if (Object.Equals(before, after))
      {
        return;
      }
      strings.Add(String.Format("{0}: {1} -> {2}", name, fixValueForLog != null ? fixValueForLog(before) : before, fixValueForLog != null ? fixValueForLog(after) : after));
    }

    public bool HasEntries()
    {
      return strings.Count > 0;
    }

    public string CreateDetail()
    {
      return String.Join(", ", strings);
    }
  }
}
