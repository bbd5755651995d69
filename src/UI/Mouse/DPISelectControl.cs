/*
 * A WPF control for one DPI level, built in code rather than XAML: a radio button, the title text,
 * a slider and a text readout in one horizontal row. The radio button and the slider bind two-way
 * to the IsChecked and Value dependency properties, so a value set from outside moves the control
 * and user input flows back into the properties, while the readout follows Value one way.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Galbetor.UI.Mouse
{
    /// <summary>
    /// One DPI level: a check for the active level, its title and a slider for its value.
    /// </summary>
    public class DPISelectControl : UserControl
    {
        /// <summary>
        /// Registered without metadata, so Value starts at 0 until a caller or the slider sets it;
        /// the binding converts between this int and the slider's double.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(int), typeof(DPISelectControl));
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(nameof(IsChecked), typeof(bool), typeof(DPISelectControl));
        public DPISelectControl()
        {
            var Check = new RadioButton();
            Check.SetBinding(ToggleButton.IsCheckedProperty, new Binding(nameof(IsChecked)) { Source = this, Mode = BindingMode.TwoWay });
            // Title and SliderDPI are auto-property initializers, which run before this
            // constructor body, so both already exist when they are bound and added to the row.
            SliderDPI.SetBinding(RangeBase.ValueProperty, new Binding(nameof(Value)) { Source = this, Mode = BindingMode.TwoWay });
            var Text = new TextBlock();
            Text.SetBinding(TextBlock.TextProperty, new Binding(nameof(Value)) { Source = this });
            Content = new StackPanel() { Orientation = Orientation.Horizontal, Children = { Check, Title, SliderDPI, Text } };
        }
        public TextBlock Title { get; } = new TextBlock() { Width = 80 };
        /// <summary>
        /// Snapping to ticks of 100 from a minimum of 100 keeps every value a multiple of 100;
        /// Maximum is not set here and is left to the code that creates the control.
        /// </summary>
        public Slider SliderDPI { get; } = new Slider() { Minimum = 100, TickFrequency = 100, IsSnapToTickEnabled = true, Width = 240 };
        public int Value { get => (int)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
    }
}
