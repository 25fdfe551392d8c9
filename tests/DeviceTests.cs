/*
 * Drives DeviceHelper through whole sessions with an Instrument object, which a using block
 * disposes after each test. Options given to the Instrument constructor, such as a configuration,
 * serial number or password, are then checked against the answers DeviceHelper returns. The tests
 * cover the menu states and the moves between them, GUI mode with a baud-rate change, device info
 * and the clock, XModem uploads and downloads of known sizes, and a cancel raised from inside the
 * packet event.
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
    /// DeviceHelper and SerialCommunication against the instrument stand-in.
    /// </summary>
    public class DeviceTests
    {
        [Fact]
        public void SleepsAndWakesUp()
        {
            using (Instrument _Instrument = new Instrument())
            {
                DeviceHelper _Device = _Instrument.Device;
                // A fresh instrument starts at the main menu.
                Assert.Equal(DeviceHelper.States.MainMenu, _Device.GetCurrentState());
                Assert.True(_Device.Sleep());
                Assert.Equal(DeviceHelper.States.Asleep, _Device.GetCurrentState());
                Assert.True(_Device.WakeUp(3));
                Assert.True(_Device.Sleep());
                Assert.True(_Device.WakeUp_Fast());
                Assert.True(_Device.SendCR(DeviceHelper.States.MainMenu));
            }
        }

        [Fact]
        public void EntersGuiModeChangesBaudRateAndAnswersCommands()
        {
            using (Instrument _Instrument = new Instrument("--config LV --serial 5678"))
            {
                DeviceHelper _Device = _Instrument.Device;
                Assert.True(_Device.EnterGUIMode());
                Assert.True(_Device.ChangeBaudRate(SerialCommunication.BaudRates.n019200));
                // The link's own baud rate, seen through _Instrument.Serial, must follow the
                // change.
                Assert.Equal(SerialCommunication.BaudRates.n019200, _Instrument.Serial.iBaudRate);

                DeviceHelper.DeviceInfo _Info = _Device.GetInfo(true);
                Assert.False(_Info.Error);
                Assert.Equal("LV", _Info.Config);
                Assert.Equal("5678", _Info.Serial);
                Assert.Equal(DeviceHelper.Instruments.LV, _Info.Instrument);
                // The clock only has to be within 10 seconds of now.
                Assert.True(Math.Abs((_Info.Clock - DateTime.Now).TotalSeconds) < 10);
                // GetInfo(false) reports an error on the same instrument that GetInfo(true) reads
                // without one.
                Assert.True(_Device.GetInfo(false).Error);

                DateTime _Date = new DateTime(2030, 5, 6, 7, 8, 9);
                Assert.True(_Device.UpdateDateTime(_Date));
                Assert.True(Math.Abs((_Device.GetInfo(true).Clock - _Date).TotalSeconds) < 10);
                Assert.True(_Device.StartDeployment());

                // The rate goes back to 9600 before ExitGUIMode, so the session ends at that rate.
                Assert.True(_Device.ChangeBaudRate(SerialCommunication.BaudRates.n009600));
                Assert.True(_Device.ExitGUIMode());
            }
        }

        [Fact]
        public void EntersAndLeavesPicoDosAndPbm()
        {
            using (Instrument _Instrument = new Instrument("--password secret"))
            {
                DeviceHelper _Device = _Instrument.Device;
                // A wrong password returns false, and the next attempt with the right one still
                // succeeds.
                Assert.False(_Device.EnterPicoDos("wrong"));
                Assert.True(_Device.EnterPicoDos("secret", true));
                Assert.Equal(DeviceHelper.States.Pico, _Device.GetCurrentState());
                Assert.True(_Device.EnterPBM());
                Assert.Equal(DeviceHelper.States.PBM, _Device.GetCurrentState());
                Assert.True(_Device.ExitPBM());
                // After leaving PBM, SendS is checked against the Pico state.
                Assert.True(_Device.SendS(DeviceHelper.States.Pico));
                Assert.True(_Device.ExitPicoDos(true, SerialCommunication.BaudRates.n009600));
                // PicoDos is entered a second time without the second argument, then SendG must
                // return to the main menu.
                Assert.True(_Device.EnterPicoDos("secret"));
                Assert.True(_Device.SendG(DeviceHelper.States.MainMenu));
            }
        }

        [Fact]
        public void AnswersTheTimePrompt()
        {
            using (Instrument _Instrument = new Instrument())
            {
                DeviceHelper _Device = _Instrument.Device;
                // "1" goes through the serial link directly, past DeviceHelper, to bring up the
                // prompt that SendYes and later SendNo answer.
                _Instrument.Serial.WriteAndRead("1");
                Assert.True(_Device.SendYes());
                Assert.True(_Device.SendCurrentTime(DeviceHelper.States.MainMenu));
                _Instrument.Serial.WriteAndRead("1");
                Assert.True(_Device.SendNo(DeviceHelper.States.MainMenu));
                Assert.True(_Device.SendCtrlC());
            }
        }

        [Fact]
        public void SendsAndReadsBackAParameterPackByXModem()
        {
            using (Instrument _Instrument = new Instrument())
            {
                DeviceHelper _Device = _Instrument.Device;
                // 2500 = 1024 + 1024 + 452, so the pack takes three packets.
                byte[] _Pack = Enumerable.Range(0, 2500).Select(_I => (byte)(_I * 13 % 250)).ToArray();
                List<DeviceHelper.DataTransferEventArgs> _Sent = new List<DeviceHelper.DataTransferEventArgs>();
                List<DeviceHelper.DataTransferEventArgs> _Received = new List<DeviceHelper.DataTransferEventArgs>();
                _Device.XModemPacketSent += (_s, _e) => _Sent.Add(_e);
                _Device.XModemPacketReceived += (_s, _e) => _Received.Add(_e);
                Assert.True(_Device.EnterGUIMode());

                Assert.True(_Device.UploadParameterPack(_Pack));
                Assert.Equal(_Pack, File.ReadAllBytes(_Instrument.ReceivedFile("parameters.bin")));
                // TransferedBytes counts the data bytes sent so far, so the last event shows 2500
                // rather than the padded 3072.
                Assert.Equal(new[] { 1024, 2048, 2500 }, _Sent.Select(_E => _E.TransferedBytes));
                // The download returns exactly the 2500 bytes, so the last packet's padding is
                // gone.
                Assert.Equal(_Pack, _Device.DownloadParameterPack());
                Assert.Equal(3, _Received.Count);

                _Device.SaveBytes(_Pack);
                Assert.Equal(_Pack, _Device.LoadBytes());
                // The cleanup deletes the file at this fixed path.
                File.Delete(@"C:\Test\GUIParameterPack.bin");
            }
        }

        [Fact]
        public void DownloadsOffloadsAndFiles()
        {
            using (Instrument _Instrument = new Instrument())
            {
                DeviceHelper _Device = _Instrument.Device;
                String _File = Path.GetTempFileName();
                Assert.True(_Device.EnterGUIMode());
                // Each download returns the length the instrument offers for it: 1100, 5000 and
                // 700 bytes.
                Assert.Equal(1100, _Device.DownloadPreDeployment().Length);
                Assert.Equal(5000, _Device.DownloadOffloadData(1).Length);
                Assert.Equal(700, _Device.DownloadOffloadData(2).Length);

                Assert.True(_Device.DownloadOffloadSensorFile(_File));
                Assert.Equal(2500, new FileInfo(_File).Length);

                // Here the command goes through the serial link by hand before each file helper is
                // called.
                _Instrument.Serial.WriteAndRead("predeploy", 1300);
                Assert.True(_Device.DownloadXmodemFile(_File));
                Assert.Equal(1100, new FileInfo(_File).Length);
                _Instrument.Serial.WriteAndRead("rx_parameters", 1300);
                Assert.True(_Device.UploadXmodemFile(_File));
                // The upload sends back the 1100 bytes just downloaded, and the instrument's
                // received file must equal them.
                Assert.Equal(File.ReadAllBytes(_File), File.ReadAllBytes(_Instrument.ReceivedFile("parameters.bin")));
                File.Delete(_File);
            }
        }

        [Fact]
        public void CancelStopsAnXModemDownload()
        {
            using (Instrument _Instrument = new Instrument())
            {
                DeviceHelper _Device = _Instrument.Device;
                List<DeviceHelper.DataTransferEventArgs> _Received = new List<DeviceHelper.DataTransferEventArgs>();
                // The handler cancels on the first packet and stays attached, so every later
                // transfer in this test is cancelled too.
                _Device.XModemPacketReceived += (_s, _e) =>
                {
                    _Received.Add(_e);
                    _Device.CancelEvent();
                };
                Assert.True(_Device.EnterGUIMode());
                Assert.Null(_Device.DownloadOffloadData(1));
                Assert.True(_Device.CancelRequested);
                // 5000 bytes would take five 1024-byte packets, so fewer than five shows that the
                // transfer stopped early.
                Assert.True(_Received.Count < 5);
                // The instrument is back at its GUI prompt after the cancel.
                Assert.True(_Device.SendCR(DeviceHelper.States.GUI));

                // A cancelled sensor file download fails and writes no file.
                String _File = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
                Assert.False(_Device.DownloadOffloadSensorFile(_File));
                Assert.False(File.Exists(_File));
            }
        }
    }
}
