using System;
using System.IO.Ports;
using System.Reflection;
using System.Threading;

namespace Terminal
{
    /// <summary>
    /// Serial port that raises DataReceived itself, because under Mono the base class never does.
    /// While the port is open a background thread raises the event whenever bytes wait to be read,
    /// one event at a time, and stops when the port is closed or disposed.
    /// </summary>
    public class ExtendedSerialPort : SerialPort
    {
        public new event SerialDataReceivedEventHandler DataReceived;

        private Int32 _OpenCount;

        public ExtendedSerialPort(String PortName, Int32 BaudRate, Parity Parity, Int32 DataBits, StopBits StopBits)
            : base(PortName, BaudRate, Parity, DataBits, StopBits)
        {
        }

        public new void Open()
        {
            base.Open();
            // Each opening starts its own watcher, and the watcher of an earlier opening stops.
            Int32 _Count = Interlocked.Increment(ref _OpenCount);
            new Thread(() => WatchReceivedData(_Count)) { IsBackground = true }.Start();
        }

        private void WatchReceivedData(Int32 _Count)
        {
            // The event arguments have no public constructor, so the one SerialPort uses is called.
            SerialDataReceivedEventArgs _Args = (SerialDataReceivedEventArgs)Activator.CreateInstance(typeof(SerialDataReceivedEventArgs),
                BindingFlags.Instance | BindingFlags.NonPublic, null, new Object[] { SerialData.Chars }, null);
            try
            {
                while (IsOpen && _Count == _OpenCount)
                {
                    SerialDataReceivedEventHandler _Handler = DataReceived;
                    if (_Handler != null && BytesToRead > 0)
                    {
                        _Handler(this, _Args);
                    }
                    Thread.Sleep(10);
                }
            }
            catch (InvalidOperationException)
            {
                // The port was closed while it was being checked.
            }
        }
    }
}
