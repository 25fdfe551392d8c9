/*
 * Exercises SerialCommunication against the instrument script: plain writes, replies raised
 * through MessageReceived, pausing that event, the read-back calls that bypass it, speed changes
 * and a port that never opens. The remaining tests need no port: CheckState's prompt rules are fed
 * literal replies, and PCMHandler's sizes and block layout are read through reflection, since
 * those members are not public.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Terminal;
using Xunit;

namespace Tests
{
    /// <summary>
    /// SerialCommunication against the instrument stand-in, and the rules DeviceHelper rests on.
    /// </summary>
    public class SerialTests
    {
        /// <summary>
        /// Polls every 50 ms until the joined messages contain Expected or Milliseconds pass, and
        /// returns the text either way, so a timeout shows up as a failed Contains that reports
        /// what did arrive.
        /// </summary>
        private static String WaitForMessages(List<String> Messages, String Expected, int Milliseconds = 5000)
        {
            Stopwatch _Watch = Stopwatch.StartNew();
            while (!Joined(Messages).Contains(Expected) && _Watch.ElapsedMilliseconds < Milliseconds) Thread.Sleep(50);
            return Joined(Messages);
        }

        private static String Joined(List<String> Messages)
        {
            // Takes the same lock as the MessageReceived handler, which adds to the list while the
            // test reads it.
            lock (Messages) return String.Concat(Messages);
        }

        [Fact]
        public void WritesReadsAndRaisesMessages()
        {
            using (Instrument _Instrument = new Instrument())
            {
                SerialCommunication _Serial = _Instrument.Serial;
                List<String> _Messages = new List<String>();
                _Serial.MessageReceived += (_s, _e) => { lock (_Messages) _Messages.Add(_e.Message); };
                Assert.True(_Serial.IsOpen);

                Assert.True(_Serial.Write(String.Empty));
                Assert.Contains("Selection", WaitForMessages(_Messages, "Selection"));

                // Paused, nothing is raised; on resume the waiting bytes arrive.
                _Serial.PauseDataReceive();
                // Cleared after pausing, so text raised before the pause cannot be mistaken for a
                // paused arrival.
                lock (_Messages) _Messages.Clear();
                Assert.True(_Serial.WriteBytes(new byte[] { 13 }));
                // One second leaves time for the reply to arrive; with receiving paused it must
                // not be raised.
                Thread.Sleep(1000);
                Assert.Empty(_Messages);
                _Serial.ResumeDataReceive();
                // Waiting for "Selection", the prompt that ends the menu, makes sure the whole
                // reply held back during the pause has been raised.
                Assert.Contains("Main Menu", WaitForMessages(_Messages, "Selection"));

                // Replies read by WriteAndRead are not raised as messages.
                lock (_Messages) _Messages.Clear();
                Assert.Contains("Selection", _Serial.WriteAndRead(String.Empty, 300));
                // The instrument echoes what is sent: asking for one byte after 'x' returns 'x',
                // and two after "ab" return "ab".
                Assert.Equal(new byte[] { (byte)'x' }, _Serial.WriteAndReadBytes(new byte[] { (byte)'x' }, 1, 100));
                Assert.Equal(Encoding.ASCII.GetBytes("ab"), _Serial.WriteAndReadBytesGen3(Encoding.ASCII.GetBytes("ab"), 2, 300));
                // The wait gives late events time to arrive before checking that none were raised.
                Thread.Sleep(500);
                Assert.Empty(_Messages);

                _Serial.ChangeSpeed(SerialCommunication.BaudRates.n038400);
                Assert.True(_Serial.IsOpen);
                Assert.Equal(38400, _Serial.iPort.BaudRate);
                // Reset reopens the given port at the new rate, and the instrument still answers
                // at 19200.
                _Serial.Reset(_Instrument.PortName, SerialCommunication.BaudRates.n019200);
                Assert.True(_Serial.IsOpen);
                Assert.Equal(19200, _Serial.iPort.BaudRate);
                Assert.Contains("Selection", _Serial.WriteAndRead(String.Empty, 300));

                // A connection whose encoding is never set reads text too.
                _Serial.Close();
                // Built from the port name alone, leaving every other setting at its default.
                SerialCommunication _Plain = new SerialCommunication(_Instrument.PortName);
                Assert.Contains("Selection", _Plain.WriteAndRead(String.Empty, 300));
                _Plain.Close();
            }
        }

        [Fact]
        public void StaysClosedOnAPortThatCannotBeOpened()
        {
            // Construction on a path that cannot be opened does not throw; the connection reports
            // closed, Write returns false and WriteAndRead returns the "Serial Error" text.
            SerialCommunication _Serial = new SerialCommunication("/tmp/no-such-port");
            Assert.False(_Serial.IsOpen);
            Assert.False(_Serial.Write("x"));
            Assert.Equal("Serial Error", _Serial.WriteAndRead("x", 0, false));
            Assert.NotNull(SerialCommunication.GetSerialPorts());
        }

        [Fact]
        public void RecognisesPrompts()
        {
            // CheckState reads only the reply text, so no connection is needed.
            DeviceHelper _Device = new DeviceHelper(null);
            // MainMenu needs "Selection" followed later by "?"; what lies between, as "  [ ] ",
            // does not matter, while "Selection" alone fails.
            Assert.True(_Device.CheckState(DeviceHelper.States.MainMenu, "x\r\nSelection  [ ] ? "));
            Assert.True(_Device.CheckState(DeviceHelper.States.MainMenu, "Selection ?"));
            Assert.False(_Device.CheckState(DeviceHelper.States.MainMenu, "Selection"));
            // Exact states must end the reply.
            Assert.True(_Device.CheckState(DeviceHelper.States.GUI, "info\r\n>"));
            Assert.False(_Device.CheckState(DeviceHelper.States.GUI, ">x"));
            Assert.True(_Device.CheckState(DeviceHelper.States.Pico, "\r\nC:\\>"));
            Assert.True(_Device.CheckState(DeviceHelper.States.Pico, "TOM8>"));
            // A trailing space after the prompt breaks an exact match.
            Assert.False(_Device.CheckState(DeviceHelper.States.Pico, "C:\\> "));
            Assert.True(_Device.CheckState(DeviceHelper.States.Asleep, "??"));
            Assert.True(_Device.CheckState(DeviceHelper.States.TimePrompt, "Change [N] ? "));
            Assert.True(_Device.CheckState(DeviceHelper.States.GUIcommandError, "Invalid Command\r\n>"));
            // A state with no entry makes the lookup throw KeyNotFoundException rather than return
            // false.
            Assert.Throws<KeyNotFoundException>(() => _Device.CheckState(DeviceHelper.States.Unknown, ""));
        }

        [Fact]
        public void SplitsProgramsIntoBlocks()
        {
            // For this type code and address, 100000 text bytes give a 131072-byte transfer in 128
            // blocks of 1024; 131072 text bytes give 196608, so the expected sizes are whole 64
            // KiB units, one more than the text fills: 100000 gives 2 units, 131072 gives 3.
            DeviceHelper.PCMHandler _Program = new DeviceHelper.PCMHandler() { typeCode = 0x600B, textBytes = 100000, textAddr = 14942208 };
            Assert.Equal(131072, Internal<int>(_Program, "TransferSize"));
            Assert.Equal(128, Internal<int>(_Program, "BlockCount"));
            _Program.textBytes = 131072;
            Assert.Equal(196608, Internal<int>(_Program, "TransferSize"));
            // Below the adjusting address, and for other type codes, the size is the program's own.
            _Program.textAddr = 0;
            Assert.Equal(131072, Internal<int>(_Program, "TransferSize"));
            _Program = new DeviceHelper.PCMHandler() { typeCode = 0x401B, textBytes = 99000, dataBytes = 1000, textAddr = 14942208 };
            // With type 0x401B the size is text plus data: 99000 + 1000 = 100000.
            Assert.Equal(100000, Internal<int>(_Program, "TransferSize"));
            Assert.Equal(65536, Internal<int>(_Program, "StartAddress"));

            // The last block is cut to what is left, with its length in front and two zeros behind.
            byte[] _Block = (byte[])typeof(DeviceHelper.PCMHandler).GetMethod("GetBlock", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(_Program, new Object[] { new MemoryStream(new byte[100028]), 97, true });
            // With 1024-byte blocks, block 97 starts at 99328 of the 100000-byte transfer and
            // holds 672 bytes; the 2-byte length 0x02A0 in front and 2 zeros behind make 676.
            Assert.Equal(672 + 4, _Block.Length);
            Assert.Equal(new byte[] { 0x02, 0xA0 }, _Block.Take(2));
            Assert.Equal(new byte[2], _Block.Skip(674));
        }

        private static T Internal<T>(Object Instance, String Property)
        {
            // Reads a non-public instance property by name; with a wrong name GetProperty returns
            // null and the call fails.
            return (T)Instance.GetType().GetProperty(Property, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Instance);
        }
    }
}
