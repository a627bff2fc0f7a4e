/*
 * Writes raw bytes at fixed brain addresses before opening, then checks how
 * ReadBrainDiagnosticInformation decodes them. It covers NUL-terminated ASCII strings, big-endian
 * words and their dotted or formatted text, the millisecond uptime and its text, and one entry of
 * the modules-discovered table. A second test shows that an object never opened returns -1 with a
 * comm fault but still hands back a 16-entry table.
 */
using System;
using System.Text;
using BrainStandIn;
using Pelsarix.TorneRix;
using Xunit;

namespace TorneRix.Tests
{
    public class DiagnosticsTests
    {
        /// <summary>
        /// Copies the whole array to the given address so the reader finds those bytes when it
        /// runs.
        /// </summary>
        static void Seed(Brain oBrain, Int64 i64Address, Byte[] byary)
        {
            oBrain.Write(i64Address, byary, 0, byary.Length);
        }

        [Fact]
        public void SeededDiagnosticsAreDecoded()
        {
            using (Brain oBrain = StandIn.Start())
            {
                // The bytes after the NUL must be dropped, so only "BrainX" is expected as the
                // device name.
                Seed(oBrain, 0xFFFFF0300080, Encoding.ASCII.GetBytes("BrainX\0junk"));
                Seed(oBrain, 0xFFFFF03000A0, Encoding.ASCII.GetBytes("Mar 04 2021\0"));
                Seed(oBrain, 0xFFFFF03000B0, Encoding.ASCII.GetBytes("12:34:56\0"));
                // Major 9, minor 1, release type 3 (standard), build 2: "S9.1C".
                Seed(oBrain, 0xFFFFF030001C, new Byte[] { 9, 1, 3, 2 });
                Seed(oBrain, 0xFFFFF0300034, new Byte[] { 10, 20, 30, 40 });
                Seed(oBrain, 0xFFFFF0300038, new Byte[] { 255, 255, 0, 0 });
                // 90,061,001 ms = 1 day 1 hour 1 minute 1.001 s.
                Seed(oBrain, 0xFFFFF0300228, new Byte[] { 0, 0, 0, 0, 0x05, 0x5E, 0x38, 0xC9 });
                // This sets entry 15 of a table of 4-byte entries based at 0xFFFFF03000C0. The
                // bytes 0, 0, 1, 2 read big-endian as 0x102.
                Seed(oBrain, 0xFFFFF03000C0 + 4 * 15, new Byte[] { 0, 0, 1, 2 });

                JalvinixMMP oMmp = StandIn.Open(oBrain);
                Assert.Equal(0, oMmp.ReadBrainDiagnosticInformation(out JalvinixMMP.structBrainDiagnosticInformation oInfo));
                Assert.Equal("BrainX", oInfo.sDevice);
                Assert.Equal("Mar 04 2021", oInfo.sFirmwareDate);
                Assert.Equal("12:34:56", oInfo.sFirmwareTime);
                // The four version bytes are packed into one word in address order: 9, 1, 3, 2
                // gives 0x09010302.
                Assert.Equal(0x09010302u, oInfo.u32FirmwareVersion);
                Assert.Equal("S9.1C", oInfo.sFirmwareVersion);
                Assert.Equal(0x0A141E28u, oInfo.u32IpAddress);
                Assert.Equal("10.20.30.40", oInfo.sIpAddress);
                Assert.Equal("255.255.0.0", oInfo.sSubnetworkAddress);
                Assert.Equal(90061001ul, oInfo.u64MsSincePowerup);
                Assert.Equal("1 days 1 hours 1 minutes 1.001 seconds", oInfo.sUpTime);
                Assert.Equal(0x102u, oInfo.u32aryModulesTimesDiscovered[15]);
                oMmp.Close();
            }
        }

        [Fact]
        public void NotOpenIsACommFault()
        {
            // Open is never called, so every read must stop at the not-open check.
            JalvinixMMP oMmp = new JalvinixMMP();
            Assert.Equal(-1, oMmp.ReadBrainDiagnosticInformation(out JalvinixMMP.structBrainDiagnosticInformation oInfo));
            StandIn.AssertFault(oMmp, true, false, "Object is not open.");
            // Even when the read fails, the out structure carries a table of 16 entries rather
            // than null.
            Assert.Equal(16, oInfo.u32aryModulesTimesDiscovered.Length);
        }
    }
}
