using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;


namespace Terminal
{
    /// <summary>
    /// Lets a short[] property be picked from a list of names stored in a linked byte array on the
    /// same object. The bytes are split into ChunkSize chunks. Chunk 0 holds the current name, and
    /// each later chunk whose first byte is nonzero and whose MinValue is not above its MaxValue
    /// becomes an entry keyed by its chunk index. GetStandardValuesSupported rebuilds all the
    /// fields from the current instance, so it must run before GetStandardValues. The short[]
    /// stores the chosen index in element 0 and a 1 at that index.
    /// </summary>
    public class ShortArrayLinkedStringListConverter : TypeConverter
    {
        private Dictionary<int, string> _Values;
        private int _ArraySize;
        private int _ChunkSize;
        private PropertyInfo _Property;
        private PropertyInfo _LinkedProperty;
        private byte[] _LinkedValues;
        private object _Instance;


        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            _Values = new Dictionary<int, string>();
            _Property = context.Instance.GetType().GetProperty(context.PropertyDescriptor.Name);

            NativeCodeLinkedArrayAttribute Linked = (NativeCodeLinkedArrayAttribute)_Property.GetCustomAttributes(false).FirstOrDefault(_F => _F.GetType() == typeof(NativeCodeLinkedArrayAttribute));
            _ChunkSize = Linked.ChunkSize;
            _Instance = context.Instance;
            _LinkedProperty = _Instance.GetType().GetProperty(Linked.LinkedPropertyName);
            _LinkedValues = (byte[])_LinkedProperty.GetValue(_Instance);
            short[] LinkedMin = (short[])Linked.MinValue;
            short[] LinkedMax = (short[])Linked.MaxValue;

            // The number of chunks. For example, 64 bytes with ChunkSize 16 gives 4, so the loop
            // checks chunks 1 to 3 at bytes 16, 32 and 48.
            _ArraySize = _LinkedValues.Length / _ChunkSize;
            for (int I = _ChunkSize; I < _LinkedValues.Length; I += _ChunkSize)
            {
                // A zero first byte marks an empty chunk, which is left out of the list.
                if (_LinkedValues[I] != 0x00)
                {
                    int Index = I / _ChunkSize;

                    // MinValue and MaxValue need at least one element per chunk. An entry whose
                    // minimum is above its maximum is skipped.
                    if (LinkedMin[Index] <= LinkedMax[Index])
                    {
                        _Values.Add(Index, Encoding.ASCII.GetString(new ArraySegment<byte>(_LinkedValues, I, _ChunkSize).ToArray()).Trim('\0'));
                    }
                }
            }

            return true;
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(_Values);
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return true;
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            object Result = base.ConvertTo(context, culture, value, destinationType);

            if (value.GetType() == typeof(short[]) && destinationType == typeof(string))
            {
                // The list is read from the instance being shown, not one shown before.
                if (context != null) GetStandardValuesSupported(context);
                short Value = -1;
                // The first index from 1 upward that holds 1 is the selection. A selection that is
                // not in the list, or none at all, shows as empty.
                for (short I = 1; I < _ArraySize; ++I)
                { 
                    if (((short[])value)[I] == 1)
                    {
                        Value = I;
                        break;
                    }
                }

                string Name;
                Result = _Values.TryGetValue(Value, out Name) ? Name : string.Empty;
            }

            return Result;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // The selection goes into the linked bytes of the instance being edited.
            if (context != null) GetStandardValuesSupported(context);
            string Value = (string)value;
            // The chosen item arrives as the dictionary pair's text, "[key, value]", and the key
            // is read between "[" and the first comma. For example, "[12, Pump]" gives 12.
            short Index = Convert.ToInt16(Value.Substring(1, Value.IndexOf(',') - 1));
            short[] Result = new short[_ArraySize];
            Result[0] = Index;
            Result[Index] = 1;


            // Copies the chosen chunk over chunk 0. For example, with ChunkSize 8 and Index 3,
            // bytes 24 to 31 go to bytes 0 to 7.
            for (short I = 0; I < _ChunkSize; ++I)
            {
                _LinkedValues[I] = _LinkedValues[Index * _ChunkSize + I];
            }

            // The array was changed in place, and it is written back so the instance's setter
            // runs.
            _LinkedProperty.SetValue(_Instance, _LinkedValues);

            return Result;
        }
    }
}
