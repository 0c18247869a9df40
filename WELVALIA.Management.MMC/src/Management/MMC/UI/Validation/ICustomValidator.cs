/*
 * Contract exposing a validity flag and an error message as read-only properties.
 */
using System;
using System.Windows;

namespace WELVALIA.Management.MMC.UI.Validation {
  public interface ICustomValidator {
    Boolean IsValid { get; }

    String ErrorMessage { get; }
  }
}
