using System;
using System.Globalization;
using BrainStandIn;
using Pelsarix.TorneRix;
using Xunit;

namespace TorneRix.Tests
{
    public class BrainSettingsTests
    {
        [Fact]
        public void CommandUnitAndWatchdogWordsRoundTrip()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                Assert.Equal(0, oMmp.WriteStatusCommand(JalvinixMMP.StatusWriteCommand.StoreToFlash));
                Assert.Equal(new Byte[] { 0, 0, 0, 3 }, oBrain.Read(JalvinixMMP.i64cMMPCommandStatus, 4));

                Assert.Equal(0, oMmp.WriteFOrCStatus(true));
                Assert.Equal(new Byte[] { 0, 0, 0, 1 }, oBrain.Read(JalvinixMMP.i64cMMPFOrCStatus, 4));
                Assert.Equal(0, oMmp.ReadFOrCStatus(out Boolean bIsFahrenheit));
                Assert.True(bIsFahrenheit);
                Assert.Equal(0, oMmp.WriteFOrCStatus(false));
                Assert.Equal(0, oMmp.ReadFOrCStatus(out bIsFahrenheit));
                Assert.False(bIsFahrenheit);

                Assert.Equal(0, oMmp.WriteWatchdogTime(0x01020304));
                Assert.Equal(new Byte[] { 1, 2, 3, 4 }, oBrain.Read(JalvinixMMP.i64cMMPWatchdogTimeMs, 4));
                Assert.Equal(0, oMmp.ReadWatchdogTime(out Int32 i32WatchdogTimeMs));
                Assert.Equal(0x01020304, i32WatchdogTimeMs);
                oMmp.Close();
            }
        }

        [Fact]
        public void DateTimeRoundTripsInTheTwentyTwoCharacterFormat()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                Assert.Equal(0, oMmp.WriteDateTime("2024-02-29 13:45:07.00"));
                Assert.Equal(0, oMmp.ReadDateTime(out String sDateTime));
                Assert.Equal("2024-02-29 13:45:07.00", sDateTime);

                DateTime dtmBefore = DateTime.Now.AddSeconds(-1);
                Assert.Equal(0, oMmp.WriteLocalDateTime());
                DateTime dtmAfter = DateTime.Now.AddSeconds(1);
                Assert.Equal(0, oMmp.ReadDateTime(out sDateTime));
                DateTime dtmRead = DateTime.ParseExact(sDateTime, "yyyy-MM-dd HH:mm:ss.00", CultureInfo.InvariantCulture);
                Assert.InRange(dtmRead, dtmBefore, dtmAfter);
                oMmp.Close();
            }
        }

        [Fact]
        public void ScannerFlagsAreWrittenWithTheirComplementAndReadFromTheReadArea()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                Assert.Equal(0, oMmp.WriteScannerFlags(0x11));
                Assert.Equal(new Byte[] { 0, 0, 0, 0x11, 0xFF, 0xFF, 0xFF, 0xEE }, oBrain.Read(JalvinixMMP.i64cMMPScannerFlagWrite, 8));

                oBrain.Write(JalvinixMMP.i64cMMPScannerFlagRead, new Byte[] { 0x80, 0, 0x01, 0x05 }, 0, 4);
                Assert.Equal(0, oMmp.ReadScannerFlags(out Int32 i32ScannerFlags));
                Assert.Equal(unchecked((Int32)0x80000105), i32ScannerFlags);
                oMmp.Close();
            }
        }

        [Fact]
        public void NegativeWatchdogAndDateNot22LongAreArgumentFaults()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                Assert.Equal(-1, oMmp.WriteWatchdogTime(-1));
                StandIn.AssertFault(oMmp, false, true, "negative");
                Assert.Equal(-1, oMmp.WriteDateTime("2024-02-29 13:45:07"));
                StandIn.AssertFault(oMmp, false, true, "exact format");
                Assert.Equal(new Byte[4], oBrain.Read(JalvinixMMP.i64cMMPWatchdogTimeMs, 4));
                Assert.Equal(new Byte[23], oBrain.Read(JalvinixMMP.i64cMMPDateTimeAddress, 23));
                oMmp.Close();
            }
        }

        [Fact]
        public void BlinkCodeFlagReadsBackOffAndOn()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                Assert.Equal(0, oMmp.WritePacSBCommunicationBlinkCodeFlag(false));
                Assert.Equal(0, oMmp.ReadPacSBCommunicationBlinkCodeFlag(out Boolean bEnabled));
                Assert.False(bEnabled);
                Assert.Equal(0, oMmp.WritePacSBCommunicationBlinkCodeFlag(true));
                Assert.Equal(0, oMmp.ReadPacSBCommunicationBlinkCodeFlag(out bEnabled));
                Assert.True(bEnabled);
                oMmp.Close();
            }
        }
    }
}
