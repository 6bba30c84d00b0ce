/*
 * Keeps a whole number in a WPF dependency property and shows it in a text box beside two stacked
 * repeat buttons. The buttons add or subtract one from Number, and typed text is applied only when
 * the box loses focus. Each change of Number, from the buttons, the text box or a binding, is
 * written back into the box by the property's change callback.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace GenericNet.Controls
{
    /// <summary>
    /// A whole number with an up and a down button
    /// </summary>
    public class NumericUpDown : UserControl
    {
        /// <summary>
        /// Binds two-way by default, so a bound view-model property gets the edits without setting
        /// Mode=TwoWay on the binding.
        /// </summary>
        public static readonly DependencyProperty NumberProperty =
            DependencyProperty.Register("Number", typeof(int), typeof(NumericUpDown),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((NumericUpDown)d).text.Text = e.NewValue.ToString()));

        /// <summary>
        /// Starts at "0" because the change callback does not run for the default value 0.
        /// </summary>
        private readonly TextBox text = new TextBox { Text = "0", MinWidth = 30 };

        public NumericUpDown()
        {
            RepeatButton up = new RepeatButton { Content = "▲" };
            RepeatButton down = new RepeatButton { Content = "▼" };
            // No upper or lower limit is applied, and a held button keeps raising Click.
            up.Click += (s, e) => Number++;
            down.Click += (s, e) => Number--;
            text.LostFocus += (s, e) =>
            {
                int n;
                // Typing "12" sets Number to 12; text that does not parse, such as "abc" or an
                // empty box, is replaced by the current Number.
                if (int.TryParse(text.Text, out n)) Number = n;
                else text.Text = Number.ToString();
            };
            StackPanel buttons = new StackPanel();
            buttons.Children.Add(up);
            buttons.Children.Add(down);
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(text);
            panel.Children.Add(buttons);
            Content = panel;
        }

        public int Number
        {
            get { return (int)GetValue(NumberProperty); }
            set { SetValue(NumberProperty, value); }
        }
    }
}
