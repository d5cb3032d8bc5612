/*
 * A MAUI input control that wraps an inner Entry with a floating label and an outlined border
 * whose brush follows focus and error state. Bindable properties carry the text, colors, brushes,
 * keyboard and password settings. Text changes and the Loaded event call SyncFloatingLabel, which
 * places the label at once and then recomputes the border, while focus, unfocus and typing animate
 * the label instead. Every border change goes through SetBorderStroke into CurrentBorderStroke, a
 * bindable property that markup can bind to.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace IXVIRO.Mobile.Controls
{
    public partial class OutlinedEntry : ContentView
    {
        /// <summary>
        /// Binds two-way by default, so user edits flow back to the bound source. The change
        /// callback also runs when Text is set from code, placing the label without animation.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(OutlinedEntry),
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: OnTextChangedStatic);

        public static readonly BindableProperty LabelProperty =
            BindableProperty.Create(nameof(Label), typeof(string), typeof(OutlinedEntry), string.Empty);

        public static readonly BindableProperty PlaceholderProperty =
            BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(OutlinedEntry), string.Empty);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(OutlinedEntry), Colors.Black);

        public static readonly BindableProperty LabelColorProperty =
            BindableProperty.Create(nameof(LabelColor), typeof(Color), typeof(OutlinedEntry), Colors.Gray);

        public static readonly BindableProperty BorderBrushProperty =
            BindableProperty.Create(nameof(BorderBrush), typeof(Brush), typeof(OutlinedEntry),
                new SolidColorBrush(Microsoft.Maui.Graphics.Color.FromArgb("#BDBDBD")));

        public static readonly BindableProperty FocusedBorderBrushProperty =
            BindableProperty.Create(nameof(FocusedBorderBrush), typeof(Brush), typeof(OutlinedEntry),
                new SolidColorBrush(Microsoft.Maui.Graphics.Color.FromArgb("#3F51B5")));

        public static readonly BindableProperty ErrorBrushProperty =
            BindableProperty.Create(nameof(ErrorBrush), typeof(Brush), typeof(OutlinedEntry),
                new SolidColorBrush(Colors.IndianRed));

        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(float), typeof(OutlinedEntry), 8f);

        public static readonly BindableProperty IsPasswordProperty =
            BindableProperty.Create(nameof(IsPassword), typeof(bool), typeof(OutlinedEntry), false);

        public static readonly BindableProperty KeyboardProperty =
            BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(OutlinedEntry), Keyboard.Default);

        /// <summary>
        /// A change recomputes the border at once, so setting IsError while focused swaps the
        /// focused brush for ErrorBrush.
        /// </summary>
        public static readonly BindableProperty IsErrorProperty =
            BindableProperty.Create(nameof(IsError), typeof(bool), typeof(OutlinedEntry), false,
                propertyChanged: OnIsErrorChanged);

        public static readonly BindableProperty ErrorTextProperty =
            BindableProperty.Create(nameof(ErrorText), typeof(string), typeof(OutlinedEntry), string.Empty);

        /// <summary>
        /// Holds the brush now shown on the outline. Its default matches BorderBrushProperty's
        /// default so the control looks unfocused before any state update.
        /// </summary>
        public static readonly BindableProperty CurrentBorderStrokeProperty =
            BindableProperty.Create(
                nameof(CurrentBorderStroke),
                typeof(Brush),
                typeof(OutlinedEntry),
                new SolidColorBrush(Microsoft.Maui.Graphics.Color.FromArgb("#BDBDBD")));
        /// <summary>
        /// The constructor replaces this default with a shape built from CornerRadius.
        /// </summary>
        public static readonly BindableProperty CornerShapeProperty =
            BindableProperty.Create(
                nameof(CornerShape),
                typeof(Microsoft.Maui.Graphics.IShape),
                typeof(OutlinedEntry),
                new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = 8 }
            );

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public Color LabelColor
        {
            get => (Color)GetValue(LabelColorProperty);
            set => SetValue(LabelColorProperty, value);
        }

        public Brush BorderBrush
        {
            get => (Brush)GetValue(BorderBrushProperty);
            set => SetValue(BorderBrushProperty, value);
        }

        public Brush FocusedBorderBrush
        {
            get => (Brush)GetValue(FocusedBorderBrushProperty);
            set => SetValue(FocusedBorderBrushProperty, value);
        }

        public Brush ErrorBrush
        {
            get => (Brush)GetValue(ErrorBrushProperty);
            set => SetValue(ErrorBrushProperty, value);
        }

        public float CornerRadius
        {
            get => (float)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public bool IsPassword
        {
            get => (bool)GetValue(IsPasswordProperty);
            set => SetValue(IsPasswordProperty, value);
        }

        public Keyboard Keyboard
        {
            get => (Keyboard)GetValue(KeyboardProperty);
            set => SetValue(KeyboardProperty, value);
        }

        public bool IsError
        {
            get => (bool)GetValue(IsErrorProperty);
            set => SetValue(IsErrorProperty, value);
        }

        public string ErrorText
        {
            get => (string)GetValue(ErrorTextProperty);
            set => SetValue(ErrorTextProperty, value);
        }

        public Brush CurrentBorderStroke
        {
            get => (Brush)GetValue(CurrentBorderStrokeProperty);
            set => SetValue(CurrentBorderStrokeProperty, value);
        }

        public Microsoft.Maui.Graphics.IShape CornerShape
        {
            get => (Microsoft.Maui.Graphics.IShape)GetValue(CornerShapeProperty);
            set => SetValue(CornerShapeProperty, value);
        }

        public OutlinedEntry()
        {
            InitializeComponent();
            // Seeds the outline with the normal brush, since IsError starts false. A later change
            // to BorderBrush alone does not reach CurrentBorderStroke until some focus, text or
            // error change calls UpdateBorderForState.
            CurrentBorderStroke = BorderBrush;
            // CornerRadius is read only here, and CornerRadiusProperty has no change callback, so
            // a radius set after construction does not rebuild CornerShape.
            CornerShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = CornerRadius }; // Set corner
            // Re-syncs once the control is loaded so text supplied before loading shows the label
            // raised.
            Loaded += (_, __) => SyncFloatingLabel(initial: true);
        }
        private static void OnTextChangedStatic(BindableObject bindable, object oldValue, object newValue)
        {
            ((OutlinedEntry)bindable).SyncFloatingLabel();
        }

        private static void OnIsErrorChanged(BindableObject bindable, object oldVal, object newVal)
        {
            ((OutlinedEntry)bindable).UpdateBorderForState();
        }

        /// <summary>
        /// The label rises on focus even when the text is empty. While IsError is true the error
        /// brush stays instead of the focused one.
        /// </summary>
        private void OnFocused(object sender, FocusEventArgs e)
        {
            AnimateLabelUp();
            if (!IsError)
                SetBorderStroke(FocusedBorderBrush);
        }

        /// <summary>
        /// Whitespace counts as blank here, so text of "  " drops the label back down.
        /// UpdateBorderForState then picks the error or normal brush.
        /// </summary>
        private void OnUnfocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(Text))
                AnimateLabelDown();
            UpdateBorderForState(); // Handles error or normal
        }

        /// <summary>
        /// Only lifts the label. Clearing the text does not lower it; that waits for unfocus. This
        /// test uses IsNullOrEmpty, so typing a single space raises the label.
        /// </summary>
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.NewTextValue))
                AnimateLabelUp();
        }

        /// <summary>
        /// Pressing the completion key removes focus from the inner entry.
        /// </summary>
        private void OnCompleted(object sender, EventArgs e)
            => InnerEntry.Unfocus();

        /// <summary>
        /// Sets the same end values the animations reach (up: Y -10 and opacity 1; down: Y 10 and
        /// opacity 0.7) but instantly, so snapped and animated states look identical.
        /// </summary>
        private void SyncFloatingLabel(bool initial = false)
        {
            if (!string.IsNullOrWhiteSpace(Text))
            {
                FloatingLabel.Opacity = 1;
                FloatingLabel.TranslationY = -10;
            }
            else
            {
                FloatingLabel.Opacity = 0.7;
                FloatingLabel.TranslationY = 10;
            }
            UpdateBorderForState();
        }

        /// <summary>
        /// Fire-and-forget: callers continue without waiting. The 160 ms move and the 140 ms fade
        /// run in parallel, and the awaited task finishes when the longer one does.
        /// </summary>
        private async void AnimateLabelUp()
        {
            await Task.WhenAll(
                FloatingLabel.TranslateTo(0, -10, 160, Easing.CubicOut),
                FloatingLabel.FadeTo(1, 140)
            );
        }

        private async void AnimateLabelDown()
        {
            await Task.WhenAll(
                FloatingLabel.TranslateTo(0, 10, 160, Easing.CubicIn),
                FloatingLabel.FadeTo(0.7, 140)
            );
        }

        /// <summary>
        /// Precedence is error, then focus, then normal. For example, IsError false with InnerEntry
        /// focused gives FocusedBorderBrush, while IsError true gives ErrorBrush whatever the
        /// focus.
        /// </summary>
        private void UpdateBorderForState()
        {
            if (IsError)
                SetBorderStroke(ErrorBrush);
            else
                SetBorderStroke(InnerEntry.IsFocused ? FocusedBorderBrush : BorderBrush);
        }

        /// <summary>
        /// The only place that writes CurrentBorderStroke, so any extra side effect of a border
        /// change belongs here.
        /// </summary>
        private void SetBorderStroke(Brush stroke)
        {
            CurrentBorderStroke = stroke;
        }
    }
}
