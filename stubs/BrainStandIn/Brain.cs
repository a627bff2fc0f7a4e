// Stand-in for the brain, the memory-mapped I/O controller that TorneRix drives. The brain is a
// device and is not rebuilt here: this is a plain memory that stores each block written to an
// address and returns those bytes on a read, on the library's wire format, over TCP and UDP
// (IPv4 and IPv6, one port), a serial link, and the UDP stream the brain sends when enabled.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Pelsarix.Crc;
using Pelsarix.TorneRix;

namespace BrainStandIn
{
    public class Brain : IDisposable
    {
        const Int32 i32cRejected = 1;
        readonly Dictionary<Int64, Byte[]> oPages = new Dictionary<Int64, Byte[]>();
        TcpListener oTcpListener;
        Socket oUdpSocket;
        FileStream oSerial;
        volatile Boolean bStopped;

        /// <summary>The TCP and UDP port the brain answers on.</summary>
        public Int32 Port { get; private set; }

        /// <summary>Stores bytes at a 48-bit address, as a block write does.</summary>
        public void Write(Int64 i64Address, Byte[] byaryData, Int32 i32Offset, Int32 i32Length)
        {
            lock (oPages)
            {
                for (Int32 i = 0; i < i32Length; i++)
                {
                    Int64 i64Byte = i64Address + i;
                    if (!oPages.TryGetValue(i64Byte >> 12, out Byte[] byaryPage))
                    {
                        byaryPage = new Byte[4096];
                        oPages[i64Byte >> 12] = byaryPage;
                    }
                    byaryPage[i64Byte & 0xFFF] = byaryData[i32Offset + i];
                }
            }
        }

        /// <summary>Returns the bytes at a 48-bit address; bytes never written read 0.</summary>
        public Byte[] Read(Int64 i64Address, Int32 i32Length)
        {
            Byte[] byaryData = new Byte[i32Length];
            lock (oPages)
            {
                for (Int32 i = 0; i < i32Length; i++)
                {
                    Int64 i64Byte = i64Address + i;
                    if (oPages.TryGetValue(i64Byte >> 12, out Byte[] byaryPage))
                    {
                        byaryData[i] = byaryPage[i64Byte & 0xFFF];
                    }
                }
            }
            return byaryData;
        }

        /// <summary>
        /// Serves TCP and UDP on one port (0 takes a free one) on IPv4 and IPv6, and streams.
        /// </summary>
        public void Start(Int32 i32Port)
        {
            for (Int32 i32Try = 0; oUdpSocket == null; i32Try++)
            {
                oTcpListener = new TcpListener(IPAddress.IPv6Any, i32Port);
                oTcpListener.Server.DualMode = true;
                oTcpListener.Start();
                Port = ((IPEndPoint)oTcpListener.LocalEndpoint).Port;
                try
                {
                    Socket oSocket = new Socket(AddressFamily.InterNetworkV6, SocketType.Dgram, ProtocolType.Udp);
                    oSocket.DualMode = true;
                    oSocket.Bind(new IPEndPoint(IPAddress.IPv6Any, Port));
                    oUdpSocket = oSocket;
                }
                catch (SocketException) when (i32Port == 0 && i32Try < 10)
                {
                    oTcpListener.Stop();
                }
            }
            Run(AcceptTcp);
            Run(ServeUdp);
            Run(Stream);
        }

        /// <summary>Serves the serial link on a device such as one end of a pty pair.</summary>
        public void StartSerial(String sDevice)
        {
            oSerial = new FileStream(sDevice, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
            Run(ServeSerial);
        }

        public void Dispose()
        {
            bStopped = true;
            if (oTcpListener != null) oTcpListener.Stop();
            if (oUdpSocket != null) oUdpSocket.Close();
            if (oSerial != null) oSerial.Dispose();
        }

        static void Run(ThreadStart oWork)
        {
            new Thread(delegate ()
            {
                try { oWork(); }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Answers one request: a block write (transaction code 1) with the 12-byte write response
        /// (code 2), a block read (code 5) with the 16-byte read response header (code 7) and the
        /// data. Anything else, or an address outside 0xFFFF_xxxxxxxx, gets a nonzero response code.
        /// </summary>
        internal Byte[] Handle(Byte[] byaryRequest, Int32 i32Length)
        {
            if (i32Length < 16) return null;
            Int32 i32Header = BinaryPrimitives.ReadInt32BigEndian(byaryRequest);
            Int32 i32Sequence = (i32Header >> 10) & 0x3F;
            Int32 i32TransactionCode = (i32Header >> 4) & 0x0F;
            Int64 i64Address = ((Int64)(BinaryPrimitives.ReadInt32BigEndian(byaryRequest.AsSpan(4)) & 0xFFFF) << 32) | BinaryPrimitives.ReadUInt32BigEndian(byaryRequest.AsSpan(8));
            Int32 i32DataLength = BinaryPrimitives.ReadUInt16BigEndian(byaryRequest.AsSpan(12));
            Boolean bInSpace = (i64Address >> 32) == 0xFFFF;
            Byte[] byaryResponse;
            if (i32TransactionCode == 1)
            {
                byaryResponse = new Byte[12];
                if (bInSpace && i32Length >= 16 + i32DataLength) Write(i64Address, byaryRequest, 16, i32DataLength);
                else BinaryPrimitives.WriteInt32BigEndian(byaryResponse.AsSpan(4), i32cRejected << 12);
                BinaryPrimitives.WriteInt32BigEndian(byaryResponse, (i32Sequence << 10) | (2 << 4));
                return byaryResponse;
            }
            if (i32TransactionCode == 5 && bInSpace)
            {
                byaryResponse = new Byte[16 + i32DataLength];
                Read(i64Address, i32DataLength).CopyTo(byaryResponse, 16);
                BinaryPrimitives.WriteInt32BigEndian(byaryResponse.AsSpan(12), i32DataLength << 16);
            }
            else
            {
                byaryResponse = new Byte[16];
                BinaryPrimitives.WriteInt32BigEndian(byaryResponse.AsSpan(4), i32cRejected << 12);
            }
            BinaryPrimitives.WriteInt32BigEndian(byaryResponse, (i32Sequence << 10) | (7 << 4));
            return byaryResponse;
        }

        void AcceptTcp()
        {
            while (!bStopped)
            {
                TcpClient oClient = oTcpListener.AcceptTcpClient();
                Run(delegate ()
                {
                    using (NetworkStream oStream = oClient.GetStream())
                    {
                        Byte[] byaryRequest = new Byte[16 + 65535];
                        while (!bStopped)
                        {
                            oStream.ReadExactly(byaryRequest, 0, 16);
                            Int32 i32Length = 16;
                            if (((byaryRequest[3] >> 4) & 0x0F) == 1)
                            {
                                i32Length += BinaryPrimitives.ReadUInt16BigEndian(byaryRequest.AsSpan(12));
                                oStream.ReadExactly(byaryRequest, 16, i32Length - 16);
                            }
                            Byte[] byaryResponse = Handle(byaryRequest, i32Length);
                            oStream.Write(byaryResponse, 0, byaryResponse.Length);
                        }
                    }
                });
            }
        }

        void ServeUdp()
        {
            Byte[] byaryRequest = new Byte[16 + 65535];
            while (!bStopped)
            {
                EndPoint oSender = new IPEndPoint(IPAddress.IPv6Any, 0);
                Int32 i32Length = oUdpSocket.ReceiveFrom(byaryRequest, ref oSender);
                Byte[] byaryResponse = Handle(byaryRequest, i32Length);
                if (byaryResponse != null) oUdpSocket.SendTo(byaryResponse, oSender);
            }
        }

        /// <summary>
        /// Reads frames of [destination][protocol type][CRC][length][packet], checks the CRC-16
        /// (reverse) taken with the CRC bytes zero, and answers [protocol type][CRC][length][packet].
        /// </summary>
        void ServeSerial()
        {
            Crc oCrc = new Crc(Crc.eCrcMethod.Crc16Reverse);
            Byte[] byaryFrame = new Byte[6 + 65535];
            while (!bStopped)
            {
                oSerial.ReadExactly(byaryFrame, 0, 6);
                Int32 i32Length = BinaryPrimitives.ReadUInt16BigEndian(byaryFrame.AsSpan(4));
                oSerial.ReadExactly(byaryFrame, 6, i32Length);
                UInt16 u16Received = BinaryPrimitives.ReadUInt16BigEndian(byaryFrame.AsSpan(2));
                byaryFrame[2] = 0;
                byaryFrame[3] = 0;
                UInt16 u16Crc = 0;
                oCrc.GenerateCrc(byaryFrame, 0, 6 + i32Length, ref u16Crc);
                if (u16Crc != u16Received || byaryFrame[1] != 2) continue;
                Byte[] byaryPacket = new Byte[i32Length];
                Array.Copy(byaryFrame, 6, byaryPacket, 0, i32Length);
                Byte[] byaryResponse = Handle(byaryPacket, i32Length);
                if (byaryResponse == null) continue;
                Byte[] byaryReply = new Byte[5 + byaryResponse.Length];
                byaryReply[0] = 2;
                BinaryPrimitives.WriteUInt16BigEndian(byaryReply.AsSpan(3), (UInt16)byaryResponse.Length);
                byaryResponse.CopyTo(byaryReply, 5);
                u16Crc = 0;
                oCrc.GenerateCrc(byaryReply, 0, byaryReply.Length, ref u16Crc);
                BinaryPrimitives.WriteUInt16BigEndian(byaryReply.AsSpan(1), u16Crc);
                oSerial.Write(byaryReply, 0, byaryReply.Length);
                oSerial.Flush();
            }
        }

        /// <summary>
        /// While the enable word of the streaming area is not 0, sends every interval to each
        /// non-zero IPv4 slot one datagram: [Int16 total length][Int16 sequence][UInt32 address]
        /// and the stream's bytes of memory, all big-endian.
        /// </summary>
        void Stream()
        {
            Int16 i16Sequence = 0;
            while (!bStopped)
            {
                Byte[] byaryConfig = Read(JalvinixMMP.i64cMMPStreamingAddress, JalvinixMMP.i32cStreamingMMPAddressLength);
                Int32 i32IntervalMs = BinaryPrimitives.ReadInt32BigEndian(byaryConfig.AsSpan(12));
                if (BinaryPrimitives.ReadInt32BigEndian(byaryConfig.AsSpan(8)) != 0)
                {
                    UInt32 u32Address = BinaryPrimitives.ReadUInt32BigEndian(byaryConfig);
                    Int32 i32Length = BinaryPrimitives.ReadInt32BigEndian(byaryConfig.AsSpan(4));
                    Byte[] byaryDatagram = new Byte[8 + i32Length];
                    BinaryPrimitives.WriteInt16BigEndian(byaryDatagram, (Int16)byaryDatagram.Length);
                    BinaryPrimitives.WriteInt16BigEndian(byaryDatagram.AsSpan(2), i16Sequence++);
                    BinaryPrimitives.WriteUInt32BigEndian(byaryDatagram.AsSpan(4), u32Address);
                    Read(0xFFFF00000000 | u32Address, i32Length).CopyTo(byaryDatagram, 8);
                    Int32 i32Port = BinaryPrimitives.ReadInt32BigEndian(byaryConfig.AsSpan(16));
                    for (Int32 i32Slot = 24; i32Slot < 56; i32Slot += 4)
                    {
                        if (BinaryPrimitives.ReadInt32BigEndian(byaryConfig.AsSpan(i32Slot)) != 0)
                        {
                            IPAddress oListener = new IPAddress(byaryConfig.AsSpan(i32Slot, 4)).MapToIPv6();
                            oUdpSocket.SendTo(byaryDatagram, new IPEndPoint(oListener, i32Port));
                        }
                    }
                }
                Thread.Sleep(Math.Max(10, i32IntervalMs));
            }
        }
    }
}
