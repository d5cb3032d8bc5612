/*
 * Builds in code the visual tree for one repair problem item: a rounded light-gray frame around a
 * vertical stack of two bold header labels, a styled divider and a column of titled input rows.
 * Every label, picker and entry gets its value through a binding path, so it reads and writes
 * properties of whatever binding context the template is given. LoadDataTemplate lays out the rows
 * in order. CreateEntryField and CreatePickerField each build one control and hand it to
 * CreateField, which gives every row the same title-above-bordered-box shape.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace IXVIRO.Mobile.Modules.Technician.Pages;


public partial class RepairDetailPage : ContentPage
{   
    private sealed partial class ProblemTemplateLoader
    {
        internal RepairDetailPage root;

        /// <summary>
        /// Each call builds a new tree, so every item shown through this template gets its own
        /// controls. The outer Frame is the root that is returned.
        /// </summary>
        internal object LoadDataTemplate()
        {
            var layout = new VerticalStackLayout { Spacing = 4 };

            var problemLabel = new Label { FontAttributes = FontAttributes.Bold, FontSize = 20, TextColor = Colors.Black };
            problemLabel.SetBinding(Label.TextProperty, new Binding("ProblemLabel"));
            layout.Children.Add(problemLabel);

            var headerLabel = new Label { FontAttributes = FontAttributes.Bold, FontSize = 20, TextColor = Colors.Black };
            headerLabel.SetBinding(Label.TextProperty, new Binding("HeaderText"));
            layout.Children.Add(headerLabel);

            var divider = new BoxView();
            // The style is looked up by the key "Divider" as a dynamic resource, so the divider
            // follows that resource if it is replaced at runtime.
            divider.SetDynamicResource(VisualElement.StyleProperty, "Divider");
            layout.Children.Add(divider);

            layout.Children.Add(CreatePickerField("Position *", "Code", "Positions", "SelectedPosition"));
            // Entry rows take their title color from the caller: rows with an asterisk use dark
            // red and the rest use black.
            layout.Children.Add(CreateEntryField("Size *", Colors.DarkRed, "Size"));
            layout.Children.Add(CreateEntryField("Brand *", Colors.DarkRed, "SelectedMake"));
            layout.Children.Add(CreateEntryField("Tread Pattern *", Colors.DarkRed, "SelectedTreadPattern"));
            layout.Children.Add(CreatePickerField("Cause of Failure *", "Name", "Causes", "SelectedCause"));
            layout.Children.Add(CreatePickerField("Work Accomplished *", "Name", "Works", "SelectedWork"));
            layout.Children.Add(CreatePickerField("Part Disposition *", "Name", "Dispositions", "SelectedDisposition"));

            var damageField = CreatePickerField("Damage *", "Name", "Damages", "SelectedDamage");
            // The visibility binding sits on the whole row, so the title and the picker hide
            // together whenever IsDamageCause is false.
            damageField.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDamageCause"));
            layout.Children.Add(damageField);

            layout.Children.Add(CreateEntryField("Remaining Tread Depth", Colors.Black, "SelectedRemainingTreadDepth"));
            layout.Children.Add(CreateEntryField("Ply", Colors.Black, "SelectedPly"));
            layout.Children.Add(CreateEntryField("Valve", Colors.Black, "SelectedValve"));
            layout.Children.Add(CreateEntryField("DOT On", Colors.Black, "SelectedDotOn"));
            layout.Children.Add(CreateEntryField("DOT Off", Colors.Black, "SelectedDotOff"));
            layout.Children.Add(CreateEntryField("Note", Colors.Black, "Note"));

            return new Frame
            {
                Margin = new Thickness(8, 8),
                Padding = new Thickness(4),
                BackgroundColor = Colors.LightGray,
                CornerRadius = 8,
                Content = layout
            };
        }

        private static StackLayout CreateEntryField(string title, Color titleColor, string textPath)
        {
            var entry = new Entry();
            // No binding mode is given, so Entry.Text's default two-way mode applies and typed
            // text flows back to the bound property.
            entry.SetBinding(Entry.TextProperty, new Binding(textPath));
            return CreateField(title, titleColor, entry);
        }

        private static StackLayout CreatePickerField(string title, string displayPath, string itemsPath, string selectedPath)
        {
            // The display binding is evaluated against each list element, so displayPath names a
            // property of the items, such as Code for positions.
            var picker = new Picker { ItemDisplayBinding = new Binding(displayPath) };
            picker.SetBinding(Picker.ItemsSourceProperty, new Binding(itemsPath));
            // Two-way, so choosing an item sets the selected property, and a value already set
            // there shows as the preselected item.
            picker.SetBinding(Picker.SelectedItemProperty, new Binding(selectedPath, BindingMode.TwoWay));
            // Picker rows always use a dark red title.
            return CreateField(title, Colors.DarkRed, picker);
        }

        private static StackLayout CreateField(string title, Color titleColor, View input)
        {
            var field = new StackLayout();
            field.Children.Add(new Label { FontAttributes = FontAttributes.Bold, Text = title, TextColor = titleColor });
            // Fixed height and zero padding give entries and pickers the same 40-unit bordered
            // box.
            field.Children.Add(new Frame
            {
                Padding = new Thickness(0),
                BorderColor = Colors.LightGray,
                CornerRadius = 6,
                HasShadow = false,
                HeightRequest = 40,
                Content = input
            });
            return field;
        }
    }
}
