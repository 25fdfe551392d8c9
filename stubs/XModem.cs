// XModem stand-in (stubs/): a small working replacement for the outside XModem class that
// DeviceHelper names, written from DeviceHelper's calls alone. XModem-1K with CRC-16: 1024-byte
// STX packets with packet numbers, ACK/NAK with retries, EOT at the end and CAN to cancel.
using System;
using System.Collections.Generic;
using System.IO;

namespace Terminal
{
    public class XModem
    {
        public enum Variants { XModem1K }

        public enum TerminationReasonEnum { EndOfFile, Cancelled, TooManyErrors }

        public delegate void PacketReceivedHandler(XModem Sender, byte[] Packet, bool EndOfFileDetected);

        /// <summary>
        /// Raised for each new data packet received, with its data as sent (padding included).
        /// EndOfFileDetected is true when the packet ends in the padding byte.
        /// </summary>
        public event PacketReceivedHandler PacketReceived;

        private const byte SOH = 0x01, STX = 0x02, ACK = 0x06, NAK = 0x15, CAN = 0x18, CRC = 0x43;
        private const int PacketSize = 1024;
        private const int MaxErrors = 10;
        private const int Timeout = 3000;

        private byte _PaddingByte;
        private byte _EndOfTransmissionByte;
        private volatile bool _Cancel;
        private bool _Failed;
        private byte _PacketNumber;
        private List<byte> _Outbound = new List<byte>();

        public ExtendedSerialPort Port { get; private set; }

        public XModem(ExtendedSerialPort Port, Variants Variant, byte PaddingByte, byte EndOfTransmissionByte)
        {
            this.Port = Port;
            _PaddingByte = PaddingByte;
            _EndOfTransmissionByte = EndOfTransmissionByte;
        }

        /// <summary>
        /// Receives a file into Output: asks for CRC mode with 'C', then acknowledges each good
        /// packet until the end of transmission.
        /// </summary>
        public TerminationReasonEnum Receive(Stream Output)
        {
            OpenPort();
            byte _Expected = 1;
            int _Errors = 0;
            bool _Started = false;
            WriteByte(CRC);
            while (true)
            {
                if (_Cancel)
                {
                    WriteCancel();
                    return TerminationReasonEnum.Cancelled;
                }
                int _Header = ReadByte();
                if (_Header == SOH || _Header == STX)
                {
                    _Started = true;
                    int _Size = _Header == SOH ? 128 : PacketSize;
                    byte[] _Block = ReadBytes(_Size + 4);
                    if (_Block != null && _Block[0] == (byte)~_Block[1] && Crc16(_Block, 2, _Size) == ((_Block[_Size + 2] << 8) | _Block[_Size + 3]))
                    {
                        // A repeated packet (its ACK was lost) is acknowledged again and dropped.
                        if (_Block[0] == _Expected)
                        {
                            byte[] _Data = new byte[_Size];
                            Array.Copy(_Block, 2, _Data, 0, _Size);
                            Output.Write(_Data, 0, _Size);
                            _Expected++;
                            _Errors = 0;
                            WriteByte(ACK);
                            if (PacketReceived != null) PacketReceived(this, _Data, _Data[_Size - 1] == _PaddingByte);
                            continue;
                        }
                        if (_Block[0] == (byte)(_Expected - 1))
                        {
                            WriteByte(ACK);
                            continue;
                        }
                    }
                    Port.DiscardInBuffer();
                    WriteByte(NAK);
                    _Errors++;
                }
                else if (_Header == _EndOfTransmissionByte && _Started)
                {
                    WriteByte(ACK);
                    return TerminationReasonEnum.EndOfFile;
                }
                else if (_Header == CAN)
                {
                    return TerminationReasonEnum.Cancelled;
                }
                else if (_Header < 0)
                {
                    // Nothing came: ask again, with 'C' while no packet has come yet.
                    WriteByte(_Started ? NAK : CRC);
                    _Errors++;
                }
                if (_Errors >= MaxErrors)
                {
                    WriteCancel();
                    return TerminationReasonEnum.TooManyErrors;
                }
            }
        }

        /// <summary>
        /// Starts a send: waits for the receiver's 'C'. With Data the whole stream is sent and the
        /// file ended; with null the data follows through AddToOutboundPacket and EndFile.
        /// </summary>
        public void Send(Stream Data)
        {
            OpenPort();
            _PacketNumber = 1;
            _Outbound.Clear();
            _Failed = true;
            for (int _Errors = 0; _Errors < MaxErrors && !_Cancel; _Errors++)
            {
                int _Answer = ReadByte();
                if (_Answer == CRC)
                {
                    _Failed = false;
                    break;
                }
                if (_Answer == CAN) break;
            }
            if (_Cancel) WriteCancel();
            if (Data != null)
            {
                AddToOutboundPacket(new BinaryReader(Data).ReadBytes((int)(Data.Length - Data.Position)));
                EndFile();
            }
        }

        /// <summary>
        /// Queues bytes for sending; every full 1024 bytes go out as one packet.
        /// </summary>
        public void AddToOutboundPacket(byte[] Bytes)
        {
            _Outbound.AddRange(Bytes);
            while (_Outbound.Count >= PacketSize)
            {
                SendPacket(_Outbound.GetRange(0, PacketSize).ToArray());
                _Outbound.RemoveRange(0, PacketSize);
            }
        }

        /// <summary>
        /// Sends what is left, padded to a whole packet, then ends the transmission.
        /// </summary>
        public void EndFile()
        {
            if (_Outbound.Count > 0)
            {
                while (_Outbound.Count < PacketSize) _Outbound.Add(_PaddingByte);
                SendPacket(_Outbound.ToArray());
                _Outbound.Clear();
            }
            if (!_Failed)
            {
                _Failed = !WriteAndWaitForAck(new byte[] { _EndOfTransmissionByte });
            }
        }

        public void CancelFileTransfer()
        {
            _Cancel = true;
        }

        public byte[] TrimPaddingBytesFromEnd(byte[] Bytes, byte PaddingByte)
        {
            int _Length = Bytes.Length;
            while (_Length > 0 && Bytes[_Length - 1] == PaddingByte) _Length--;
            byte[] _Result = new byte[_Length];
            Array.Copy(Bytes, _Result, _Length);
            return _Result;
        }

        private void SendPacket(byte[] Data)
        {
            if (_Failed) return;
            byte[] _Packet = new byte[PacketSize + 5];
            _Packet[0] = STX;
            _Packet[1] = _PacketNumber;
            _Packet[2] = (byte)~_PacketNumber;
            Array.Copy(Data, 0, _Packet, 3, PacketSize);
            int _Crc = Crc16(Data, 0, PacketSize);
            _Packet[PacketSize + 3] = (byte)(_Crc >> 8);
            _Packet[PacketSize + 4] = (byte)_Crc;
            _Failed = !WriteAndWaitForAck(_Packet);
            _PacketNumber++;
        }

        /// <summary>
        /// Writes Bytes until the receiver acknowledges them; NAK or silence repeat them, CAN or a
        /// cancel request stop.
        /// </summary>
        private bool WriteAndWaitForAck(byte[] Bytes)
        {
            for (int _Errors = 0; _Errors < MaxErrors; _Errors++)
            {
                if (_Cancel)
                {
                    WriteCancel();
                    return false;
                }
                Port.Write(Bytes, 0, Bytes.Length);
                int _Answer = ReadByte();
                if (_Answer == ACK) return true;
                if (_Answer == CAN) return false;
            }
            WriteCancel();
            return false;
        }

        /// <summary>
        /// CRC-16/XMODEM: polynomial 0x1021, starting at 0.
        /// </summary>
        private static int Crc16(byte[] Bytes, int Offset, int Count)
        {
            int _Crc = 0;
            for (int i = Offset; i < Offset + Count; i++)
            {
                _Crc ^= Bytes[i] << 8;
                for (int _Bit = 0; _Bit < 8; _Bit++)
                {
                    _Crc = (_Crc & 0x8000) != 0 ? (_Crc << 1) ^ 0x1021 : _Crc << 1;
                }
            }
            return _Crc & 0xFFFF;
        }

        private void OpenPort()
        {
            if (!Port.IsOpen) Port.Open();
            Port.ReadTimeout = Timeout;
        }

        private void WriteByte(byte Value)
        {
            Port.Write(new byte[] { Value }, 0, 1);
        }

        private void WriteCancel()
        {
            Port.Write(new byte[] { CAN, CAN, CAN }, 0, 3);
            _Failed = true;
        }

        /// <summary>
        /// One byte, or -1 when none comes within the timeout.
        /// </summary>
        private int ReadByte()
        {
            try
            {
                return Port.ReadByte();
            }
            catch (TimeoutException)
            {
                return -1;
            }
        }

        private byte[] ReadBytes(int Count)
        {
            byte[] _Bytes = new byte[Count];
            try
            {
                for (int _Read = 0; _Read < Count; )
                {
                    _Read += Port.Read(_Bytes, _Read, Count - _Read);
                }
            }
            catch (TimeoutException)
            {
                return null;
            }
            return _Bytes;
        }
    }
}
