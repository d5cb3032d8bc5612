/*
 * Builds a repair card in code: a rounded, padded frame around a vertical stack holding a bold
 * heading, a styled divider, then a label and text entry for each repair field. Each entry's text
 * is bound by property name to the frame's binding context, so the layout holds no data of its
 * own. Required fields get dark red labels.
 */
#pragma warning disable

namespace IXVIRO.Mobile.Modules.Technician.Pages
{
	public partial class RepairDetailPage : global::Microsoft.Maui.Controls.ContentPage
	{
		private sealed partial class RepairTemplateLoader
		{
			internal global::IXVIRO.Mobile.Modules.Technician.Pages.RepairDetailPage root;

			/// <summary>
			/// Creates a new control tree on each call and returns the outer frame, not the inner
			/// stack.
			/// </summary>
			internal object LoadDataTemplate()
			{
				global::Microsoft.Maui.Controls.VerticalStackLayout layout = new global::Microsoft.Maui.Controls.VerticalStackLayout();
				global::Microsoft.Maui.Controls.Frame frame = new global::Microsoft.Maui.Controls.Frame();
				frame.Margin = new global::Microsoft.Maui.Thickness(8D, 8D);
				frame.Padding = new global::Microsoft.Maui.Thickness(4D);
				frame.CornerRadius = 8F;
				layout.Spacing = 5D;

				global::Microsoft.Maui.Controls.Label title = new global::Microsoft.Maui.Controls.Label();
				title.FontAttributes = global::Microsoft.Maui.Controls.FontAttributes.Bold;
				title.FontSize = 20D;
				title.Text = "Repair Detail";
				layout.Children.Add(title);

				global::Microsoft.Maui.Controls.BoxView divider = new global::Microsoft.Maui.Controls.BoxView();
				// The style is looked up by resource key at runtime, so it follows later changes
				// to that resource.
				divider.SetDynamicResource(global::Microsoft.Maui.Controls.VisualElement.StyleProperty, "Divider");
				layout.Children.Add(divider);

				// These local helpers append to the same stack, so the order of the calls below is
				// the on-screen order.
				void AddLabel(string text, bool required)
				{
					global::Microsoft.Maui.Controls.Label label = new global::Microsoft.Maui.Controls.Label();
					label.FontAttributes = global::Microsoft.Maui.Controls.FontAttributes.Bold;
					label.Text = text;
					// This only sets the color; the asterisk comes from the text passed in, and
					// nothing here requires a value.
					if (required)
					{
						label.TextColor = global::Microsoft.Maui.Graphics.Colors.DarkRed;
					}
					layout.Children.Add(label);
				}

				global::Microsoft.Maui.Controls.Entry AddEntry(string path)
				{
					global::Microsoft.Maui.Controls.Entry entry = new global::Microsoft.Maui.Controls.Entry();
					// Entry text binds two-way by default, so edits write back to the named
					// property.
					entry.SetBinding(global::Microsoft.Maui.Controls.Entry.TextProperty, new global::Microsoft.Maui.Controls.Binding(path));
					layout.Children.Add(entry);
					return entry;
				}

				AddLabel("Roll Time *", true);
				AddEntry("RollTime");

				AddLabel("Time of Arrival *", true);
				AddEntry("TimeOfArrival");

				AddLabel("Odometer *", true);
				AddEntry("Odometer");

				AddLabel("Hours Worked", false);
				// The label text and the bound property name differ; the binding uses the property
				// name.
				AddEntry("HoursBilled");

				AddLabel("Round Trip Mileage", false);
				AddEntry("RoundTripMileage");

				AddLabel("License State", false);
				AddEntry("LicenseState");

				AddLabel("Vehicle Make", false);
				AddEntry("VehicleMake");

				AddLabel("Vehicle Model", false);
				AddEntry("VehicleModel");

				AddLabel("Vehicle Year", false);
				// The returned entry lets this one field get a numeric keyboard after it is added.
				global::Microsoft.Maui.Controls.Entry yearEntry = AddEntry("VehicleYear");
				yearEntry.Keyboard = global::Microsoft.Maui.Keyboard.Numeric;

				AddLabel("VIN", false);
				AddEntry("Vin");

				AddLabel("Parts", false);
				AddEntry("Parts");

				AddLabel("Repair Note", false);
				AddEntry("Note");

				frame.Content = layout;
				return frame;
			}
		}
	}
}
