using System;
using System.IO;
using System.Threading.Tasks;
using BrainStandIn;
using Pelsarix.Crc;
using Pelsarix.TorneRix;
using Xunit;

namespace TorneRix.Tests
{
    public class ConnectionTests
    {
        [Theory]
        [InlineData(JalvinixMMP.Connection.TcpIp)]
        [InlineData(JalvinixMMP.Connection.UdpIp)]
        [InlineData(JalvinixMMP.Connection.TcpIpv6)]
        [InlineData(JalvinixMMP.Connection.UdpIpv6)]
        public void OpenWriteReadBackAndCloseOnEachNetworkTransport(JalvinixMMP.Connection eConnection)
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain, eConnection);
                Assert.Equal(0, oMmp.WriteInts(JalvinixMMP.i64cMMPI32Scratchpad0, 2, new Int32[] { -5, 77 }, 0));
                Int32[] i32aryRead = new Int32[2];
                Assert.Equal(0, oMmp.ReadInts(JalvinixMMP.i64cMMPI32Scratchpad0, 2, i32aryRead, 0));
                Assert.Equal(new Int32[] { -5, 77 }, i32aryRead);
                Assert.Equal(0, oMmp.Close());
                Assert.Equal(-1, oMmp.ReadInts(JalvinixMMP.i64cMMPI32Scratchpad0, 2, i32aryRead, 0));
            }
        }

        [Fact]
        public void OpenSerialWriteReadBackAndClose()
        {
            String sDirectory = Directory.CreateTempSubdirectory().FullName;
            using (System.Diagnostics.Process oSocat = StandIn.PtyPair(sDirectory + "/brain", sDirectory + "/library"))
            using (Brain oBrain = new Brain())
            {
                try
                {
                    oBrain.StartSerial(sDirectory + "/brain");
                    JalvinixMMP oMmp = new JalvinixMMP();
                    Assert.Equal(0, oMmp.OpenSerial(sDirectory + "/library", 115200, 3, 2000, 0));
                    Assert.Equal(0, oMmp.WriteULongs(JalvinixMMP.i64cMMPI64Scratchpad0, 1, new UInt64[] { 0x0102030405060708 }, 0));
                    UInt64[] u64aryRead = new UInt64[1];
                    Assert.Equal(0, oMmp.ReadULongs(JalvinixMMP.i64cMMPI64Scratchpad0, 1, u64aryRead, 0));
                    Assert.Equal(0x0102030405060708ul, u64aryRead[0]);
                    Assert.Equal(0, oMmp.Close());
                }
                finally
                {
                    oSocat.Kill();
                }
            }
        }

        [Fact]
        public void SerialLateReplyArrivingWithTheAnswerIsSkipped()
        {
            String sDirectory = Directory.CreateTempSubdirectory().FullName;
            using (System.Diagnostics.Process oSocat = StandIn.PtyPair(sDirectory + "/brain", sDirectory + "/library"))
            using (FileStream oBrainEnd = new FileStream(sDirectory + "/brain", FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1))
            {
                try
                {
                    JalvinixMMP oMmp = new JalvinixMMP();
                    Assert.Equal(0, oMmp.OpenSerial(sDirectory + "/library", 115200, 3, 2000, 0));
                    Task<Int32> oWrite = Task.Run(() => oMmp.WriteInts(JalvinixMMP.i64cMMPI32Scratchpad0, 1, new Int32[] { 5 }, 0));
                    Byte[] byaryRequest = new Byte[6 + 16 + 4];
                    oBrainEnd.ReadExactly(byaryRequest, 0, byaryRequest.Length);
                    // A late reply to an earlier request and the answer arrive in one write.
                    Byte[] byaryReplies = new Byte[2 * 17];
                    for (Int32 i32Frame = 0; i32Frame < 2; i32Frame++)
                    {
                        Int32 i32Start = i32Frame * 17;
                        byaryReplies[i32Start] = 2;
                        byaryReplies[i32Start + 4] = 12;
                        byaryReplies[i32Start + 7] = (Byte)(i32Frame == 0 ? byaryRequest[8] ^ 0x04 : byaryRequest[8]);
                        byaryReplies[i32Start + 8] = 0x20;
                        ushort u16Crc = 0;
                        new Crc(Crc.eCrcMethod.Crc16Reverse).GenerateCrc(byaryReplies, i32Start, 17, ref u16Crc);
                        byaryReplies[i32Start + 1] = (Byte)(u16Crc >> 8);
                        byaryReplies[i32Start + 2] = (Byte)u16Crc;
                    }
                    oBrainEnd.Write(byaryReplies, 0, byaryReplies.Length);
                    oBrainEnd.Flush();
                    Assert.Equal(0, oWrite.Result);
                    Assert.Equal(0, oMmp.Close());
                }
                finally
                {
                    oSocat.Kill();
                }
            }
        }

        [Fact]
        public void CallsWhileNotOpenAndOpenToNoListenerAreCommFaults()
        {
            JalvinixMMP oMmp = new JalvinixMMP();
            Assert.Equal(-1, oMmp.ScratchpadFloatRead(new float[1], 0, 1, 0));
            StandIn.AssertFault(oMmp, true, false, "Object is not open.");

            Int32 i32Port;
            using (Brain oBrain = StandIn.Start())
            {
                i32Port = oBrain.Port;
            }
            Assert.Equal(-1, oMmp.Open("127.0.0.1", i32Port, JalvinixMMP.Connection.TcpIp, 500, 0));
            StandIn.AssertFault(oMmp, true, false);
            Assert.Equal(-1, oMmp.Open("127.0.0.1", i32Port, JalvinixMMP.Connection.SerialOst, 500, 0));
            StandIn.AssertFault(oMmp, false, true);
        }

        [Fact]
        public void FaultIsReportedOnceAndRejectedAddressGivesResultCode()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                Assert.Equal(-1, oMmp.ReadInts(JalvinixMMP.i64cMMPI32Scratchpad0, 0, new Int32[1], 0));
                StandIn.AssertFault(oMmp, false, true, "Length is out of bounds");
                StandIn.AssertFault(oMmp, false, false);

                Assert.Equal(-10, oMmp.ReadInts(0x0000123400000000, 1, new Int32[1], 0));
                Assert.Equal(1, oMmp.LastJalvinixMmpProtocolResultCode);
                Assert.Equal(-10, oMmp.WriteInts(0x0000123400000000, 1, new Int32[1], 0));
                oMmp.Close();
            }
        }

        [Fact]
        public void FreshReadIsAnsweredFromTheCacheUntilAWrite()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain, JalvinixMMP.Connection.TcpIp, 60000);
                float[] f32aryRead = new float[1];
                Assert.Equal(0, oMmp.ScratchpadFloatWrite(new float[] { 1.5f }, 0, 1, 10));
                Assert.Equal(0, oMmp.ScratchpadFloatRead(f32aryRead, 0, 1, 10));
                oBrain.Write(JalvinixMMP.i64cMMPF32Scratchpad0 + 40, BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(BitConverter.SingleToInt32Bits(9f))), 0, 4);
                Assert.Equal(0, oMmp.ScratchpadFloatRead(f32aryRead, 0, 1, 10));
                Assert.Equal(1.5f, f32aryRead[0]);
                Assert.Equal(0, oMmp.ScratchpadFloatWrite(new float[] { 2.5f }, 0, 1, 11));
                Assert.Equal(0, oMmp.ScratchpadFloatRead(f32aryRead, 0, 1, 10));
                Assert.Equal(9f, f32aryRead[0]);
                oMmp.Close();

                oMmp = StandIn.Open(oBrain, JalvinixMMP.Connection.UdpIp, 0);
                Assert.Equal(0, oMmp.ScratchpadFloatRead(f32aryRead, 0, 1, 10));
                oBrain.Write(JalvinixMMP.i64cMMPF32Scratchpad0 + 40, new Byte[4], 0, 4);
                Assert.Equal(0, oMmp.ScratchpadFloatRead(f32aryRead, 0, 1, 10));
                Assert.Equal(0f, f32aryRead[0]);
                oMmp.Close();
            }
        }
    }
}
