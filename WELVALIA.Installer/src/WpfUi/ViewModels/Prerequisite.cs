/*
 * Defines the states a prerequisite check can be in, each with a display label, and the order in
 * which states are ranked.
 */
using WELVALIA.Services.Interfaces.StringEnums;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;

namespace WELVALIA.Installer.WpfUi.ViewModels
{
    public static class Prerequisite
    {
        public enum States : int
        {
            [StringValue("Waiting...")]
            NotStarted = 0,
            [StringValue("Evaluating...")]
            Busy = 1,
            [StringValue("Successful")]
            Success = 2,
            [StringValue("Info")]
            Info = 3,
            [StringValue("Warning")]
            Warning = 4,
            [StringValue("Failure")]
            Failure = 5
        }

        /// <summary>
        /// Ranks Failure first and Success last, with Info after NotStarted; this order differs
        /// from the numeric values.
        /// </summary>
        public static States[] SortOrder = { States.Failure, States.Warning, States.Busy, States.NotStarted, States.Info, States.Success };
    }
}
