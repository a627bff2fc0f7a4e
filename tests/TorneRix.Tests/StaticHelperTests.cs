/*
 * Checks the static JalvinixMMP helpers against values worked out by hand, with no Brain or
 * connection. It covers temperature conversion, point numbers for 64, 512 and 4096 point layouts
 * and their inverse, and serial or SSI port index. It also covers firmware version text and float
 * bit reinterpretation.
 */
using System;
using Pelsarix.TorneRix;
using Xunit;

namespace TorneRix.Tests
{
    public class StaticHelperTests
    {
        [Fact]
        public void HelpersGiveHandWorkedValues()
        {
            // Each input scale and each output scale once.
            Assert.Equal(298.15, JalvinixMMP.ConvertTemperature(25, JalvinixMMP.TemperatureScale.Celsius, JalvinixMMP.TemperatureScale.Kelvin), 9);
            // 300 K is 26.85 °C, and 26.85 * 1.8 + 32 = 80.33 °F. The comparisons allow 9 decimal
            // places.
            Assert.Equal(80.33, JalvinixMMP.ConvertTemperature(300, JalvinixMMP.TemperatureScale.Kelvin, JalvinixMMP.TemperatureScale.Fahrenheit), 9);
            // 212 + 459.67 = 671.67 °R. The next line goes back: 671.67 / 1.8 - 273.15 = 100 °C.
            Assert.Equal(671.67, JalvinixMMP.ConvertTemperature(212, JalvinixMMP.TemperatureScale.Fahrenheit, JalvinixMMP.TemperatureScale.Rankine), 9);
            Assert.Equal(100.0, JalvinixMMP.ConvertTemperature(671.67, JalvinixMMP.TemperatureScale.Rankine, JalvinixMMP.TemperatureScale.Celsius), 9);

            // These fit module * 4, module * 32 and module * 64 plus channel: 3 * 4 + 2 = 14, 2 *
            // 32 + 5 = 69 and 10 * 64 + 3 = 643. The three calls below split each point back into
            // module and channel.
            Assert.Equal(14, JalvinixMMP.GetPointNumberFor64(3, 2));
            Assert.Equal(69, JalvinixMMP.GetPointNumberFor512(2, 5));
            Assert.Equal(643, JalvinixMMP.GetPointNumberFor4096(10, 3));
            JalvinixMMP.GetModuleAndChannelFromPoint64(14, out Int32 i32Module, out Int32 i32Channel);
            Assert.Equal((3, 2), (i32Module, i32Channel));
            JalvinixMMP.GetModuleAndChannelFromPoint512(69, out i32Module, out i32Channel);
            Assert.Equal((2, 5), (i32Module, i32Channel));
            JalvinixMMP.GetModuleAndChannelFromPoint4096(643, out i32Module, out i32Channel);
            Assert.Equal((10, 3), (i32Module, i32Channel));
            // Two ports per module: 7 * 2 + 1 = 15 and 15 * 2 + 0 = 30. Module 15 is the highest
            // that is accepted.
            Assert.Equal(15, JalvinixMMP.GetSerialOrSsiPortIndexFromModuleAndChannel(7, 1));
            Assert.Equal(30, JalvinixMMP.GetSerialOrSsiPortIndexFromModuleAndChannel(15, 0));

            // major 3, minor 69, kind 1 (B), level 0 (A); major 10, minor 5, kind 3 (S), level 25 (Z);
            // kind 2 (R), level 2 (C); kind 4 and level 26 have no letter.
            Assert.Equal("B3.69A", JalvinixMMP.ConvertNumberToFirmwareVersion(0x03450100));
            Assert.Equal("S10.5Z", JalvinixMMP.ConvertNumberToFirmwareVersion(0x0A050319));
            Assert.Equal("R0.0C", JalvinixMMP.ConvertNumberToFirmwareVersion(0x00000202));
            Assert.Equal("?1.2?", JalvinixMMP.ConvertNumberToFirmwareVersion(0x0102041A));

            // These are IEEE 754 bit patterns. 0x3F800000 is 1.0, and 0xC0200000 is the sign bit
            // with 1.25 * 2^1, giving -2.5.
            Assert.Equal(0x3F800000u, JalvinixMMP.SingleToUInt32(1.0f));
            Assert.Equal(-2.5f, JalvinixMMP.UInt32ToSingle(0xC0200000u));
        }

        [Fact]
        public void OutOfRangeModuleOrChannelGivesMinusOne()
        {
            // Modules run 0 to 15 and channels 0 to 1. One past either end, on either side, gives
            // -1 rather than an exception.
            Assert.Equal(-1, JalvinixMMP.GetSerialOrSsiPortIndexFromModuleAndChannel(16, 0));
            Assert.Equal(-1, JalvinixMMP.GetSerialOrSsiPortIndexFromModuleAndChannel(-1, 0));
            Assert.Equal(-1, JalvinixMMP.GetSerialOrSsiPortIndexFromModuleAndChannel(0, 2));
            Assert.Equal(-1, JalvinixMMP.GetSerialOrSsiPortIndexFromModuleAndChannel(0, -1));
        }
    }
}
