using System;
using System.Windows.Controls;
using System.Globalization;

namespace WiSelection
{
    public class NumberValidRule : ValidationRule
    {
        /// <summary>
        /// Only a boxed int passes, so text typed into a bound box, which arrives as a string,
        /// always fails this rule.
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            Boolean valid = false;
            if (value != null)
            {
                if (value is int)
                {
                    valid = true;
                }
            }

            return new ValidationResult(valid , null);
        }
    }
}
