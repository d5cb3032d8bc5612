using System.Globalization;

namespace IXVIRO.Mobile.Modules.Technician.Pages;

public sealed class IndexOfInLayoutConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Only the binding parameter is read; value is ignored. A missing or non-Layout parameter
        // falls back to plain "Problem".
        if (parameter is Layout layout)
        {
            if (layout.Children?.Count > 0)
            {
                var totalItems = layout.Children.Count;
                // This shows the child count, not the item's position. For example, three children
                // give "Problem • of 3".
                return $"Problem • of {totalItems}";
            }
        }
        
        return "Problem";
    }
    
    public object ConvertBack(object v, Type t, object p, CultureInfo c)
        => throw new NotSupportedException();
}
