/*
 * Checks the conversion helpers against fixed inputs and the exact bytes or strings they must
 * give. The structure test packs two small records with one-byte packing and compares their byte
 * images in both orders. The value and display tests read from a four-byte array, format hex
 * dumps, names and sizes, and check MD5 digests. The converter test drives a grid converter
 * through a hand-built descriptor context, and the last test touches the clipboard, platform and
 * folder helpers.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Terminal;
using Xunit;

namespace Tests
{
    /// <summary>
    /// DataConversion, the property-grid converters and the helpers the windows use.
    /// </summary>
    public class ConversionTests
    {
        /// <summary>
        /// Pack = 1 leaves no gaps: Id takes bytes 0–1, Count 2–5, the two Values 6–9 and Name
        /// 10–13, 14 bytes in all, as the expected arrays below follow.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Record
        {
            public short Id;
            public int Count;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public ushort[] Values;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
            public string Name;
        }

        /// <summary>
        /// Marshalled, On is a four-byte BOOL and Letter a one-byte ANSI char, giving offsets 0, 4
        /// and 5 and a 9-byte image.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Flagged
        {
            public bool On;
            public char Letter;
            public int Count;
        }

        [Fact]
        public void ConvertsStructuresInEitherByteOrder()
        {
            Record _Record = new Record() { Id = 0x0102, Count = 0x03040506, Values = new ushort[] { 0x0708, 0x090A }, Name = "AB" };
            byte[] _Big = DataConversion.StructToBytes(_Record, DataConversion.Endian.Big);
            // Big-endian keeps each field's bytes in value order, e.g. Count 0x03040506 becomes 3,
            // 4, 5, 6; "AB" fills two of Name's four bytes and the rest are zero.
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 65, 66, 0, 0 }, _Big);
            // Without an order the output is little-endian: each numeric field is reversed, e.g.
            // Id becomes 2, 1, while Name's bytes stay as they are.
            Assert.Equal(new byte[] { 2, 1, 6, 5, 4, 3, 8, 7, 10, 9, 65, 66, 0, 0 }, DataConversion.StructToBytes((Object)_Record));

            // A clone is passed so the call never works on _Big, which the assertions above
            // checked.
            Record _Back = DataConversion.BytesToStruct<Record>((byte[])_Big.Clone(), DataConversion.Endian.Big);
            Assert.Equal(_Record.Count, _Back.Count);
            Assert.Equal(_Record.Values, _Back.Values);
            Assert.Equal("AB", _Back.Name);
            // Short input is padded with zeros.
            Assert.Equal(0x0102, ((Record)DataConversion.BytesToStruct(new byte[] { 1, 2 }, typeof(Record), DataConversion.Endian.Big)).Id);

            // ParseStruct lists array elements one by one, each with its own offset and size,
            // while the fixed string counts as one 4-byte field.
            Assert.Equal(new[] { "Id:0:2", "Count:2:4", "Values[0]:6:2", "Values[1]:8:2", "Name:10:4" },
                DataConversion.ParseStruct(_Record).Select(_S => String.Format("{0}:{1}:{2}", _S.Name, _S.Offset, _S.Size)));
            Assert.Equal(4, DataConversion.GetFieldLength(_Record, "Name"));
            Assert.Equal(4, DataConversion.GetFieldLength(_Record, "Count"));

            // Bool (4 bytes) and char (1 byte) fields take their room, so later fields stay in place.
            Flagged _Flagged = new Flagged() { On = true, Letter = 'A', Count = 0x01020304 };
            Assert.Equal(new[] { "On:0:4", "Letter:4:1", "Count:5:4" }, DataConversion.ParseStruct(_Flagged).Select(_S => String.Format("{0}:{1}:{2}", _S.Name, _S.Offset, _S.Size)));
            // true becomes 0, 0, 0, 1 in big-endian order, and 'A' is the single byte 65.
            Assert.Equal(new byte[] { 0, 0, 0, 1, 65, 1, 2, 3, 4 }, DataConversion.StructToBytes(_Flagged, DataConversion.Endian.Big));

            Assert.Equal(new byte[] { 0x34, 0x12 }, DataConversion.UShortToBytes(0x1234));
            Assert.Equal(new byte[] { 0x12, 0x34 }, DataConversion.UShortToBytes(0x1234, DataConversion.Endian.Big));
        }

        [Fact]
        public void ReadsAndWritesValues()
        {
            byte[] _Bytes = { 0x00, 0x01, 0x02, 0x41 };
            // Offset 1 reads the bytes 0x01 and 0x02: big-endian gives 0x0102, the default order
            // 0x0201.
            Assert.Equal(0x0102, DataConversion.GetValue<short>(_Bytes, 1, 0, DataConversion.Endian.Big));
            Assert.Equal(0x0201, DataConversion.GetValue<short>(_Bytes, 1));
            Assert.Equal("01-02", DataConversion.GetValue<string>(_Bytes, 1, 2));
            Assert.Equal((short)0x0102, DataConversion.GetValue(_Bytes, typeof(short), 1, 0, DataConversion.Endian.Big));
            // A byte read through the Type overload comes back as a char, so 0x41 gives 'A', while
            // a zero byte gives an empty string.
            Assert.Equal('A', DataConversion.GetValue(_Bytes, typeof(byte), 3));
            Assert.Equal(String.Empty, DataConversion.GetValue(_Bytes, typeof(byte), 0));
            // The expected text has no character for the leading zero byte, only 1, 2 and 'A'.
            Assert.Equal("\u0001\u0002A", DataConversion.GetValue(_Bytes, typeof(string), 0, 4));
            Assert.Equal(new byte[] { 0, 0, 1, 2 }, DataConversion.GetBytes(0x0102, DataConversion.Endian.Big));

            DateTime _Date = new DateTime(2024, 3, 5, 12, 30, 0);
            // Time is kept in whole seconds, so adding 900 ms still round-trips to the original
            // value; a 1969 date throws OverflowException.
            Assert.Equal(_Date, DataConversion.IntToDateTime(DataConversion.DateTimeToInt(_Date.AddMilliseconds(900))));
            Assert.Throws<OverflowException>(() => DataConversion.DateTimeToInt(new DateTime(1969, 1, 1)));
        }

        [Fact]
        public void FormatsForDisplay()
        {
            // Hex is upper-case with two digits, entries end with ", " and a line break follows
            // every second one; null input prints "00".
            Assert.Equal("00, 01, \r\n0A", DataConversion.GetBytesString(new byte[] { 0, 1, 10 }, 2));
            Assert.Equal("00", DataConversion.GetBytesString(null, 4));
            Assert.Equal("Max Value ID Count", DataConversion.GetFriendlyFieldName("MaxValueID_Count"));
            // Sizes below 1024 keep the B unit; 1536 / 1024 = 1.5 gives 1.5KB, and 2·1024³ gives
            // 2GB.
            Assert.Equal("1.5KB", DataConversion.GetLenghtString(1536));
            Assert.Equal("1023B", DataConversion.GetLenghtString(1023));
            Assert.Equal("2GB", DataConversion.GetLenghtString(2L * 1024 * 1024 * 1024));

            String _File = Path.GetTempFileName();
            File.WriteAllText(_File, "abc");
            // The digest comparison is case-sensitive: the lower-case digest matches, the same
            // digest in upper case does not, and a missing file gives false rather than an
            // exception.
            Assert.True(DataConversion.VerifyMD5(_File, "900150983cd24fb0d6963f7d28e17f72"));
            Assert.False(DataConversion.VerifyMD5(_File, "900150983CD24FB0D6963F7D28E17F72"));
            Assert.False(DataConversion.VerifyMD5(_File + "x", "900150983cd24fb0d6963f7d28e17f72"));
            File.Delete(_File);
        }

        public class Selection
        {
            /// <summary>
            /// The two arrays give each 4-byte chunk of Names a minimum and a maximum; chunk 2's
            /// minimum of 5 is above its maximum of 1.
            /// </summary>
            [NativeCodeLinkedArray(4, "Names", new short[] { 0, 0, 5, 0 }, new short[] { 0, 9, 1, 9 })]
            [TypeConverter(typeof(ShortArrayLinkedStringListConverter))]
            public short[] Chosen { get; set; }
            public byte[] Names { get; set; }
        }

        /// <summary>
        /// Gives the converter only the edited object and the property's descriptor; it reports no
        /// container and no services.
        /// </summary>
        private class Context : ITypeDescriptorContext
        {
            public Object Instance { get; set; }
            public PropertyDescriptor PropertyDescriptor { get; set; }
            public IContainer Container { get { return null; } }
            public Object GetService(Type serviceType) { return null; }
            public void OnComponentChanged() { }
            public bool OnComponentChanging() { return true; }
        }

        [Fact]
        public void ConvertsPropertyGridValues()
        {
            Assert.Equal("ON", new OnOffConverter().ConvertTo(true, typeof(String)));
            Assert.Equal("OFF", new OnOffConverter().ConvertTo(false, typeof(String)));
            // Lower-case "on" converts to false.
            Assert.Equal(false, new OnOffConverter().ConvertFrom("on"));
            Assert.Equal("Yes", new YesNoConverter().ConvertTo(true, typeof(String)));
            Assert.Equal(true, new YesNoConverter().ConvertFrom("Yes"));

            // Chunk 0 holds the current name; chunks 1 and 3 are offered, chunk 2 has min above max.
            Selection _Selection = new Selection() { Chosen = new short[] { 1, 1, 0, 0 }, Names = System.Text.Encoding.ASCII.GetBytes("one\0one\0two\0thr\0") };
            Context _Context = new Context() { Instance = _Selection, PropertyDescriptor = TypeDescriptor.GetProperties(_Selection)["Chosen"] };
            TypeConverter _Converter = _Context.PropertyDescriptor.Converter;
            Assert.True(_Converter.GetStandardValuesSupported(_Context));
            // Only chunks 1 and 3 are offered, each shown as its index and its name without the
            // trailing zero.
            Assert.Equal(new[] { "[1, one]", "[3, thr]" }, _Converter.GetStandardValues(_Context).Cast<Object>().Select(_V => _V.ToString()));
            Assert.Equal("one", _Converter.ConvertTo(_Context, null, _Selection.Chosen, typeof(String)));
            // With no entry chosen, or one that is not offered, the name is empty.
            Assert.Equal(String.Empty, _Converter.ConvertTo(_Context, null, new short[4], typeof(String)));
            Assert.Equal(String.Empty, _Converter.ConvertTo(_Context, null, new short[] { 2, 0, 1, 0 }, typeof(String)));
            // Choosing chunk 3 puts 3 in element 0 and 1 in element 3, and copies that chunk's
            // name into chunk 0 of Names.
            Assert.Equal(new short[] { 3, 0, 0, 1 }, _Converter.ConvertFrom(_Context, null, "[3, thr]"));
            Assert.Equal("thr\0", System.Text.Encoding.ASCII.GetString(_Selection.Names, 0, 4));
        }

        [Fact]
        public void HelpsWithClipboardPlatformAndFolders()
        {
            Assert.Equal(ControlHelper.Platform.Linux, ControlHelper.GetPlatform());
            ControlHelper.SendToClipboard("clip " + Environment.TickCount);
            String _Expected = ControlHelper.GetFromClipBoard();
            Assert.StartsWith("clip ", _Expected);
            ControlHelper.SendToClipboard(String.Empty);
            // Sending an empty string leaves the clipboard as it was, so the earlier text is read
            // back.
            Assert.Equal(_Expected, ControlHelper.GetFromClipBoard());
            Assert.True(Directory.Exists(ControlHelper.ApplicationDirectory));

            // A status label built inside Ui.Run must have a top margin of 4 and no other margin.
            Ui.Run(() => Assert.Equal(new Padding(0, 4, 0, 0), new CustomToolStripStatusLabel().Margin));
        }
    }
}
