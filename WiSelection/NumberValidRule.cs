using System;
using System.Windows.Controls;
using System.Globalization;

namespace WiSelection
{
    public class NumberValidRule : ValidationRule
    {
        /// <summary>
        /// A boxed int passes, and so does text typed into a bound box, which arrives as a string,
        /// when it reads as an int.
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            Boolean valid = false;
            if (value != null)
            {
                int number;
                if (value is int || (value is string && int.TryParse((string)value, NumberStyles.Integer, cultureInfo, out number)))
                {
                    valid = true;
                }
            }

            return new ValidationResult(valid , null);
        }
    }
}
