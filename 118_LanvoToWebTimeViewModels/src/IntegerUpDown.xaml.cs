/*
 * Code-behind for a numeric up-down control that keeps an integer Value within MinValue..MaxValue,
 * 1 and 31 by default, and shows it in the TbValue text box. The buttons step the value and wrap
 * around at either end. Typed text goes through ValidateValue and is replaced by MinValue when it
 * is unusable. Each handler writes Value and the text together so the two stay in step.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace LanvoTo.WebTime.ViewModels 
{
    public partial class IntegerUpDown
    {
        /// <summary>
        /// Registered without a default, so it reads 0 until the constructor sets it to MinValue.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(int), typeof(IntegerUpDown));

        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(int), typeof(IntegerUpDown), new PropertyMetadata(31));

        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(int), typeof(IntegerUpDown), new PropertyMetadata(1));

        public int Value
        {
            get
            {
                return (int)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        public int MaxValue
        {
            get
            {
                return (int)GetValue(MaxValueProperty);
            }
            set
            {
                SetValue(MaxValueProperty, value);
            }
        }

        public int MinValue
        {  
            get
            {
                return (int)GetValue(MinValueProperty);
            }
            set
            {
                SetValue(MinValueProperty, value);
            }
        }

        public IntegerUpDown()
        {
            InitializeComponent();

            // The text is written as well as Value, so the box starts with the same number as the
            // property.
            Value = MinValue;
            TbValue.Text = MinValue.ToString();
        }

        private void BtnIncrement_OnClick(object sender, RoutedEventArgs e)
        {
            // Text that is not a number, or is out of range, counts as MinValue before stepping.
            var current = ValidateValue(TbValue.Text);

            // Stepping up wraps around: with the defaults, 31 becomes 1 and 5 becomes 6.
            if (current >= MaxValue)
            {
                current = MinValue;    
            }
            else
            {
                current++;
            }

            Value = current;
            TbValue.Text = Convert.ToString(current);
        }

        private void BtnDecrement_OnClick(object sender, RoutedEventArgs e)
        {
            // Stepping down wraps the other way: with the defaults, 1 becomes 31 and 6 becomes 5.
            var current = Convert.ToInt32(TbValue.Text);

            if (current <= MinValue)
            {
                current = MaxValue;
            }
            else
            {
                current--;
            }

            Value = current;
            TbValue.Text = Convert.ToString(current);
        }

        private void TbValue_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Setting TbValue.Text below raises this handler again. This check ends that second
            // pass once the text matches Value.
            if (Value.ToString() == TbValue.Text)
            {
                return;
            }

            // Typed text outside the range is replaced at once: with the defaults, "40" or "abc"
            // turns into 1.
            Value = (int)ValidateValue(TbValue.Text);
            TbValue.Text = Convert.ToString(Value);
        }

        /// <summary>
        /// Returns the parsed number when it is within MinValue..MaxValue. For text that is not a
        /// number, too large for an int, or out of range, it returns MinValue.
        /// </summary>
        private int ValidateValue(string value)
        {
            try
            {
                var s = Convert.ToInt32(value);

                if (s < MinValue || s > MaxValue)
                {
                    return MinValue;
                }
                
                return s;
            }
            catch (FormatException)
            {
                return MinValue;
            }
            catch (OverflowException)
            {
                return MinValue;
            }
        }
    }
}
