using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO.Ports;
using System.ComponentModel;
using Microsoft.CSharp.RuntimeBinder;

namespace Terminal
{
    public class SerialCommunication : IDisposable
    {

        public enum BaudRates
        {
            n000300 = 300,
            n000600 = 600,
            n001200 = 1200,
            n002400 = 2400,
            n009600 = 9600,
            n019200 = 19200,
            n038400 = 38400,
            n057600 = 57600,
            n115200 = 115200
        }

        public enum DataBits
        {
            n7 = 7,
            n8 = 8
        }

        public enum TransmissionTypes
        {
            Text,
            Hex
        }

        public class SerialData
        {
            /// <summary>
            /// true for error, false for success
            /// </summary>
            public bool Error { get; private set; }

            public string Message { get; private set; }

            public SerialData(string Message, bool Success)
            {
                this.Message = Message;
                Error = !Success;
            }
        }

        public class SerialStreamData
        {

            public byte[] Message { get; set; }
        }





        public event EventHandler<SerialData> MessageReceived;

        public event EventHandler<SerialStreamData> StreamReceived;

        /// <summary>
        /// serial port instance
        /// </summary>
        public ExtendedSerialPort iPort;

        /// <summary>
        /// the port for communication
        /// </summary>
        [DefaultValue("COM1")]
        public string iPortName { get; private set; }
        /// <summary>
        /// the baud rate
        /// </summary>
        [DefaultValue(BaudRates.n009600)]
        public BaudRates iBaudRate { get; private set; }
        /// <summary>
        /// the parity bits
        /// </summary>
        [DefaultValue(Parity.None)]
        public System.IO.Ports.Parity iParity { get; private set; }
        /// <summary>
        /// the data bits
        /// </summary>
        [DefaultValue(DataBits.n8)]
        public Terminal.SerialCommunication.DataBits iDataBits { get; private set; }
        /// <summary>
        /// the stop bits
        /// </summary>
        [DefaultValue(StopBits.One)]
        public StopBits iStopBits { get; private set; }

        /// <summary>
        /// delay in ms for waiting for response
        /// </summary>
        [DefaultValue(20)]
        public int ResponseDelay { get; set; }
        /// <summary>
        /// the line feed character(s)
        /// </summary>
        [DefaultValue("\r")]
        public string LineFeed { get; set; }

        public bool IsOpen
        {
            get
            {
                if (iPort.IsOpen)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// the encoding for com port data
        /// </summary>
        [DefaultValue(typeof(Encoding), "windows-1250")]
        public Encoding iEncoding { get; set; } = Encoding.GetEncoding(1250);
        /// <summary>
        /// internal usage for protocol mode
        /// </summary>
        internal bool ProtocolMode;

        public SerialCommunication()
        {
        }
        /// <summary>
        /// initialize new communication class with passed arguments
        /// </summary>
        /// <param name="PortName">the port for communication</param>
        /// <param name="BaudRate">the baud rate</param>
        /// <param name="Parity">the parity bits</param>
        /// <param name="DataBits">the data bits</param>
        /// <param name="StopBits">the stop bits</param>
        /// <param name="ResponseDelay">delay in ms for waiting for response</param>
        /// <param name="LineFeed">the line feed character(s)</param>
        public SerialCommunication(string PortName, BaudRates BaudRate = BaudRates.n009600, Parity Parity = Parity.None, DataBits DataBits = Terminal.SerialCommunication.DataBits.n8, StopBits StopBits = StopBits.One, int ResponseDelay = 20, string LineFeed = "\r")
        {
            iPortName = PortName;
            iBaudRate = BaudRate;
            iParity = Parity;
            iDataBits = DataBits;
            iStopBits = StopBits;
            this.ResponseDelay = ResponseDelay;
            this.LineFeed = LineFeed;

            InitializePort();
        }

        /// <summary>
        /// attempt to open the com port with the current settings
        /// </summary>
        private void InitializePort()
        {
            try
            {
                iPort = new ExtendedSerialPort(iPortName, (int)iBaudRate, iParity, (int)iDataBits, iStopBits);

                iPort.PinChanged += PinChanged;
                iPort.DataReceived += DataReceived;
                iPort.ErrorReceived += ErrorReceived;

                Open();
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// reset the port with the passed arguemnts
        /// </summary>
        /// <param name="PortName">the port for communication</param>
        /// <param name="BaudRate">the baud rate</param>
        /// <param name="Parity">the parity bits</param>
        /// <param name="DataBits">the data bits</param>
        /// <param name="StopBits">the stop bits</param>
        /// <param name="ResponseDelay">delay in ms for waiting for response</param>
        /// <param name="LineFeed">the line feed character(s)</param>
        public void Reset(string PortName, BaudRates BaudRate = BaudRates.n009600, Parity Parity = Parity.None, DataBits DataBits = Terminal.SerialCommunication.DataBits.n8, StopBits StopBits = StopBits.One, int ResponseDelay = 20, string LineFeed = "\r")
        {
            iPortName = PortName;
            iBaudRate = BaudRate;
            iParity = Parity;
            iDataBits = DataBits;
            iStopBits = StopBits;
            this.ResponseDelay = ResponseDelay;
            this.LineFeed = LineFeed;

            Close();

            iPort.PinChanged -= PinChanged;
            iPort.DataReceived -= DataReceived;
            iPort.ErrorReceived -= ErrorReceived;
            iPort.Dispose();

            iPort = new ExtendedSerialPort(iPortName, (int)iBaudRate, iParity, (int)iDataBits, iStopBits);

            System.Threading.Thread.Sleep(100);

            iPort.PinChanged += PinChanged;
            iPort.DataReceived += DataReceived;
            iPort.ErrorReceived += ErrorReceived;

            Open();
        }
        /// <summary>
        /// changes the serial speed on existing port
        /// </summary>
        /// <param name="BaudRate">the baud rate</param>
        public void ChangeSpeed(BaudRates BaudRate)
        {
            Close();
            iBaudRate = BaudRate;
            iPort.BaudRate = (int)BaudRate;
            Open();
        }
        /// <summary>
        /// converts a hex string to a byte array
        /// </summary>
        /// <param name="Message">the hex message</param>
        private byte[] HexToBytes(string Message)
        {
            Message = Message.Replace(" ", string.Empty);
            byte[] Bytes = new byte[Message.Length / 2];
            for (int i = 0, loopTo = Message.Length - 1; i <= loopTo; i += 2)
                Bytes[(i / 2)] = Convert.ToByte(Message.Substring(i, 2), 16);
            return Bytes;
        }
        /// <summary>
        /// converts a byte array to a hex string
        /// </summary>
        /// <param name="Bytes">the byte aray</param>
        private string BytesToHex(byte[] Bytes)
        {
            var Message = new System.Text.StringBuilder(Bytes.Length * 3);
            foreach (byte B in Bytes)
                Message.Append(Convert.ToString(B, 16).PadLeft(2, '0').PadRight(3, ' '));
            return Message.ToString().ToUpper();
        }

        /// <summary>
        /// make sure port is open
        /// </summary>
        private void CheckPortStatus()
        {
            if (!iPort.IsOpen)
            {
                try
                {
                    iPort.Open();
                }
                catch (Exception ex)
                {
                }
            }
        }

        /// <summary>
        /// port open
        /// </summary>
        public void Open()
        {
            CheckPortStatus();
        }
        /// <summary>
        /// port close
        /// </summary>
        public void Close()
        {
            if (iPort.IsOpen)
            {
                iPort.DiscardInBuffer();
                _RequestClose = true;
                System.Threading.Thread.Sleep(100);
                iPort.Close();
                _RequestClose = false;
            }
        }

        /// <summary>
        /// write to serial port
        /// </summary>
        /// <param name="Message">the message to write</param>
        /// <param name="AppendLineFeed">should the line feed be appended</param>
        public bool Write(string Message, bool AppendLineFeed = true)
        {
            bool returnValue = false;
            try
            {
                CheckPortStatus();
                iPort.Write(Message + (AppendLineFeed ? LineFeed : string.Empty));
                returnValue = true;
            }
            catch (Exception ex)
            {
                returnValue = false;
            }

            return returnValue;
        }

        /// <summary>
        /// writes bytes to serial port
        /// </summary>
        /// <param name="Message">the bytes to send</param>
        /// <returns>true if written</returns>
        public bool WriteBytes(byte[] Message)
        {
            bool returnValue = false;
            try
            {
                CheckPortStatus();
                iPort.Write(Message, 0, Message.Length);
                returnValue = true;
            }
            catch (Exception ex)
            {
                returnValue = false;
            }
            return returnValue;
        }

        /// <summary>
        /// write to port and wait for response to come back
        /// </summary>
        /// <param name="Message">the text message the send</param>
        /// <param name="ResponseDelay">the length of time in ms to wait for a response</param>
        /// <param name="AppendLineFeed">should the line feed be appended</param>
        public string WriteAndRead(string Message, int? ResponseDelay = null, bool AppendLineFeed = true)
        {
            string returnValue = null;

            if (Message is null)
                Message = string.Empty;

            if (Message.Length == 0)
            {
                returnValue = WriteAndReadInternal(string.Empty, ResponseDelay, AppendLineFeed);
            }
            else
            {
                for (int i = 0, loopTo = Message.Length - 1; i <= loopTo; i++)
                {
                    if (i != Message.Length - 1)
                        WriteAndReadInternal(Message[i].ToString(), 0, false);
                    else if (!AppendLineFeed)
                        returnValue = WriteAndReadInternal(Message[i].ToString(), ResponseDelay, false);
                    else
                    {
                        WriteAndReadInternal(Message[i].ToString(), ResponseDelay, false);
                        returnValue = WriteAndReadInternal(string.Empty, ResponseDelay, true);
                    }
                }
            }


            return returnValue;
        }

        private string WriteAndReadInternal(string Message, int? ResponseDelay = null, bool AppendLineFeed = true)
        {
            string returnValue = null;

            _WriteAndRead = true;
            int PreviousResponseDelay = this.ResponseDelay;
            try
            {
                if (ResponseDelay.HasValue)
                    this.ResponseDelay = ResponseDelay.Value;

                CheckPortStatus();
                // Waiting starts before the write, so a reply read at once is not missed.
                _WaitingForResponse = true;
                iPort.Write(Message + (AppendLineFeed ? LineFeed : string.Empty));

                returnValue = WaitForResponse() ? _ReturnMessage : "Serial Error";
            }

            catch (Exception ex)
            {
                returnValue = "Serial Error";
            }
            finally
            {
                this.ResponseDelay = PreviousResponseDelay;
            }

            _WriteAndRead = false;

            return returnValue;
        }

        /// <summary>
        /// pause receiving auto com port data
        /// </summary>
        public void PauseDataReceive()
        {
            iPort.DataReceived -= DataReceived;
        }
        /// <summary>
        /// resume receiving auto com port data
        /// </summary>
        public void ResumeDataReceive()
        {
            iPort.DataReceived += DataReceived;
        }

        private bool _WriteAndReadBytes;

        private byte[] _ReturnBytes;

        /// <summary>
        /// wrtie bytes to serial and wait for response after delay on a byte by byte basis
        /// </summary>
        /// <param name="Bytes">bytes to write</param>
        /// <param name="ResponseSize">the response array size to expece</param>
        /// <param name="ResponseDelay">the amount of time to wait for a response</param>
        public byte[] WriteAndReadBytesGen3(byte[] Bytes, int ResponseSize, int? ResponseDelay = null)
        {
            _ReturnBytes = new byte[ResponseSize];
            _WriteAndReadBytes = true;
            int PreviousResponseDelay = this.ResponseDelay;
            try
            {
                if (ResponseDelay.HasValue)
                    this.ResponseDelay = ResponseDelay.Value;

                CheckPortStatus();

                for (int i = 0, loopTo = Bytes.Length - 1; i <= loopTo; i++)
                {
                    iPort.Write(Bytes, i, 1);
                    System.Threading.Thread.Sleep(15);
                }

                _WaitingForResponse = true;
                WaitForResponse();
            }

            catch (Exception ex)
            {
            }
            finally
            {
                this.ResponseDelay = PreviousResponseDelay;
            }
            _WriteAndReadBytes = false;
            return _ReturnBytes;


        }


        /// <summary>
        /// wrtie bytes to serial and wait for response after delay
        /// </summary>
        /// <param name="Bytes">bytes to write</param>
        /// <param name="ResponseSize">the response array size to expece</param>
        /// <param name="ResponseDelay">the amount of time to wait for a response</param>
        public byte[] WriteAndReadBytes(byte[] Bytes, int ResponseSize, int? ResponseDelay = null)
        {
            _ReturnBytes = new byte[ResponseSize];
            _WriteAndReadBytes = true;
            int PreviousResponseDelay = this.ResponseDelay;
            try
            {
                if (ResponseDelay.HasValue)
                    this.ResponseDelay = ResponseDelay.Value;

                CheckPortStatus();
                _WaitingForResponse = true;
                iPort.Write(Bytes, 0, Bytes.Length);

                WaitForResponse();
            }

            catch (Exception ex)
            {
            }
            finally
            {
                this.ResponseDelay = PreviousResponseDelay;
            }
            _WriteAndReadBytes = false;
            return _ReturnBytes;
        }

        /// <summary>
        /// insures only complete messages are processed
        /// waits until timeout or timeout delay is met; callers set the waiting flag
        /// </summary>
        /// <returns>true if response recieved</returns>
        private bool WaitForResponse()
        {
            _SuppressDataReceived = true;

            int Timeout = 5000 + ResponseDelay;
            Stopwatch RunTime = Stopwatch.StartNew();

            while ((_WaitingForResponse && RunTime.ElapsedMilliseconds < Timeout))
                System.Threading.Thread.Sleep(50);

            RunTime.Stop();

            bool returnValue = RunTime.ElapsedMilliseconds < Timeout;
            _WaitingForResponse = false;
            _SuppressDataReceived = false;
            return returnValue;
        }

        private bool _SuppressDataReceived;

        private string _ReturnMessage;

        private bool _WaitingForResponse;

        private bool _RequestClose;

        private bool _WriteAndRead;

        private void PinChanged(object sender, SerialPinChangedEventArgs e)
        {
        }

        private void DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            if (_RequestClose)
                return;


            if (_WriteAndRead | _WriteAndReadBytes)
                System.Threading.Thread.Sleep(ResponseDelay);

            bool ReadSuccess = true;

            try
            {
                if (_WriteAndReadBytes)
                {
                    iPort.Read(_ReturnBytes, 0, _ReturnBytes.Length);
                    iPort.DiscardInBuffer();
                    StreamReceived?.Invoke(this, new SerialStreamData() { Message = _ReturnBytes });
                }
                else
                {
                    var arr = new byte[iPort.BytesToRead];
                    iPort.Read(arr, 0, arr.Length);

                    string str = iEncoding.GetString(arr);

                    _ReturnMessage = str;
                }
                _WaitingForResponse = false;
            }
            catch (Exception ex)
            {
                ReadSuccess = false;
            }

            if (!_SuppressDataReceived)
                MessageReceived?.Invoke(this, new SerialData(_ReturnMessage, ReadSuccess));
        }

        private void ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
        }

        /// <summary>
        /// gets a list of active serial ports
        /// </summary>
        public static IEnumerable<string> GetSerialPorts()
        {
            return SerialPort.GetPortNames();
        }

        public void Dispose()
        {
            Close();
        }
    }
}
