/*
 * Enters PicoDOS on an Instrument and uploads program files through DeviceHelper. Each upload is
 * checked by comparing the file the instrument side saved, found through ReceivedFile, with the
 * bytes sent. Tests also check UploadProgress events and the baud rate left on the serial port.
 * MakeProgram writes binary programs behind a serialised PCMHandler; the S-record test writes a
 * text file. Each test disposes its Instrument and deletes its program file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Terminal;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Program uploads from PicoDOS to the instrument stand-in, which keeps what it received.
    /// </summary>
    public class UploadTests
    {
        /// <summary>
        /// A program file: the 28-byte big-endian PCMHandler header, padded to 36 bytes for an
        /// app, then its data.
        /// </summary>
        public static String MakeProgram(short TypeCode, int TextBytes, int DataBytes, int TextAddress, out byte[] Data)
        {
            // Only type code 0x600B gets 8 zero bytes between the header and the data; every other
            // code has the data follow the header directly.
            byte[] _Padding = new byte[TypeCode == 0x600B ? 8 : 0];
            DeviceHelper.PCMHandler _Header = new DeviceHelper.PCMHandler() { typeCode = TypeCode, textBytes = TextBytes, dataBytes = DataBytes, textAddr = TextAddress };
            // Byte i is i*7 mod 253: i=1 gives 7 and i=40 gives 280-253=27. Values stay in 0..252,
            // so data never equals the 0xFF filler checked in the app test.
            Data = Enumerable.Range(0, TextBytes + DataBytes).Select(_I => (byte)(_I * 7 % 253)).ToArray();
            String _Path = Path.GetTempFileName() + ".run";
            // The header goes out big-endian, followed by the padding and then the
            // TextBytes+DataBytes data bytes.
            File.WriteAllBytes(_Path, DataConversion.StructToBytes(_Header, DataConversion.Endian.Big).Concat(_Padding).Concat(Data).ToArray());
            return _Path;
        }

        [Fact]
        public void UploadsABlockProgram()
        {
            using (Instrument _Instrument = new Instrument())
            {
                DeviceHelper _Device = _Instrument.Device;
                byte[] _Data;
                String _Program = MakeProgram(0x401B, 2000, 500, 0, out _Data);
                List<DeviceHelper.DataTransferEventArgs> _Progress = new List<DeviceHelper.DataTransferEventArgs>();
                _Device.UploadProgress += (_s, _e) => _Progress.Add(_e);

                Assert.True(_Device.EnterPicoDos("admin"));
                // The 2500 bytes arrive in three progress events ending at 100 percent. Afterwards
                // the port is back at 9600 although the transfer asked for 115200.
                Assert.True(_Device.UploadProgram_CF2(_Program, SerialCommunication.BaudRates.n115200));
                Assert.Equal(_Data, File.ReadAllBytes(_Instrument.ReceivedFile("image.bin")));
                Assert.Equal(3, _Progress.Count);
                Assert.Equal(100, _Progress.Last().PercentComplete);
                Assert.Equal(SerialCommunication.BaudRates.n009600, _Instrument.Serial.iBaudRate);

                // Deleting the image makes the second method's result depend only on its own
                // upload.
                File.Delete(_Instrument.ReceivedFile("image.bin"));
                Assert.True(_Device.UploadProgram_Original(_Program, SerialCommunication.BaudRates.n057600));
                Assert.Equal(_Data, File.ReadAllBytes(_Instrument.ReceivedFile("image.bin")));
                // A true result here shows the device still answers at the PicoDOS prompt after
                // both uploads.
                Assert.True(_Device.SendCR(DeviceHelper.States.Pico));
                File.Delete(_Program);
            }
        }

        [Fact]
        public void UploadsAnAppPaddedToWholeBanks()
        {
            using (Instrument _Instrument = new Instrument())
            {
                byte[] _Data;
                String _Program = MakeProgram(0x600B, 3000, 100, 14942208, out _Data);
                Assert.True(_Instrument.Device.EnterPicoDos("admin"));
                Assert.True(_Instrument.Device.UploadProgram_CF2(_Program, SerialCommunication.BaudRates.n115200));
                byte[] _Image = File.ReadAllBytes(_Instrument.ReceivedFile("image.bin"));
                // An app's data starts at byte 36, and its size is rounded up to 65536.
                Assert.Equal(65536, _Image.Length);
                Assert.Equal(_Data, _Image.Take(_Data.Length));
                // Bytes 5000 to 5099 lie past the 3100 data bytes, and the filler there is 0xFF.
                Assert.Equal(Enumerable.Repeat((byte)0xFF, 100), _Image.Skip(5000).Take(100));
                Assert.Equal(new byte[] { 0x41, 0x70, 0x70, 0x42 }, _Image.Skip(65536 - 32).Take(4));
                // The last four bytes equal 65536 written big-endian, the length of the image.
                Assert.Equal(new byte[] { 0x00, 0x01, 0x00, 0x00 }, _Image.Skip(65536 - 4).Take(4));
                File.Delete(_Program);
            }
        }

        [Fact]
        public void UploadsSRecords()
        {
            using (Instrument _Instrument = new Instrument())
            {
                DeviceHelper _Device = _Instrument.Device;
                String _Program = Path.GetTempFileName() + ".ahx";
                List<String> _Records = new List<String>() { "S00600004844521B" };
                // Each S1 line has count byte 13 hex (19) and a 16-bit address stepping by 16,
                // from 0000 up to 03B0 for i=59. The address is followed by 16 bytes of A5.
                for (int i = 0; i < 60; i++) _Records.Add(String.Format("S113{0:X4}{1}00", i * 16, String.Concat(Enumerable.Repeat("A5", 16))));
                _Records.Add("S9030000FC");
                File.WriteAllLines(_Program, _Records);
                List<DeviceHelper.DataTransferEventArgs> _Progress = new List<DeviceHelper.DataTransferEventArgs>();
                _Device.UploadProgress += (_s, _e) => _Progress.Add(_e);

                Assert.True(_Device.EnterPicoDos("admin"));
                Assert.True(_Device.UploadProgram_TT8(_Program, SerialCommunication.BaudRates.n057600));
                // The instrument keeps the records as text, so the saved lines must equal the
                // written lines one for one, header and end record included.
                Assert.Equal(_Records, File.ReadAllLines(_Instrument.ReceivedFile("records.txt")));
                Assert.Equal(100, _Progress.Last().PercentComplete);
                Assert.True(_Progress.Count >= 3);
                File.Delete(_Program);
            }
        }

        [Fact]
        public void UploadFailsOutsidePicoDos()
        {
            using (Instrument _Instrument = new Instrument())
            {
                byte[] _Data;
                String _Program = MakeProgram(0x401B, 100, 0, 0, out _Data);
                // PicoDOS was never entered, so both uploads fail and the port stays at 9600.
                Assert.False(_Instrument.Device.UploadProgram_CF2(_Program, SerialCommunication.BaudRates.n115200));
                Assert.False(_Instrument.Device.UploadProgram_TT8(_Program));
                Assert.Equal(SerialCommunication.BaudRates.n009600, _Instrument.Serial.iBaudRate);
                File.Delete(_Program);
            }
        }
    }
}
