using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using WELVALIA.Management.MMC.UI.ViewModels;

namespace WELVALIA.Management.MMC.UI.Converters
{
    /// <summary>
    /// Converts license state to appropriate color.
    /// </summary>
    [ValueConversion(typeof(OverviewState), typeof(Brush))]
    internal class LicenseStateColorConverter : IValueConverter
    {
        /// <summary>
        /// Converts source value to target value.
        /// </summary>
        /// <param name="value">Source value.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Additional parameter.</param>
        /// <param name="culture">Culture.</param>
        /// <returns>Target value.</returns>
        [ExcludeFromCodeCoverage]
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cast throws if the value is null or not an OverviewState, so the binding source
            // must always supply a state.
            var state = (OverviewState) value;
            switch (state)
            {
                case OverviewState.Ok:
                    // A new brush is created on every call, so each bound element gets its own
                    // instance.
                    return new SolidColorBrush(Color.FromRgb(88, 175, 45));
                // Unknown shares the warning colour, so an undetermined state is never shown as
                // fine.
                case OverviewState.Unknown:
                case OverviewState.Warning:
                    return new SolidColorBrush(Color.FromRgb(234, 143, 33));
                case OverviewState.Error:
                    return new SolidColorBrush(Color.FromRgb(218, 42, 9));
                default:
                    // UnsetValue makes the binding fall back to its FallbackValue or the property
                    // default instead of painting an arbitrary colour.
                    return DependencyProperty.UnsetValue;
            }
        }

        /// <summary>
        /// Converts target value to source value.
        /// </summary>
        /// <param name="value">Target value.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Additional parameter.</param>
        /// <param name="culture">Culture.</param>
        /// <returns>Source value.</returns>
        [ExcludeFromCodeCoverage]
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion is one way only; a colour never maps back to a state.
            return DependencyProperty.UnsetValue;
        }
    }
}
