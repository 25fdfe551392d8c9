/*
 * Converts between byte arrays and marshaled structs or single values in a chosen byte order, and
 * supplies helpers for time, hex dumps, names, sizes and file hashes. GetStructData flattens a
 * struct type into a list of leaf fields with their sizes and offsets. The struct conversions copy
 * data through a pinned array. When the requested order differs from the host's, they use that
 * list to reverse each numeric field's bytes, before unmarshaling or after marshaling. Scalar
 * reads work on a copy of the input, so the caller's bytes are left as they were.
 */
using System;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Text;


namespace Terminal
{
    public class DataConversion
    {
        /// <summary>
        /// One leaf field of a flattened struct. Offset and Size are in bytes within the marshaled
        /// data, and Parent is the dotted path of the field that contains this one.
        /// </summary>
        public class StructInfo
        {
            public string Name { get; set; }
            public string Parent { get; set; }
            public int Size { get; set; }
            public int Offset { get; set; }
            public Type FieldType { get; set; }
        }

        public enum Endian
        {
            Big,
            Little
        }

        /// <summary>
        /// Used only for its marshaled size of 512 bytes, which sets the scratch space GetBytes
        /// marshals into.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct ConversionBuffer
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
            public byte[] Buffer;
        }


        /// <summary>
        /// Walks the public instance fields in the order reflection returns them and appends one
        /// entry per primitive leaf. Non-primitive fields recurse, so a nested struct's leaves land
        /// in the same list. Each offset is the sum of all sizes already in the list, which matches
        /// a layout with no gaps between fields, such as Pack = 1.
        /// </summary>
        private static void GetStructData(Type _Type, List<StructInfo> _List, string _Parent = "")
        {
            Type[] PrimitiveTypes =
            {
                typeof(byte),
                typeof(short),
                typeof(int),
                typeof(long),
                typeof(float),
                typeof(double),
                typeof(string),
                typeof(ushort),
                typeof(uint),
                typeof(ulong),
                typeof(bool),
                typeof(char)
            };

            FieldInfo[] Fields = _Type.GetFields().Where(_W => _W.IsStatic == false).ToArray();
            for (int Index = 0; Index < Fields.Length; Index++)
            {
                Type FieldType = Fields[Index].FieldType;
                string FieldName = Fields[Index].Name;

                // Array fields must carry a MarshalAs attribute, because element [0] of the
                // attribute list is read without a check. SizeConst gives the element count.
                if (FieldType.IsArray == true)
                {
                    Type ElementType = FieldType.GetElementType();
                    int ElementSize = Marshal.SizeOf(ElementType);
                    object SizeConst = Fields[Index].GetCustomAttributes(typeof(MarshalAsAttribute), false)[0];
                    int ArraySize = Convert.ToInt32(SizeConst.GetType().GetField("SizeConst").GetValue(SizeConst));
                    for (int I = 0; I < ArraySize; I++)
                    {
                        string ElementName = string.Format("{0}[{1}]", FieldName, I.ToString());
                        // The parent path goes after the element name. For example, element 2 of
                        // Data under parent Header is passed down as "Data[2].Header".
                        string FullElementName = string.Format("{0}{1}{2}", ElementName, string.IsNullOrEmpty(_Parent) ? string.Empty : ".", _Parent);
                        GetStructData(ElementType, _List, FullElementName);
                        // Only primitive elements become entries here. Struct elements have
                        // already added their own leaves through the recursive call above.
                        if (PrimitiveTypes.Contains(ElementType) == true)
                        {
                            int ElementOffset = _List.Sum(_S => _S.Size);
                            _List.Add(new StructInfo() { Name = ElementName, Parent = _Parent, Size = ElementSize, FieldType = ElementType, Offset = ElementOffset });
                        }
                    }
                }
                else if (PrimitiveTypes.Contains(FieldType) == false)
                {
                    string Field = string.Format("{0}{1}{2}", FieldName, string.IsNullOrEmpty(_Parent) ? string.Empty : ".", _Parent);
                    GetStructData(FieldType, _List, Field);
                }
                else
                {
                    // For a primitive with SizeConst, such as a string with SizeConst 32, the size
                    // is that count. Without SizeConst, the marshaled size of the type is used.
                    int Size = 0;
                    object[] CustomAttributes = Fields[Index].GetCustomAttributes(typeof(MarshalAsAttribute), false);
                    if (CustomAttributes != null && CustomAttributes.Length > 0)
                    {
                        FieldInfo SizeConst = CustomAttributes[0].GetType().GetField("SizeConst");
                        if (SizeConst != null)
                        {
                            Size = Convert.ToInt32(SizeConst.GetValue(CustomAttributes[0]));
                        }
                    }

                    if (Size == 0)
                    {
                        Size = Marshal.SizeOf(FieldType);
                    }

                    int Offset = _List.Sum(_S => _S.Size);
                    _List.Add(new StructInfo() { Name = FieldName, Parent = _Parent, Size = Size, FieldType = FieldType, Offset = Offset });
                }
            }
        }

        /// <summary>
        /// The names are swapped: LowerByte holds the high byte. For example, 0x1234 gives {0x12,
        /// 0x34} before any flip, which is big-endian order, so the flip runs when little-endian
        /// order is requested.
        /// </summary>
        public static byte[] UShortToBytes(ushort val, Endian Endian = Endian.Little)
        {
            byte LowerByte = (byte)(val / 0x100);
            byte UpperByte = (byte)(val % 0x100);
            bool FlipEndian = (Endian == Endian.Little);
            byte[] Result = new byte[] { LowerByte, UpperByte };
            if (FlipEndian == true)
            {
                DataConversion.FlipEndian(Result);
            }
            return Result;
        }

        /// <summary>
        /// Without a length, the whole array from _Offset is reversed. That range only fits when
        /// _Offset is 0, so a nonzero offset needs an explicit length.
        /// </summary>
        public static void FlipEndian(byte[] _Data, int _Offset = 0, int? _Length = null)
        {
            Array.Reverse(_Data, _Offset, _Length.HasValue ? _Length.Value : _Data.Length);
        }

        /// <summary>
        /// Reverses each numeric leaf in place, using the offsets from GetStructData. Strings and
        /// chars keep their order, and reversing a one-byte field changes nothing.
        /// </summary>
        private static void FlipEndian(Type _Type, byte[] _Data)
        {
            List<StructInfo> Data = new List<StructInfo>();
            GetStructData(_Type, Data);

            Type[] FlipTypes =
            {
                typeof(byte),
                typeof(short),
                typeof(int),
                typeof(long),
                typeof(float),
                typeof(double),
                typeof(ushort),
                typeof(uint),
                typeof(ulong),
                typeof(bool)
            };

            foreach (StructInfo StructInfo in Data)
            {
                if (FlipTypes.Contains(StructInfo.FieldType))
                {
                    Array.Reverse(_Data, StructInfo.Offset, StructInfo.Size);
                }
            }
        }

        public static List<StructInfo> ParseStruct(object Struct)
        {
            List<StructInfo> Data = new List<StructInfo>();
            GetStructData(Struct.GetType(), Data);
            return Data;
        }

        /// <summary>
        /// When a flip is needed, it reverses fields inside the caller's _RawData itself, so after
        /// the call that array holds the bytes in host order.
        /// </summary>
        public static T BytesToStruct<T>(byte[] _RawData, Endian _Endian = Endian.Little) where T : struct
        {
            T _Data = default(T);
            // A flip is needed when the host order differs from the requested order. For example,
            // a little-endian host that asks for Big gets true != false, which is a flip.
            bool FlipEndian = BitConverter.IsLittleEndian != (_Endian == Endian.Little);
            if (FlipEndian == true)
            {
                DataConversion.FlipEndian(typeof(T), _RawData);
            }
            // Pinning keeps the array from moving while PtrToStructure reads it through a raw
            // pointer. The handle is freed even if the read throws.
            GCHandle Handle = GCHandle.Alloc(_RawData, GCHandleType.Pinned);
            try
            {
                _Data = (T)Marshal.PtrToStructure(Handle.AddrOfPinnedObject(),
                                                  typeof(T));
            }
            finally
            {
                Handle.Free();
            }

            return _Data;
        }

        /// <summary>
        /// Marshals first, then reverses each numeric field when the requested order is not the
        /// host's, so the returned bytes are in the requested order.
        /// </summary>
        public static byte[] StructToBytes<T>(T _Data, Endian _Endian = Endian.Little) where T : struct
        {
            byte[] _RawData = new byte[Marshal.SizeOf(_Data)];
            GCHandle Handle = GCHandle.Alloc(_RawData, GCHandleType.Pinned);
            try
            {
                IntPtr Ptr = Handle.AddrOfPinnedObject();
                Marshal.StructureToPtr(_Data, Ptr, false);
            }
            finally
            {
                Handle.Free();
            }

            bool FlipEndian = BitConverter.IsLittleEndian != (_Endian == Endian.Little);
            if (FlipEndian == true)
            {
                DataConversion.FlipEndian(typeof(T), _RawData);
            }

            return _RawData;
        }

        /// <summary>
        /// Unlike the generic form, this overload fixes the length before converting.
        /// </summary>
        public static object BytesToStruct(byte[] _RawData, Type _Type, Endian _Endian = Endian.Little)
        {

            object _Data = null;
            // A shorter input is padded with zeros and a longer one is cut to the struct's size.
            // Array.Resize makes a new array, so then only that copy is flipped; an input of the
            // right length is flipped in place.
            if (_RawData.Length != Marshal.SizeOf(_Type))
            {
                Array.Resize(ref _RawData, Marshal.SizeOf(_Type));
            }

            bool FlipEndian = BitConverter.IsLittleEndian != (_Endian == Endian.Little);
            if (FlipEndian == true)
            {
                DataConversion.FlipEndian(_Type, _RawData);
            }
            GCHandle Handle = GCHandle.Alloc(_RawData, GCHandleType.Pinned);
            try
            {
                _Data = Marshal.PtrToStructure(Handle.AddrOfPinnedObject(), _Type);
            }
            finally
            {
                Handle.Free();
            }

            return _Data;
        }

        /// <summary>
        /// Non-generic twin of StructToBytes&lt;T&gt;. The field layout for the flip comes from the
        /// runtime type of _Data.
        /// </summary>
        public static byte[] StructToBytes(object _Data, Endian _Endian = Endian.Little)
        {
            byte[] _RawData = new byte[Marshal.SizeOf(_Data)];
            GCHandle Handle = GCHandle.Alloc(_RawData, GCHandleType.Pinned);
            try
            {
                IntPtr Ptr = Handle.AddrOfPinnedObject();
                Marshal.StructureToPtr(_Data, Ptr, false);
            }
            finally
            {
                Handle.Free();
            }

            bool FlipEndian = BitConverter.IsLittleEndian != (_Endian == Endian.Little);
            if (FlipEndian == true)
            {
                DataConversion.FlipEndian(_Data.GetType(), _RawData);
            }

            return _RawData;
        }


        /// <summary>
        /// Returns SizeConst when the field has it and it is nonzero, otherwise the marshaled size
        /// of the field type. For an array that is the element count, so a short[] with SizeConst 4
        /// gives 4, not 8 bytes.
        /// </summary>
        public static int GetFieldLength(object Struct, string FieldName)
        {
            FieldInfo FieldInfo = Struct.GetType().GetField(FieldName);
            int Size = 0;
            MarshalAsAttribute CustomAttributes = (MarshalAsAttribute)FieldInfo.GetCustomAttributes(typeof(MarshalAsAttribute), false).FirstOrDefault();
            if (CustomAttributes != null)
            {
                Size = CustomAttributes.SizeConst;
            }

            if (Size == 0)
            {
                Size = Marshal.SizeOf(FieldInfo.FieldType);
            }

            return Size;
        }

        public static T GetValue<T>(byte[] _RawData, int _Offset = 0, int _Length = 0, Endian _Endian = Endian.Little)
        {
            // The reversal below works on this copy, so the caller's buffer is not changed.
            byte[] RawData = new byte[_RawData.Length];
            _RawData.CopyTo(RawData, 0);

            T _Data = default(T);
            if (typeof(T) == typeof(string))
            {
                // For string, this gives the bytes as hex pairs joined with dashes, such as
                // "12-34". A _Length of 0 gives an empty string.
                _Data = (T)(Object)BitConverter.ToString(_RawData, _Offset, _Length);
            }
            else
            {
                bool FlipEndian = BitConverter.IsLittleEndian != (_Endian == Endian.Little);
                if (FlipEndian == true)
                {
                    // Reverses only the bytes of one T starting at _Offset. For example, an int at
                    // offset 4 reverses bytes 4 through 7.
                    Array.Reverse(RawData, _Offset, Marshal.SizeOf(typeof(T)));
                }

                // Any type that is not in this list, bool among them, comes back as default(T).
                if (_Data.GetType() == typeof(byte))
                {
                    _Data = (T)(Object)RawData[_Offset];
                }
                else if (_Data.GetType() == typeof(short))
                {
                    _Data = (T)(Object)BitConverter.ToInt16(RawData, _Offset);
                }
                else if (_Data.GetType() == typeof(int))
                {
                    _Data = (T)(Object)BitConverter.ToInt32(RawData, _Offset);
                }
                else if (_Data.GetType() == typeof(long))
                {
                    _Data = (T)(Object)BitConverter.ToInt64(RawData, _Offset);
                }
                else if (_Data.GetType() == typeof(float))
                {
                    _Data = (T)(Object)BitConverter.ToSingle(RawData, _Offset);
                }
                else if (_Data.GetType() == typeof(double))
                {
                    _Data = (T)(Object)BitConverter.ToDouble(RawData, _Offset);
                }
                else if (_Data.GetType() == typeof(ushort))
                {
                    _Data = (T)(Object)BitConverter.ToUInt16(RawData, _Offset);
                }
                else if (_Data.GetType() == typeof(uint))
                {
                    _Data = (T)(Object)BitConverter.ToUInt32(RawData, _Offset);
                }
                else if (_Data.GetType() == typeof(ulong))
                {
                    _Data = (T)(Object)BitConverter.ToUInt64(RawData, _Offset);
                }
            }

            return _Data;
        }

        public static object GetValue(byte[] _RawData, Type _Type, int _Offset = 0, int _Length = 0, Endian _Endian = Endian.Little)
        {
            byte[] RawData = new byte[_RawData.Length];
            _RawData.CopyTo(RawData, 0);

            Object _Data = null;
            if (_Type == typeof(string))
            {
                // Each byte becomes the char with the same code, and NULs at either end are
                // trimmed. For example, bytes 41 42 00 00 give "AB".
                _Data = new string(new ArraySegment<byte>(_RawData, _Offset, _Length).Select(_S => (char)_S).ToArray()).Trim('\0');
            }
            else
            {
                bool FlipEndian = BitConverter.IsLittleEndian != (_Endian == Endian.Little);
                if (FlipEndian == true)
                {
                    Array.Reverse(RawData, _Offset, Marshal.SizeOf(_Type));
                }

                if (_Type == typeof(byte))
                {
                    // A byte is returned as a char, or as an empty string when it is zero, so the
                    // caller receives either type. Types that are not listed return null.
                    byte Data = RawData[_Offset];
                    if (Data != 0)
                    {
                        _Data = (char)Data;
                    }
                    else
                    {
                        _Data = string.Empty;
                    }
                }
                else if (_Type == typeof(short))
                {
                    _Data = BitConverter.ToInt16(RawData, _Offset);
                }
                else if (_Type == typeof(int))
                {
                    _Data = BitConverter.ToInt32(RawData, _Offset);
                }
                else if (_Type == typeof(long))
                {
                    _Data = BitConverter.ToInt64(RawData, _Offset);
                }
                else if (_Type == typeof(float))
                {
                    _Data = BitConverter.ToSingle(RawData, _Offset);
                }
                else if (_Type ==typeof(double))
                {
                    _Data = (Object)BitConverter.ToDouble(RawData, _Offset);
                }
                else if (_Type == typeof(ushort))
                {
                    _Data = BitConverter.ToUInt16(RawData, _Offset);
                }
                else if (_Type == typeof(uint))
                {
                    _Data = BitConverter.ToUInt32(RawData, _Offset);
                }
                else if (_Type == typeof(ulong))
                {
                    _Data = BitConverter.ToUInt64(RawData, _Offset);
                }
            }

            return _Data;
        }

        /// <summary>
        /// Marshals one value and returns exactly its marshaled size in bytes. The flip reverses
        /// the whole result, which suits a single scalar: on a little-endian host an int 1 asked
        /// for in Big order gives 00 00 00 01.
        /// </summary>
        public static byte[] GetBytes(object _Data, Endian _Endian = Endian.Little)
        {
            Type Type = _Data.GetType();

            byte[] RawData = new byte[Marshal.SizeOf(typeof(ConversionBuffer))];
            GCHandle Handle = GCHandle.Alloc(RawData, GCHandleType.Pinned);
            try
            {
                IntPtr Ptr = Handle.AddrOfPinnedObject();
                Marshal.StructureToPtr(_Data, Ptr, false);
            }
            finally
            {
                Handle.Free();
            }

            // Cuts the 512-byte scratch array down to the value's own size.
            Array.Resize(ref RawData, Marshal.SizeOf(Type));

            bool FlipEndian = BitConverter.IsLittleEndian != (_Endian == Endian.Little);
            if (FlipEndian == true)
            {
                DataConversion.FlipEndian(RawData);
            }

            return RawData;
        }

        /// <summary>
        /// Reads DateInt as whole seconds from the base date in the code, so 86400 gives one day
        /// later. The resulting DateTime has an unspecified kind.
        /// </summary>
        public static DateTime IntToDateTime(uint DateInt)
        {
            return new DateTime(1970, 1, 1).AddSeconds(DateInt);
        }

        public static uint DateTimeToInt(DateTime Date)
        {
            // Flooring drops fractions of a second. Convert.ToUInt32 throws OverflowException for
            // a date before the base or beyond the uint range of seconds.
            return Convert.ToUInt32(Math.Floor((Date - new DateTime(1970, 1, 1)).TotalSeconds));
        }

        /// <summary>
        /// Each byte takes four characters ("XX, "), so lines are cut every _LineLength * 4
        /// characters, and _LineLength must be positive. For example, {1,2,3} with _LineLength 2
        /// gives "01, 02, " then "03". A null buffer prints as "00".
        /// </summary>
        public static string GetBytesString(byte[] _Buffer, int _LineLength)
        {
            if (_Buffer == null)
            {
                _Buffer = new byte[1];
            }

            int _LineChars = _LineLength * 4;
            string _Data = string.Join(", ", _Buffer.Select(_S => _S.ToString("X2")));

            return string.Join("\r\n", Enumerable.Range(0, (_Data.Length + _LineChars - 1) / _LineChars).Select(_S =>
            {
                return _Data.Substring(_S * _LineChars, Math.Min(_LineChars, _Data.Length - _S * _LineChars));
            }));
        }

        /// <summary>
        /// The name must not be empty, because Name[0] is read without a check.
        /// </summary>
        public static string GetFriendlyFieldName(string _FieldName)
        {
            string Name = _FieldName.Replace("_", " ");

            StringBuilder Result = new StringBuilder(Name.Length * 2);
            Result.Append(Name[0]);
            for (int I = 1; I < Name.Length; ++I)
            {
                // A space goes before a capital that follows a lower-case letter or a digit. For
                // example, "HTTPServer" becomes "HTTP Server" and "maxValue" becomes "max Value".
                if (char.IsUpper(Name[I]) && Name[I - 1] != ' ' && !char.IsUpper(Name[I - 1])) 
                    Result.Append(' ');
                Result.Append(Name[I]);
                // A space is also put after a run of capitals when its next capital starts a lower
                // case word, which splits an acronym from the word that follows it.
                if (I < Name.Length - 2 && char.IsUpper(Name[I]) && char.IsUpper(Name[I + 1]) && char.IsLower(Name[I + 2]))
                    Result.Append(' ');
            }

            Name = Result.ToString();

            return Name;
        }

        /// <summary>
        /// Divides by 1024 until the value is below 1024 or the suffix reaches GB, then prints at
        /// most one decimal. For example, 1536 gives "1.5KB", 0 gives "0B", and 5 TB stays in GB as
        /// "5120GB".
        /// </summary>
        public static string GetLenghtString(long _Length)
        {
            string[] Suffixes = { "B", "KB", "MB", "GB" };

            double Length = _Length;
            long SuffixIndex = 0;

            while (Length >= 1024 && SuffixIndex + 1 < Suffixes.Length)
            {
                ++SuffixIndex;
                Length /= 1024;
            }

            return string.Format("{0:0.#}{1}", Length, Suffixes[SuffixIndex]);
        }

        public static bool VerifyMD5(string _FilePath, string _Hash)
        {
            bool Result = true;

            try
            {
                string ExtractedHash = null;
                using (MD5 MD5 = MD5.Create())
                {
                    using (Stream Stream = File.OpenRead(_FilePath))
                    {
                        // The hash is turned into lower-case hex with no dashes, such as
                        // "d41d8c...".
                        ExtractedHash = BitConverter.ToString(MD5.ComputeHash(Stream)).Replace("-", "").ToLower();
                    }
                }

                // The comparison is case-sensitive, so _Hash must be in lower case to match. Any
                // exception, such as a missing file, makes the result false.
                Result = string.Compare(ExtractedHash, _Hash) == 0;
            }
            catch(Exception)
            {
                Result = false;
            }

            return Result;
        }
    }
}
