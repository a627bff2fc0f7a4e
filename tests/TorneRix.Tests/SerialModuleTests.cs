/*
 * Checks that serial port settings written through JalvinixMMP land in the Brain's memory at the
 * expected place and byte layout, that they read back unchanged, and that port numbers outside 0
 * to 31 are refused. Each test starts a Brain, opens the library on it through StandIn, and drives
 * the library. It then inspects memory directly with Brain.Read and closes the library before the
 * using block disposes the Brain.
 */
using System;
using BrainStandIn;
using Pelsarix.TorneRix;
using Xunit;

namespace TorneRix.Tests
{
    public class SerialModuleTests
    {
        [Fact]
        public void ConfigurationOfTwoPortsRoundTrips()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                // Port 30 gets the opposite value for every flag and an end-of-message of -1, so
                // the read-backs below show that each port keeps its own settings.
                Assert.Equal(0, oMmp.WriteSerialModuleConfiguration(5, 22005, 115200, JalvinixMMP.SerialParity.Even, 7, 2, true, true, 0x0D, true));
                Assert.Equal(0, oMmp.WriteSerialModuleConfiguration(30, 22030, 9600, JalvinixMMP.SerialParity.Odd, 8, 1, false, false, -1, false));
                // Port 5: 16-byte block at 5 * 16, parity 'E' over data, stop bits and flow control.
                Assert.Equal(new Byte[] { 0, 0, 0x55, 0xF5, 0, 0x01, 0xC2, 0x00, 0x45, 7, 2, 1, 1, 0, 0, 0 },
                    oBrain.Read(JalvinixMMP.i64cMMPSerialPortConfig + 80, 16));
                // In the block above, bytes 2-3 hold the TCP port big-endian (0x55F5 = 22005) and
                // bytes 5-7 hold the baud rate (0x01C200 = 115200). The end-of-message character
                // sits at the same offset 80, but in its own table.
                Assert.Equal(new Byte[] { 0, 0, 0, 0x0D }, oBrain.Read(JalvinixMMP.i64cMMPSerialPortEom + 80, 4));
                // One 32-bit mode word is shared by the ports and read without a port offset.
                // After both writes it reads 0x00000100, with port 5 given true and port 30 given
                // false for all their flags.
                Assert.Equal(new Byte[] { 0, 0, 1, 0 }, oBrain.Read(JalvinixMMP.i64cMMPSerialPortMode, 4));

                Assert.Equal(0, oMmp.ReadSerialModuleConfiguration(5, out Int32 i32TcpPort, out Int32 i32BaudRate, out JalvinixMMP.SerialParity eParity,
                    out Byte byDataBits, out Byte byStopBits, out Boolean bFlow, out Boolean bTestMessage, out Int32 i32Eom, out Boolean b4Wire));
                Assert.Equal((22005, 115200, JalvinixMMP.SerialParity.Even, (Byte)7, (Byte)2, true, true, 0x0D, true),
                    (i32TcpPort, i32BaudRate, eParity, byDataBits, byStopBits, bFlow, bTestMessage, i32Eom, b4Wire));

                Assert.Equal(0, oMmp.ReadSerialModuleConfiguration(30, out i32TcpPort, out i32BaudRate, out eParity,
                    out byDataBits, out byStopBits, out bFlow, out bTestMessage, out i32Eom, out b4Wire));
                // An end-of-message of -1 survives the round trip as -1, not as a byte value.
                Assert.Equal((22030, 9600, JalvinixMMP.SerialParity.Odd, (Byte)8, (Byte)1, false, false, -1, false),
                    (i32TcpPort, i32BaudRate, eParity, byDataBits, byStopBits, bFlow, bTestMessage, i32Eom, b4Wire));
                oMmp.Close();
            }
        }

        [Fact]
        public void PortOutside0To31IsAnArgumentFault()
        {
            using (Brain oBrain = StandIn.Start())
            {
                JalvinixMMP oMmp = StandIn.Open(oBrain);
                // 32 is one past the last port, so the call returns -1. It records an argument
                // fault rather than a communication fault, and the fault message names the value
                // received.
                Assert.Equal(-1, oMmp.WriteSerialModuleConfiguration(32, 22032, 9600, JalvinixMMP.SerialParity.None, 8, 1, false, false, 0, false));
                StandIn.AssertFault(oMmp, false, true, "received 32");
                // The read path rejects -1 the same way, with the same kind of fault.
                Assert.Equal(-1, oMmp.ReadSerialModuleConfiguration(-1, out Int32 i32TcpPort, out Int32 i32BaudRate, out JalvinixMMP.SerialParity eParity,
                    out Byte byDataBits, out Byte byStopBits, out Boolean bFlow, out Boolean bTestMessage, out Int32 i32Eom, out Boolean b4Wire));
                StandIn.AssertFault(oMmp, false, true, "received -1");
                oMmp.Close();
            }
        }
    }
}
