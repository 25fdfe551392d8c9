/*
 * Shows a bool as "ON" or "OFF" and leaves other conversions to BooleanConverter. When reading
 * back, only the exact, case-sensitive text "ON" gives true, and any other text gives false.
 */
using System;
using System.ComponentModel;
using System.Globalization;


namespace Terminal
{
    public class OnOffConverter : BooleanConverter
    {
        private string[] _Values = new string[] { "ON", "OFF" };

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            object Result = base.ConvertTo(context, culture, value, destinationType);

            if (value is bool && destinationType == typeof(string))
            {
                Result = _Values[((bool)value) ? 0 : 1];
            }

            return Result;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return string.Compare(value.ToString(), _Values[0]) == 0;
        }
    }
}
