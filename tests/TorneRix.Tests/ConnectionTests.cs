using System;
using System.IO;
using BrainStandIn;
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
