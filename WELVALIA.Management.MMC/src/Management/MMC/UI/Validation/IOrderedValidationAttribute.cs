/*
 * Contract giving a validation attribute a read-only integer Order value.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace WELVALIA.Management.MMC.UI.Validation {
  public interface IOrderedValidationAttribute {
    Int32 Order { get; }
  }
}
