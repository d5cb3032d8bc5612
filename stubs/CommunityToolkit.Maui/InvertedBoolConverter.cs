// Stand-in for CommunityToolkit.Maui (not served here): only the members this app calls.
using System.Globalization;
using Microsoft.Maui.Controls;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Converters")]

namespace CommunityToolkit.Maui.Converters;

/// <summary>Turns a bool into its opposite, both ways (true to false, false to true).</summary>
public class InvertedBoolConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => Invert(value);

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => Invert(value);

    static object Invert(object? value) => value is bool b
        ? !b
        : throw new ArgumentException("Value is expected to be of type Boolean", nameof(value));
}
