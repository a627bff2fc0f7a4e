/*
 * Sends hand-built UDP datagrams on loopback to a JalvinixMMPStream listener and checks how its
 * static decoders read them. A short datagram carrying an address and two values must decode as
 * Uint32 or Single arrays and as raw bytes, but not as a full brain stream. A 604-byte datagram
 * must decode as a brain stream with analog values, Uint32 values and 64-bit state words at fixed
 * offsets. The listener's handler copies each message into a BlockingCollection, which the test
 * drains with a timeout.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using Pelsarix.StreamsHelper;
using Xunit;

namespace TorneRix.Tests
{
    public class StreamListenerTests
    {
        internal static int FreeUdpPort()
        {
            // Binding to port 0 lets the OS pick a free UDP port. The socket is closed on return,
            // so the listener can then bind that number.
            using (Socket oSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                oSocket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                return ((IPEndPoint)oSocket.LocalEndPoint).Port;
            }
        }

        // The handler's message object is reused for the next datagram, so each one is copied out.
        internal static JalvinixMMPStream StartListener(int i32Port, BlockingCollection<StreamMessage> oReceived)
        {
            JalvinixMMPStream oStream = new JalvinixMMPStream();
            oStream.Open(i32Port, delegate (StreamMessage Message)
            {
                Message.Get(out EndPoint endpoint, out byte[] byary);
                StreamMessage oCopy = new StreamMessage();
                oCopy.Set(endpoint, byary, byary.Length);
                oReceived.Add(oCopy);
            });
            // A nonzero Start result fails the test before any datagram is sent.
            Assert.Equal(0, oStream.Start());
            return oStream;
        }

        /// <summary>
        /// Lays out the header the decoders read, all big-endian. It writes the total length in
        /// bytes 0-1, a header word of 0x13 in bytes 2-3 that the decoders report as sequence 3,
        /// and a 32-bit address in bytes 4-7. The 32-bit values follow from byte 8, and the caller
        /// sizes i32Length to fit them.
        /// </summary>
        static byte[] Datagram(int i32Length, UInt32 u32Address, UInt32[] u32aryValues)
        {
            byte[] byary = new byte[i32Length];
            BinaryPrimitives.WriteInt16BigEndian(byary.AsSpan(0), (Int16)i32Length);
            BinaryPrimitives.WriteInt16BigEndian(byary.AsSpan(2), 0x13);
            BinaryPrimitives.WriteUInt32BigEndian(byary.AsSpan(4), u32Address);
            for (int i = 0; i < u32aryValues.Length; i++)
            {
                BinaryPrimitives.WriteUInt32BigEndian(byary.AsSpan(8 + 4 * i), u32aryValues[i]);
            }
            return byary;
        }

        [Fact]
        public void ListenerReceivesAndDecodesEachStreamForm()
        {
            int i32Port = FreeUdpPort();
            BlockingCollection<StreamMessage> oReceived = new BlockingCollection<StreamMessage>();
            JalvinixMMPStream oStream = StartListener(i32Port, oReceived);
            using (UdpClient oSender = new UdpClient())
            {
                IPEndPoint oTarget = new IPEndPoint(IPAddress.Loopback, i32Port);
                // SingleToUInt32Bits gives the float's IEEE 754 bits, so the Single decoder can be
                // checked against 2.5 sent inside a Uint32 array.
                UInt32 u32Float = BitConverter.SingleToUInt32Bits(2.5f);
                oSender.Send(Datagram(16, 0xF0D81000, new UInt32[] { 7, u32Float }), 16, oTarget);
                // The brain stream datagram is 604 bytes with no trailing values, so bytes 4-7
                // hold an address of 0 unless overwritten.
                byte[] byaryBrain = Datagram(604, 0, new UInt32[0]);
                // Analog floats start at byte 4, so index 63 sits at 4 + 4 * 63 = 256. The Uint32
                // values start at 260, the state word at 516 and the active word at 540.
                BinaryPrimitives.WriteUInt32BigEndian(byaryBrain.AsSpan(4 + 4 * 63), u32Float);
                BinaryPrimitives.WriteUInt32BigEndian(byaryBrain.AsSpan(260), 99);
                // With both the top and bottom bit set, a wrong byte order or swapped halves in
                // the 64-bit decode would give a different value.
                BinaryPrimitives.WriteUInt64BigEndian(byaryBrain.AsSpan(516), 0x8000000000000001);
                BinaryPrimitives.WriteUInt64BigEndian(byaryBrain.AsSpan(540), 6);
                oSender.Send(byaryBrain, byaryBrain.Length, oTarget);

                // TryTake waits up to 5 s, and the short datagram, sent first, is expected first.
                Assert.True(oReceived.TryTake(out StreamMessage oMessage, 5000));
                Assert.True(JalvinixMMPStream.ProcessMessageasBrainStreamUint32Array(oMessage, out EndPoint endpoint, out Int16 i16Sequence, out UInt32 u32Address, 2, out UInt32[] u32aryValues));
                Assert.Equal(3, i16Sequence);
                Assert.Equal(0xF0D81000u, u32Address);
                Assert.Equal(7u, u32aryValues[0]);
                Assert.True(JalvinixMMPStream.ProcessMessageasBrainStreamSingleArray(oMessage, out endpoint, out i16Sequence, out Int32 i32Address, 2, out float[] f32aryValues));
                Assert.Equal(2.5f, f32aryValues[1]);
                Assert.True(JalvinixMMPStream.ProcessMessageasBrainStreamRawBytes(oMessage, out endpoint, out int i32Length, out byte[] byary));
                Assert.Equal(16, i32Length);
                // Asking for 3 values fails, because the 16-byte datagram has only 16 - 8 = 8
                // bytes after the header, room for 2.
                Assert.False(JalvinixMMPStream.ProcessMessageasBrainStreamUint32Array(oMessage, out endpoint, out i16Sequence, out u32Address, 3, out u32aryValues));
                // The short datagram is also refused as a brain stream.
                Assert.False(JalvinixMMPStream.ProcessMessageasBrainStream(oMessage, out endpoint, out i16Sequence, out float[] faryAnalog, out u32aryValues, out UInt64 u64States, out UInt64 u64On, out UInt64 u64Off, out UInt64 u64Active));

                Assert.True(oReceived.TryTake(out oMessage, 5000));
                Assert.True(JalvinixMMPStream.ProcessMessageasBrainStream(oMessage, out endpoint, out i16Sequence, out faryAnalog, out u32aryValues, out u64States, out u64On, out u64Off, out u64Active));
                Assert.Equal(2.5f, faryAnalog[63]);
                Assert.Equal(99u, u32aryValues[0]);
                Assert.Equal(0x8000000000000001, u64States);
                Assert.Equal(6ul, u64Active);
            }
            // Stop comes before Close, the reverse of Open then Start in StartListener.
            oStream.Stop();
            oStream.Close();
        }
    }
}
