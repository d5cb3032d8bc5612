using System.Globalization;

namespace IXVIRO.Mobile.Modules.Technician.Pages;

public sealed class IndexOfInLayoutConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The binding parameter supplies the layout; value is the item to locate in it. A missing or
        // non-Layout parameter falls back to plain "Problem".
        if (parameter is Layout layout)
        {
            if (layout.Children?.Count > 0)
            {
                var totalItems = layout.Children.Count;
                var index = -1;
                for (var i = 0; i < totalItems; i++)
                {
                    if (Equals(layout.Children[i], value) || Equals((layout.Children[i] as BindableObject)?.BindingContext, value))
                    {
                        index = i;
                        break;
                    }
                }
                // This shows the item's position and the child count. For example, the second of three
                // children gives "Problem • 2 of 3"; an item not found gives "Problem • of 3".
                return index >= 0 ? $"Problem • {index + 1} of {totalItems}" : $"Problem • of {totalItems}";
            }
        }
        
        return "Problem";
    }
    
    public object ConvertBack(object v, Type t, object p, CultureInfo c)
        => throw new NotSupportedException();
}
