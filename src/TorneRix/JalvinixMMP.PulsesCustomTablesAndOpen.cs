/*
 * Controls pulse outputs, reads and writes the custom address and data tables, caches blocks of
 * brain memory, and opens and closes the link to a brain for the JalvinixMMP class. The device
 * calls here run under objLock and first check bIsOpen. For pulse calls, the point index is then
 * checked for the 64- or 512-point layout and turned into memory-map addresses. Each call sends
 * one BlockWriteRequest or BlockReadRequest and returns its result. Writes build big-endian byte
 * arrays first, and reads decode big-endian values from the shared byaryRx buffer after the
 * request. Argument and open-state failures set one of bCommFault, bArgumentFault or
 * bProtocolFault, clear the other two, log sFaultMessage and return -1. Open or OpenSerial must
 * succeed first, because in this file only OpenResult sets bIsOpen; Close clears it and gives the
 * current device an empty cache.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Pelsarix.Ip4;
using Pelsarix.SerialCommunications;

namespace Pelsarix
{
    namespace TorneRix
    {
        /// <summary>Class that interfaces between your application and a PAC or SNAP PAC Brain running the MMP3 protocol.</summary>
        public partial class JalvinixMMP
        {
            #region Helpers

            /// <summary>
            /// Holds one copy of a block of brain memory: its start address, its bytes and the tick
            /// time they were taken. Compare tests for an exact address and length match, and
            /// CacheValid decides whether the copy is fresh. CheckWrite and Invalidate zero the
            /// time so the next read goes back to the device. Close and SetDevice give the current
            /// device a new, empty list of these entries.
            /// </summary>
            internal class MMPCache
            {
                /// <summary>
                /// A zero time stamp marks the entry stale. The current UTC tick count is far
                /// larger than any Int32 timeout converted to ticks, so CacheValid fails for every
                /// timeout until Set is called.
                /// </summary>
                internal MMPCache()
                {
                    i64LastCacheTime = 0;
                }
                /// <summary>
                /// Takes its own copy of the first i32Length bytes, so later changes to the
                /// caller's buffer do not alter the cached data. byary must hold at least i32Length
                /// bytes, or Array.Copy throws.
                /// </summary>
                internal void Set(Int64 i64Address, byte[] byary, Int32 i32Length)
                {
                    this.i64Address = i64Address;
                    // The length of this array becomes the cached length that Compare, CheckWrite,
                    // UpdateCache and GetCache use from now on.
                    this.byary = new byte[i32Length];
                    Array.Copy(byary, this.byary, this.byary.Length);
                    // Ticks are 100-nanosecond units, the same unit CacheValid converts the
                    // timeout into. UTC keeps the age free of local clock shifts.
                    i64LastCacheTime = DateTime.UtcNow.Ticks;
                }
                /// <summary>
                /// Overwrites the cached bytes in place and restarts the age. The length stays as
                /// Set fixed it, so byary must hold at least that many bytes, and any extra bytes
                /// are ignored.
                /// </summary>
                internal void UpdateCache(byte[] byary)
                {
                    Array.Copy(byary, this.byary, this.byary.Length);
                    i64LastCacheTime = DateTime.UtcNow.Ticks;
                }
                /// <summary>
                /// An entry is fresh when it was taken less than i32CacheTimeoutMs ago.
                /// Milliseconds times 10000 gives ticks, and the 10000L constant makes the product
                /// Int64, so large timeouts do not overflow. Example: a 250 ms timeout is 2,500,000
                /// ticks, so an entry set at tick T is valid until just before T + 2,500,000. A
                /// timeout of 0 makes every entry stale at once.
                /// </summary>
                internal bool CacheValid(Int32 i32CacheTimeoutMs)
                {
                    //100 nanoseconds tick each
                    if (i64LastCacheTime + (i32CacheTimeoutMs * (10000L)) > DateTime.UtcNow.Ticks)
                        return true;

                    return false;
                }
                /// <summary>
                /// Returns true only for the same start address and the same byte length. A read of
                /// a sub-range, or of an overlapping range of the same block, does not match.
                /// </summary>
                internal bool Compare(Int64 i64Address, Int32 i32Length)
                {
                    if (this.i64Address == i64Address && this.byary.Length == i32Length)
                        return true;

                    return false;
                }

                //Caller must double check their arguments to not overrun.
                internal void GetCache(byte[] byary)
                {
                    // Copies exactly the cached length into the front of byary and leaves any
                    // further bytes of the caller's array unchanged.
                    Array.Copy(this.byary, byary, this.byary.Length);
                }
                /// <summary>
                /// Drops the entry if a write of i32Length bytes at i64Address touches the cached
                /// range. The cache spans [start, start + length) and the write is taken as [start,
                /// start + length] with its end included, so a write ending exactly where the cache
                /// begins also invalidates it.
                /// </summary>
                internal void CheckWrite(Int64 i64Address, Int32 i32Length)
                {
                    Int64 i64Start1 = i64Address;
                    Int64 i64End1 = i64Address + i32Length;      //Keep one inclusive.

                    Int64 i64Start2 = this.i64Address;
                    Int64 i64End2 = this.i64Address + this.byary.Length;     //Exclusive.

                    // Three cases: the write starts inside the cache, the write's end lies inside
                    // the cache, or the write covers the whole cache. Example with a cache at
                    // 100..107: a write at 104 of 8 bytes hits the first test. A write at 96 of 8
                    // bytes ends at 104 and hits the second. A write at 90 of 30 bytes spans
                    // 90..120 and hits the third. A write at 108 starts at the exclusive end,
                    // matches none and keeps the entry.
                    if ((i64Start1 >= i64Start2 && i64Start1 < i64End2) || (i64End1 >= i64Start2 && i64End1 < i64End2) ||
                        (i64Start1 <= i64Start2 && i64End1 >= i64End2))
                    {
                        //Invalidate the cache since the data has been written to.
                        i64LastCacheTime = 0;
                    }
                }
                /// <summary>
                /// Makes the next CacheValid fail but keeps the address and bytes, so Compare still
                /// matches and UpdateCache can refill the entry.
                /// </summary>
                internal void Invalidate()
                {
                    i64LastCacheTime = 0;
                }

                /// <summary>
                /// Start address of the cached block in the brain's memory map.
                /// </summary>
                internal Int64 i64Address;
                /// <summary>
                /// UTC tick count of the last fill; 0 means stale.
                /// </summary>
                internal Int64 i64LastCacheTime;
                /// <summary>
                /// The cached bytes; their Length is the block length used by every check.
                /// </summary>
                internal byte[] byary;
            }

            public enum AnalogReadOptions : int
            {
                EngineeringUnits = 0,
                Counts = 1,
                Minimum = 2,
                Maximum = 3,
            }

            //Use for Data interpretation.
            internal float NetworkBytesToSingle(byte[] byary, int i32StartIndex)
            {
                // Reads four bytes at i32StartIndex as a host Int32 and swaps them from network
                // (big-endian) order. It then turns the swapped value back into bytes, so ToSingle
                // sees the float's bits in host order. byary needs at least i32StartIndex + 4
                // bytes.
                Byte[] byaryHostOrder = System.BitConverter.GetBytes(
                    IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(byary, i32StartIndex))
                    );

                return System.BitConverter.ToSingle(byaryHostOrder, 0);
            }

            //Use for Data interpretation.
            internal Int32 NetworkBytesToInt32(byte[] byary, int i32StartIndex)
            {
                // Four big-endian bytes at i32StartIndex become a host Int32. On a big-endian host
                // NetworkToHostOrder returns the value unchanged.
                return IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(byary, i32StartIndex));
            }

            #endregion

            public void AboutPulses()
            {
            }

            /// <summary>
            /// Builds the pulse configuration record for one point and writes its first 40 bytes in
            /// one BlockWriteRequest, returning that call's result or -1. Fields are big-endian
            /// 4-byte words: on value at 0, off value at 4, start delay at 8, pulse quantity at 12
            /// (0 for continuous), mode bits at 16, low-state data address at 28, point bit mask at
            /// 32 and high-state data address at 36. The four public Configure methods choose the
            /// mode flags and the meaning of the two values.
            /// </summary>
            internal Int32 PulseRawConfigure(bool bOnOffTimeMode, bool bNPulseMode, bool bInvertMode,
                                    float f32OnValue, float f32OffValue, float f32StartDelayTime, UInt32 u32PulseQuantity,
                                    IoModel eIoModelOfPointIndex, Int32 i32PointIndex64or512)
            {
                Int32 Result = -1;

                lock (objLock)
                {
                    // Without an open connection nothing is sent: bCommFault is set, the other two
                    // faults are cleared, the message is logged and -1 is returned. The other
                    // device calls below start with the same check.
                    if (!bIsOpen)
                    {
                        bCommFault = true;
                        bArgumentFault = false;
                        bProtocolFault = false;
                        sFaultMessage = "Object is not open.";

                        LogErrorInformation();
                        return Result;
                    }

                    Int64 i64PulseBlockAddress;     //Block address for pulse configuration.
                    Int64 i64DataAddressLowState;
                    Int64 i64DataAddressHighState;
                    UInt32 u32PointInBankMask;

                    // Each valid case assigns the pulse block address, both data addresses and the
                    // mask before its break, so the record code after the switch can use all four.
                    switch (eIoModelOfPointIndex)
                    {
                        // 64-point layout: four points per bank, while pulse object numbers step
                        // by 32 per bank. Example: point 9 is bank 2, position 1, pulse object
                        // 2*32+1 = 65. Its low-state address is i64cMmpDigital64PointArea + 512 +
                        // 64, and its high-state address is 4 bytes above that.
                        case IoModel.IoModel64:
                            if (i32PointIndex64or512 < 0 || i32PointIndex64or512 > 63)
                            {
                                bCommFault = false;
                                bArgumentFault = true;
                                bProtocolFault = false;
                                sFaultMessage = "The value i32PointIndex64or512 is out of range for a 64-point configuration. Value provided is " + i32PointIndex64or512 + ".";
                                LogErrorInformation();
                                return Result;
                            }

                            Int32 i32Bank = i32PointIndex64or512 / 4;
                            Int32 i32PointInBank = i32PointIndex64or512 % 4;
                            Int32 i32PulseObjectNumber = i32Bank * 32 + i32PointInBank;
                            i64PulseBlockAddress = i64cMmpPulseConfigure + (i32PulseObjectNumber * i64cMmpPulseConfigureLength);

                            // Banks are 256 bytes apart and points 64 bytes apart within a bank;
                            // the high-state word sits 4 bytes past the low-state word.
                            i64DataAddressLowState = i64cMmpDigital64PointArea + (i32Bank * 256) + (i32PointInBank * 64);
                            i64DataAddressHighState = i64DataAddressLowState + 4;

                            // Here each point has its own data word, so the mask is bit 0 alone.
                            u32PointInBankMask = 1;
                            break;
                        // 512-point layout: the pulse object number is the point index itself, and
                        // data words sit in 64-byte high-density banks of 32 points. Example:
                        // point 70 is bank 2, position 6, so the low-state address is
                        // i64cMMPHighDensityWrite + 128 + 4, the high-state address is 8 bytes
                        // higher, and the mask is 1 << 6 = 0x40.
                        case IoModel.IoModel512:
                            if (i32PointIndex64or512 < 0 || i32PointIndex64or512 > 511)
                            {
                                bCommFault = false;
                                bArgumentFault = true;
                                bProtocolFault = false;
                                sFaultMessage = "The value i32PointIndex64or512 is out of range for a 512-point configuration. Value provided is " + i32PointIndex64or512 + ".";
                                LogErrorInformation();
                                return Result;
                            }

                            i64PulseBlockAddress = i64cMmpPulseConfigure + (i32PointIndex64or512 * i64cMmpPulseConfigureLength);

                            Int32 i32BankNum = i32PointIndex64or512 / 32;
                            Int32 i32PointInHdWriteBank = i32PointIndex64or512 % 32;
                            // Position in bank is 0..31, so the integer division by 32 gives 0 and
                            // the added offset is 4 for every point.
                            i64DataAddressLowState = i64cMMPHighDensityWrite + (i32BankNum * 64) + (4 - 4 * (i32PointInHdWriteBank / 32));
                            i64DataAddressHighState = i64DataAddressLowState + 8;

                            // The bit number equals the position in bank and picks this point out
                            // of the 32-bit bank word.
                            u32PointInBankMask = (UInt32)1 << i32PointInHdWriteBank;
                            break;
                        // An unknown model returns -1 without setting a fault flag or logging.
                        default:
                            return -1;
                    }

                    // A new array is zero-filled, which leaves bytes 20 to 27 of the record at
                    // zero.
                    byte[] bary = new byte[i64cMmpPulseConfigureLength];

                    //Write On State Value.
                    byte[] byaryField = SingleToNetworkBytes(f32OnValue);
                    Buffer.BlockCopy(byaryField, 0, bary, 0, byaryField.Length);

                    //Write Off State Value.
                    byaryField = SingleToNetworkBytes(f32OffValue);
                    Buffer.BlockCopy(byaryField, 0, bary, 4, byaryField.Length);

                    //Start Delay.
                    byaryField = SingleToNetworkBytes(f32StartDelayTime);
                    Buffer.BlockCopy(byaryField, 0, bary, 8, byaryField.Length);

                    //Quantity or zero for Continuous.
                    byaryField = UInt32ToNetworkBytes(u32PulseQuantity);
                    Buffer.BlockCopy(byaryField, 0, bary, 12, byaryField.Length);

                    UInt32 u32Mode;

                    //Control: Mode, Invert.
                    u32Mode = (UInt32)((bOnOffTimeMode == true ? 1 : 0) | (bNPulseMode == true ? 2 : 0) | (bInvertMode == true ? 4 : 0));

                    byaryField = UInt32ToNetworkBytes(u32Mode);
                    Buffer.BlockCopy(byaryField, 0, bary, 16, byaryField.Length);

                    //Low state data address.
                    UInt32 u32Low = (UInt32)(i64DataAddressLowState);
                    // Addresses are cut to their low 32 bits to fit the 4-byte field. The cast
                    // leaves any address below 2^32 unchanged.
                    byaryField = UInt32ToNetworkBytes(u32Low);
                    Buffer.BlockCopy(byaryField, 0, bary, 28, byaryField.Length);

                    byaryField = UInt32ToNetworkBytes(u32PointInBankMask);
                    Buffer.BlockCopy(byaryField, 0, bary, 32, byaryField.Length);

                    //High state data address.
                    UInt32 u32High = (UInt32)(i64DataAddressHighState);
                    byaryField = UInt32ToNetworkBytes(u32High);
                    Buffer.BlockCopy(byaryField, 0, bary, 36, byaryField.Length);

                    // Sends bytes 0..39 of the record to the point's pulse block address. The
                    // record array is sized i64cMmpPulseConfigureLength, which must be at least 40
                    // for the copies above to fit.
                    Result = BlockWriteRequest(i64PulseBlockAddress, bary, 0, 40);
                }

                return Result;
            }

            #region Configuration Commands

            /// <summary>
            /// Continuous pulses set by seconds on and seconds off: on/off time mode, not N-pulse
            /// mode, quantity 0.
            /// </summary>
            public Int32 ConfigureContinuousPulsesTime(bool bInvert, float f32StartDelayTimeSeconds, float f32OnTimeSeconds, float f32OffTimeSeconds, 
                IoModel eIoModelOfPointIndex, Int32 i32PointIndex64or512)
            {
                return PulseRawConfigure(true, false, bInvert, f32OnTimeSeconds, f32OffTimeSeconds, f32StartDelayTimeSeconds, 0, 
                    eIoModelOfPointIndex, i32PointIndex64or512);
            }

            /// <summary>
            /// Continuous pulses set by duty percent and period. The percent goes into the on-value
            /// field and the period into the off-value field, with neither mode flag set.
            /// </summary>
            public Int32 ConfigureContinuousPulsesDuration(bool bInvert, float f32StartDelayTimeSeconds, float f32OnPercent, float f32PeriodSeconds,
                IoModel eIoModelOfPointIndex, Int32 i32PointIndex64or512)
            {
                // Pulls the percent to the nearest limit of 0..100; for example, 120 becomes 100
                // and -3 becomes 0.
                f32OnPercent = (float)Math.Max(Math.Min(f32OnPercent, 100), 0);

                return PulseRawConfigure(false, false, bInvert, f32OnPercent, f32PeriodSeconds, f32StartDelayTimeSeconds, 0, 
                    eIoModelOfPointIndex, i32PointIndex64or512);
            }

            /// <summary>
            /// A fixed count of pulses set by on and off seconds. u32PulseQuantity is written as
            /// given; 0 in that field is what the continuous forms send.
            /// </summary>
            public Int32 ConfigureNPulsesTime(bool bInvert, float f32StartDelayTimeSeconds, float f32OnTimeSeconds, float f32OffTimeSeconds, UInt32 u32PulseQuantity, 
                IoModel eIoModelOfPointIndex, Int32 i32PointIndex64or512)
            {
                return PulseRawConfigure(true, true, bInvert, f32OnTimeSeconds, f32OffTimeSeconds, f32StartDelayTimeSeconds, u32PulseQuantity, 
                    eIoModelOfPointIndex, i32PointIndex64or512);
            }

            /// <summary>
            /// A fixed count of pulses set by duty percent and period, with the percent clamped as
            /// in the continuous duration form.
            /// </summary>
            public Int32 ConfigureNPulsesDuration(bool bInvert, float f32StartDelayTimeSeconds, float f32OnPercent, float f32PeriodSeconds, UInt32 u32PulseQuantity,
                IoModel eIoModelOfPointIndex, Int32 i32PointIndex64or512)
            {
                f32OnPercent = (float)Math.Max(Math.Min(f32OnPercent, 100), 0);

                return PulseRawConfigure(false, true, bInvert, f32OnPercent, f32PeriodSeconds, f32StartDelayTimeSeconds, u32PulseQuantity, 
                    eIoModelOfPointIndex, i32PointIndex64or512);
            }

            #endregion

            /// <summary>
            /// Starts the pulse. Configuration must have already taken place.
            /// </summary>
            /// <param name="eIoModelOfPointIndex">Type of device.</param>
            /// <param name="i32PointIndex64or512">An index in the range of the device type's selection.</param>
            public Int32 StartPulse(IoModel eIoModelOfPointIndex, Int32 i32PointIndex64or512)
            {
                int Result = -1;
                lock (objLock)
                {
                    if (!bIsOpen)
                    {
                        bCommFault = true;
                        bArgumentFault = false;
                        bProtocolFault = false;
                        sFaultMessage = "Object is not open.";

                        LogErrorInformation();
                        return Result;
                    }

                    switch (eIoModelOfPointIndex)
                    {
                        // The 64-point index is mapped to its pulse object number exactly as in
                        // PulseRawConfigure, so the start bit matches the configured object.
                        // Example: point 9 becomes object 65.
                        case IoModel.IoModel64:
                            if (i32PointIndex64or512 < 0 || i32PointIndex64or512 > 63)
                            {
                                bCommFault = false;
                                bArgumentFault = true;
                                bProtocolFault = false;
                                sFaultMessage = "When configuring a pulse, the value i32PointIndex64or512 was out of range, " + i32PointIndex64or512.ToString() + ".";
                                LogErrorInformation();

                                Result = -1;
                                return Result;
                            }

                            //Bank and Index in bank...
                            Int32 i32Bank = i32PointIndex64or512 / 4;
                            Int32 i32IndexInBank = i32PointIndex64or512 % 4;
                            i32PointIndex64or512 = i32Bank * 32 + i32IndexInBank;
                            break;
                        case IoModel.IoModel512:
                            if (i32PointIndex64or512 < 0 || i32PointIndex64or512 > 511)
                            {
                                bCommFault = false;
                                bArgumentFault = true;
                                bProtocolFault = false;
                                sFaultMessage = "When configuring a pulse, the value i32PointIndex64or512 was out of range, " + i32PointIndex64or512.ToString() + ".";
                                LogErrorInformation();

                                Result = -1;
                                return Result;
                            }

                            break;
                        default:
                            Result = -1;
                            return Result;
                    }

                    // Start bits are grouped 32 objects per 4-byte word. Example: object 65 is
                    // word 2, bit 1, so mask 0x2 goes to i64cMmpPulseMustStartOnBankArea + 8.
                    Int32 i32BlockIndex = i32PointIndex64or512 / 32;
                    Int32 i32PointInBank = i32PointIndex64or512 % 32;
                    UInt32 u32Mask = (UInt32)1 << i32PointInBank;

                    Int64 i64Address = i64cMmpPulseMustStartOnBankArea + i32BlockIndex * (Int64)4;
                    byte[] byary = UInt32ToNetworkBytes(u32Mask);

                    // One 4-byte word is written, and only this point's bit is set in it.
                    Result = BlockWriteRequest(i64Address, byary, 0, 4);
                }
                return Result;
            }

            /// <summary>
            /// Stops the pulse for the provided IO point.
            /// </summary>
            /// <param name="bTurnOn">Option to turn the point ON instead of OFF after stopping the pulse.</param>
            public Int32 StopPulse(IoModel eIoModelOfPointIndex, Int32 i32PointIndex64or512, bool bTurnOn)
            {
                int Result = -1;
                lock (objLock)
                {
                    if (!bIsOpen)
                    {
                        bCommFault = true;
                        bArgumentFault = false;
                        bProtocolFault = false;
                        sFaultMessage = "Object is not open.";

                        LogErrorInformation();
                        return Result;
                    }

                    // The switch fills in the target address, the bytes and their count; a single
                    // BlockWriteRequest after it sends them.
                    Int64 i64StopPulseAddress;
                    byte[] byary;
                    Int32 i32DataCount;

                    switch (eIoModelOfPointIndex)
                    {
                        case IoModel.IoModel64:
                            if (i32PointIndex64or512 < 0 || i32PointIndex64or512 > 63)
                            {
                                bCommFault = false;
                                bArgumentFault = true;
                                bProtocolFault = false;
                                sFaultMessage = "The value i32PointIndex64or512 is out of range for a 64-point configuration. Value provided is " + i32PointIndex64or512 + ".";
                                LogErrorInformation();
                                return Result;
                            }

                            //Bank and Index in bank...
                            Int32 i32Bank = i32PointIndex64or512 / 4;
                            Int32 i32IndexInBank = i32PointIndex64or512 % 4;

                            // With bTurnOn the value 1 goes to the point's own word; otherwise it
                            // goes to the word 4 bytes above. These are the same two addresses
                            // that PulseRawConfigure records as the low-state and high-state data
                            // addresses.
                            if (bTurnOn == true)
                                i64StopPulseAddress = i64cMmpDigital64PointArea + (i32Bank * 256) + (i32IndexInBank * 64);
                            else
                                i64StopPulseAddress = i64cMmpDigital64PointArea + (i32Bank * 256) + (i32IndexInBank * 64) + 4;

                            UInt32 u32OneTurnsOnBackwards = 1;
                            i32DataCount = 4;
                            byary = UInt32ToNetworkBytes(u32OneTurnsOnBackwards);
                            break;
                        case IoModel.IoModel512:
                            if (i32PointIndex64or512 < 0 || i32PointIndex64or512 > 511)
                            {
                                bCommFault = false;
                                bArgumentFault = true;
                                bProtocolFault = false;
                                sFaultMessage = "The value i32PointIndex64or512 is out of range for a 512-point configuration. Value provided is " + i32PointIndex64or512 + ".";
                                LogErrorInformation();
                                return Result;
                            }

                            // 512-point: one 16-byte write to the bank's high-density address,
                            // made of an 8-byte on mask followed by an 8-byte off mask. Example:
                            // point 70 with bTurnOn false is bank 2, bit 6, so the address is
                            // i64cMMPHighDensityWrite + 128, the on mask is 0 and the off mask is
                            // 0x40.
                            Int32 i32BankNum = i32PointIndex64or512 / 32;
                            Int32 i32PointInBank = i32PointIndex64or512 % 32;

                            byte[] byaryBankData = new byte[16];
                            // Both masks start at zero, and the branch below sets the point's bit
                            // in just one of them.
                            UInt64 u64BitOn = 0;
                            UInt64 u64BitOff = 0;

                            if (bTurnOn == true)
                            {
                                // Both branches use the same bank address; they differ only in
                                // which mask receives the bit.
                                i64StopPulseAddress = i64cMMPHighDensityWrite + (i32BankNum * (Int64)64);
                                u64BitOn = (UInt64)1 << i32PointInBank;
                            }
                            else
                            {
                                i64StopPulseAddress = i64cMMPHighDensityWrite + (i32BankNum * (Int64)64);
                                u64BitOff = (UInt64)1 << i32PointInBank;
                            }

                            // Int64ToNetworkBytes gives 8 big-endian bytes, placed at offset 0 for
                            // the on mask and offset 8 for the off mask. The cast to Int64 keeps
                            // the bit pattern.
                            Array.Copy(Int64ToNetworkBytes((Int64)u64BitOn), 0, byaryBankData, 0, 8);
                            Array.Copy(Int64ToNetworkBytes((Int64)u64BitOff), 0, byaryBankData, 8, 8);

                            i32DataCount = 16;
                            byary = byaryBankData;
                            break;
                        // An unknown model returns -1 without setting a fault flag.
                        default:
                            Result = -1;
                            return Result;
                    }

                    Result = BlockWriteRequest(i64StopPulseAddress, byary, 0, i32DataCount);
                }
                return Result;
            }

            /// <summary>
            /// Writes the duty cycle of the pulse for the provided IO point without having to configure all parameters again.
            /// </summary>
            /// <param name="f32Percent">The percent duty cycle 0.0f - 100.0f.</param>
            public Int32 WritePulsePercentage(IoModel eIoModelOfPointIndex, Int32 i32PointIndex64or512, float f32Percent)
            {
                int Result = -1;
                lock (objLock)
                {
                    if (!bIsOpen)
                    {
                        bCommFault = true;
                        bArgumentFault = false;
                        bProtocolFault = false;
                        sFaultMessage = "Object is not open.";

                        LogErrorInformation();
                        return Result;
                    }

                    Int64 i64PulseBlockAddress;

                    switch (eIoModelOfPointIndex)
                    {
                        case IoModel.IoModel64:
                            if (i32PointIndex64or512 < 0 || i32PointIndex64or512 > 63)
                            {
                                bCommFault = false;
                                bArgumentFault = true;
                                bProtocolFault = false;
                                sFaultMessage = "When configuring a pulse, the value i32PulseObjectNumber was out of range, " + i32PointIndex64or512.ToString() + ".";
                                LogErrorInformation();

                                return Result;
                            }

                            //Bank and Index in bank...
                            Int32 i32Bank = i32PointIndex64or512 / 4;
                            Int32 i32IndexInBank = i32PointIndex64or512 % 4;
                            // Same 64-point mapping to the pulse object number as in
                            // PulseRawConfigure, so the write lands in the block that was
                            // configured for this point.
                            i32PointIndex64or512 = i32Bank * 32 + i32IndexInBank;
                            break;
                        case IoModel.IoModel512:
                            if (i32PointIndex64or512 < 0 || i32PointIndex64or512 > 511)
                            {
                                bCommFault = false;
                                bArgumentFault = true;
                                bProtocolFault = false;
                                sFaultMessage = "When configuring a pulse, the value i32PulseObjectNumber was out of range, " + i32PointIndex64or512.ToString() + ".";
                                LogErrorInformation();
                                return Result;
                            }
                            break;
                    }

                    // Clamped to 0..100 as in the Configure duration forms.
                    f32Percent = (float)Math.Max(Math.Min(f32Percent, 100), 0);

                    // The percent lives in the first word of the pulse block. That is the slot
                    // PulseRawConfigure fills with the on value, and the duration forms put the
                    // percent there.
                    i64PulseBlockAddress = i64cMmpPulseConfigure + (i32PointIndex64or512 * i64cMmpPulseConfigureLength);

                    byte[] byaryPercent = SingleToNetworkBytes(f32Percent);
                    // Only 4 bytes are written, so the rest of the point's configuration stays as
                    // it was.
                    Result = BlockWriteRequest(i64PulseBlockAddress, byaryPercent, 0, 4);
                }
                return Result;
            }

            public Int32 ReadPulsePercentage(IoModel eIoModelOfPointIndex, Int32 i32PointIndex64or512, out float f32Percent)
            {
                int Result = -1;

                // The out value is set before any return, so it is defined on the early-exit
                // paths.
                f32Percent = 0.0f;

                lock (objLock)
                {
                    if (!bIsOpen)
                    {
                        bCommFault = true;
                        bArgumentFault = false;
                        bProtocolFault = false;
                        sFaultMessage = "Object is not open.";

                        LogErrorInformation();
                        return Result;
                    }

                    Int32 i32BankNum;
                    Int32 i32PointInBank;
                    Int64 i64PulseBlockAddress;

                    switch (eIoModelOfPointIndex)
                    {
                        case IoModel.IoModel64:
                            if (i32PointIndex64or512 < 0 || i32PointIndex64or512 > 63)
                            {
                                bCommFault = false;
                                bArgumentFault = true;
                                bProtocolFault = false;
                                sFaultMessage = "When configuring a pulse, the value i32PulseObjectNumber was out of range, " + i32PointIndex64or512.ToString() + ".";
                                LogErrorInformation();
                                return Result;
                            }

                            //Bank and Index in bank...
                            Int32 i32Bank = i32PointIndex64or512 / 4;
                            Int32 i32IndexInBank = i32PointIndex64or512 % 4;
                            i32PointIndex64or512 = i32Bank * 32 + i32IndexInBank;
                            break;
                        case IoModel.IoModel512:
                            if (i32PointIndex64or512 < 0 || i32PointIndex64or512 > 511)
                            {
                                bCommFault = false;
                                bArgumentFault = true;
                                bProtocolFault = false;
                                sFaultMessage = "When configuring a pulse, the value i32PulseObjectNumber was out of range, " + i32PointIndex64or512.ToString() + ".";
                                LogErrorInformation();
                                return Result;
                            }
                            break;
                    }

                    i32BankNum = i32PointIndex64or512 / 32;
                    i32PointInBank = i32PointIndex64or512 % 32;

                    // Same block address as WritePulsePercentage; the percent is the block's first
                    // word.
                    i64PulseBlockAddress = i64cMmpPulseConfigure + (i32PointIndex64or512 * i64cMmpPulseConfigureLength);

                    // The 4 bytes read land in the shared byaryRx buffer, and the float is decoded
                    // from its first four bytes.
                    Result = BlockReadRequest(i64PulseBlockAddress, 4, false);

                    f32Percent = NetworkBytesToSingle(byaryRx, 0);
                }

                return Result;
            }

            public Int32 WritePulsePeriod(IoModel eIoModelOfPointIndex, Int32 i32PointIndex64or512, float f32Period)
            {
                int Result = -1;
                lock (objLock)
                {
                    if (!bIsOpen)
                    {
                        bCommFault = true;
                        bArgumentFault = false;
                        bProtocolFault = false;
                        sFaultMessage = "Object is not open.";

                        LogErrorInformation();
                        return Result;
                    }

                    Int32 i32BankNum;
                    Int32 i32PointInBank;
                    Int64 i64PulseBlockAddress;

                    switch (eIoModelOfPointIndex)
                    {
                        case IoModel.IoModel64:
                            if (i32PointIndex64or512 < 0 || i32PointIndex64or512 > 63)
                            {
                                bCommFault = false;
                                bArgumentFault = true;
                                bProtocolFault = false;
                                sFaultMessage = "When configuring a pulse, the value i32PulseObjectNumber was out of range, " + i32PointIndex64or512.ToString() + ".";
                                LogErrorInformation();
                                return Result;
                            }

                            //Bank and Index in bank...
                            Int32 i32Bank = i32PointIndex64or512 / 4;
                            Int32 i32IndexInBank = i32PointIndex64or512 % 4;
                            i32PointIndex64or512 = i32Bank * 32 + i32IndexInBank;
                            break;
                        case IoModel.IoModel512:
                            if (i32PointIndex64or512 < 0 || i32PointIndex64or512 > 511)
                            {
                                bCommFault = false;
                                bArgumentFault = true;
                                bProtocolFault = false;
                                sFaultMessage = "When configuring a pulse, the value i32PulseObjectNumber was out of range, " + i32PointIndex64or512.ToString() + ".";
                                LogErrorInformation();
                                return Result;
                            }
                            break;
                    }

                    i32BankNum = i32PointIndex64or512 / 32;
                    i32PointInBank = i32PointIndex64or512 % 32;

                    // Block address as in the other pulse calls; the period is the second word, 4
                    // bytes in.
                    i64PulseBlockAddress = i64cMmpPulseConfigure + (i32PointIndex64or512 * i64cMmpPulseConfigureLength);

                    //Period Address+4
                    Int64 i64Address = i64PulseBlockAddress + 4;
                    // The period shares the off-value slot of the configuration record, so this
                    // write also replaces the off value in on/off time mode.
                    byte[] bary = SingleToNetworkBytes(f32Period);
                    Result = BlockWriteRequest(i64Address, bary, 0, 4);
                }
                return Result;
            }

            public Int32 ReadPulsePeriod(IoModel eIoModelOfPointIndex, Int32 i32PointIndex64or512, out float f32Period)
            {
                int Result = -1;
                f32Period = 0.0f;

                lock (objLock)
                {
                    if (!bIsOpen)
                    {
                        bCommFault = true;
                        bArgumentFault = false;
                        bProtocolFault = false;
                        sFaultMessage = "Object is not open.";

                        LogErrorInformation();
                        return Result;
                    }

                    Int32 i32BankNum;
                    Int32 i32PointInBank;
                    Int64 i64PulseBlockAddress;

                    switch (eIoModelOfPointIndex)
                    {
                        case IoModel.IoModel64:
                            if (i32PointIndex64or512 < 0 || i32PointIndex64or512 > 63)
                            {
                                bCommFault = false;
                                bArgumentFault = true;
                                bProtocolFault = false;
                                sFaultMessage = "When configuring a pulse, the value i32PulseObjectNumber was out of range, " + i32PointIndex64or512.ToString() + ".";
                                LogErrorInformation();
                                return Result;
                            }

                            //Bank and Index in bank...
                            Int32 i32Bank = i32PointIndex64or512 / 4;
                            Int32 i32IndexInBank = i32PointIndex64or512 % 4;
                            i32PointIndex64or512 = i32Bank * 32 + i32IndexInBank;
                            break;
                        case IoModel.IoModel512:
                            if (i32PointIndex64or512 < 0 || i32PointIndex64or512 > 511)
                            {
                                bCommFault = false;
                                bArgumentFault = true;
                                bProtocolFault = false;
                                sFaultMessage = "When configuring a pulse, the value i32PulseObjectNumber was out of range, " + i32PointIndex64or512.ToString() + ".";
                                LogErrorInformation();
                                return Result;
                            }
                            break;
                    }

                    i32BankNum = i32PointIndex64or512 / 32;
                    i32PointInBank = i32PointIndex64or512 % 32;

                    i64PulseBlockAddress = i64cMmpPulseConfigure + (i32PointIndex64or512 * i64cMmpPulseConfigureLength);

                    //Period Address+4
                    Int64 i64Address = i64PulseBlockAddress + 4;

                    // Reads the 4-byte word at offset 4 of the pulse block and decodes it from
                    // byaryRx.
                    Result = BlockReadRequest(i64Address, 4, false);

                    f32Period = NetworkBytesToSingle(byaryRx, 0);
                }
                return Result;
            }

            public Int32 WritePulseOnOffTime(IoModel eIoModelOfPointIndex, Int32 i32PointIndex64or512, float f32OnTime, float f32OffTime)
            {
                int Result = -1;
                lock (objLock)
                {
                    if (!bIsOpen)
                    {
                        bCommFault = true;
                        bArgumentFault = false;
                        bProtocolFault = false;
                        sFaultMessage = "Object is not open.";

                        LogErrorInformation();
                        return Result;
                    }

                    Int32 i32BankNum;
                    Int32 i32PointInBank;
                    Int64 i64PulseBlockAddress;

                    switch (eIoModelOfPointIndex)
                    {
                        case IoModel.IoModel64:
                            if (i32PointIndex64or512 < 0 || i32PointIndex64or512 > 63)
                            {
                                bCommFault = false;
                                bArgumentFault = true;
                                bProtocolFault = false;
                                sFaultMessage = "When configuring a pulse, the value i32PulseObjectNumber was out of range, " + i32PointIndex64or512.ToString() + ".";
                                LogErrorInformation();
                                return Result;
                            }

                            //Bank and Index in bank...
                            Int32 i32Bank = i32PointIndex64or512 / 4;
                            Int32 i32IndexInBank = i32PointIndex64or512 % 4;
                            i32PointIndex64or512 = i32Bank * 32 + i32IndexInBank;
                            break;
                        case IoModel.IoModel512:
                            if (i32PointIndex64or512 < 0 || i32PointIndex64or512 > 511)
                            {
                                bCommFault = false;
                                bArgumentFault = true;
                                bProtocolFault = false;
                                sFaultMessage = "When configuring a pulse, the value i32PulseObjectNumber was out of range, " + i32PointIndex64or512.ToString() + ".";
                                LogErrorInformation();
                                return Result;
                            }
                            break;
                    }

                    i32BankNum = i32PointIndex64or512 / 32;
                    i32PointInBank = i32PointIndex64or512 % 32;

                    i64PulseBlockAddress = i64cMmpPulseConfigure + (i32PointIndex64or512 * i64cMmpPulseConfigureLength);

                    //On Time Address, Off Time Address
                    byte[] bary = new byte[8];
                    // On time fills bytes 0..3 and off time bytes 4..7, matching the first two
                    // fields of the configuration record, so one 8-byte write replaces both.
                    Array.Copy(SingleToNetworkBytes(f32OnTime), 0, bary, 0, 4);
                    Array.Copy(SingleToNetworkBytes(f32OffTime), 0, bary, 4, 4);
                    Result = BlockWriteRequest(i64PulseBlockAddress, bary, 0, 8);
                }
                return Result;
            }

            public Int32 ReadPulseOnOffTime(IoModel eIoModelOfPointIndex, Int32 i32PointIndex64or512, out float f32OnTime, out float f32OffTime)
            {
                int Result = -1;
                f32OnTime = 0.0f;
                f32OffTime = 0.0f;

                lock (objLock)
                {
                    if (!bIsOpen)
                    {
                        bCommFault = true;
                        bArgumentFault = false;
                        bProtocolFault = false;
                        sFaultMessage = "Object is not open.";

                        LogErrorInformation();
                        return Result;
                    }

                    Int32 i32BankNum;
                    Int32 i32PointInBank;
                    Int64 i64PulseBlockAddress;

                    switch (eIoModelOfPointIndex)
                    {
                        case IoModel.IoModel64:
                            if (i32PointIndex64or512 < 0 || i32PointIndex64or512 > 63)
                            {
                                bCommFault = false;
                                bArgumentFault = true;
                                bProtocolFault = false;
                                sFaultMessage = "When configuring a pulse, the value i32PulseObjectNumber was out of range, " + i32PointIndex64or512.ToString() + ".";
                                LogErrorInformation();
                                return Result;
                            }

                            //Bank and Index in bank...
                            Int32 i32Bank = i32PointIndex64or512 / 4;
                            Int32 i32IndexInBank = i32PointIndex64or512 % 4;
                            i32PointIndex64or512 = i32Bank * 32 + i32IndexInBank;
                            break;
                        case IoModel.IoModel512:
                            if (i32PointIndex64or512 < 0 || i32PointIndex64or512 > 511)
                            {
                                bCommFault = false;
                                bArgumentFault = true;
                                bProtocolFault = false;
                                sFaultMessage = "When configuring a pulse, the value i32PulseObjectNumber was out of range, " + i32PointIndex64or512.ToString() + ".";
                                LogErrorInformation();
                                return Result;
                            }
                            break;
                    }

                    i32BankNum = i32PointIndex64or512 / 32;
                    i32PointInBank = i32PointIndex64or512 % 32;

                    i64PulseBlockAddress = i64cMmpPulseConfigure + (i32PointIndex64or512 * i64cMmpPulseConfigureLength);

                    // One 8-byte read returns both fields: on time from byaryRx bytes 0..3 and off
                    // time from bytes 4..7.
                    Result = BlockReadRequest(i64PulseBlockAddress, 8, false);

                    f32OnTime = NetworkBytesToSingle(byaryRx, 0);
                    f32OffTime = NetworkBytesToSingle(byaryRx, 4);
                }
                return Result;
            }

            /// <summary>
            /// Retrieves the configured custom addresses. 
            /// </summary>
            /// <param name="i32StartIndex">An index in the custom addresses from [0, 1023].</param>
            /// <param name="i32Length">The number of custom addresses to read back from [0, 256].</param>
            /// <param name="u32aryCustomAddresses">The resulting array of data. Method output. The Jalvinix 22 PAC Information Point System must configure these.</param>
            /// <param name="i32ArrayStartIndex">The index in the array where the first result is stored. The caller must size the array 
            /// to hold i32ArrayStartIndex + i32Length values.</param>
            public Int32 ReadCustomConfiguration(int i32StartIndex, int i32Length, uint[] u32aryCustomAddresses, int i32ArrayStartIndex)
            {
                // Same table read as ReadCustomData, aimed at the custom address block instead of
                // the custom data block.
                return ReadCustom(i64cMmpCustomAddresses, i32StartIndex, i32Length, u32aryCustomAddresses, i32ArrayStartIndex);
            }
            /// <summary>
            /// Retrieves the custom data values. 
            /// </summary>
            /// <param name="i32StartIndex">An index in the custom data from [0, 1023].</param>
            /// <param name="i32Length">The number of custom data values to read back from [0, 256].</param>
            /// <param name="u32aryData">The resulting array of data. Method output. The Jalvinix 22 PAC Information Point System must configure these.</param>
            /// <param name="i32ArrayStartIndex">The index in the array where the first result is stored. The caller must size the array 
            /// to hold i32ArrayStartIndex + i32Length values.</param>
            public Int32 ReadCustomData(int i32StartIndex, int i32Length, uint[] u32aryData, int i32ArrayStartIndex)
            {
                return ReadCustom(i64cMmpCustomData, i32StartIndex, i32Length, u32aryData, i32ArrayStartIndex);
            }


            /// <summary>
            /// Reinterprets the bits of a float as an unsigned 32-bit integer.
            /// </summary>
            public static uint SingleToUInt32(float f32Data)
            {
                //Standard conversion of the same data.
                return System.BitConverter.ToUInt32(System.BitConverter.GetBytes(f32Data), 0);
            }

            /// <summary>
            /// Reinterprets the bits of an unsigned 32-bit integer as a float.
            /// </summary>
            public static float UInt32ToSingle(uint u32Data)
            {
                //Standard conversion of the same data.
                return System.BitConverter.ToSingle(System.BitConverter.GetBytes(u32Data), 0);
            }


            /// <summary>
            /// Reads i32Length consecutive 4-byte entries from the table at
            /// i64JalvinixMMPBlockAddress, starting at entry i32StartIndex, and unpacks them into
            /// the caller's array. The table has 1024 entries, and at most 256 are moved per call.
            /// Example: start 10 with length 3 reads 12 bytes from the block address + 40 and fills
            /// three slots from i32ArrayStartIndex on.
            /// </summary>
            internal int ReadCustom(Int64 i64JalvinixMMPBlockAddress, int i32StartIndex, int i32Length, 
                uint[] u32aryAddressesOrData, int i32ArrayStartIndex)
            {
                int Result = -1;
                lock (objLock)
                {
                    if (!bIsOpen)
                    {
                        bCommFault = true;
                        bArgumentFault = false;
                        bProtocolFault = false;
                        sFaultMessage = "Object is not open.";

                        LogErrorInformation();
                        return Result;
                    }

                    // Rejects a start outside 0..1023, a length outside 0..256, and any range past
                    // entry 1023. Example: start 1000 with length 30 reaches 1030 and fails, while
                    // start 768 with length 256 ends exactly at 1024 and passes. A length of 0
                    // passes.
                    if (i32StartIndex < 0 || i32StartIndex >= 1024 ||
                        i32Length < 0 || i32Length > 256 ||
                        i32StartIndex + i32Length > 1024)
                    {
                        //Not sure if it will respond, but don't waste the effort.
                        bCommFault = false;
                        bArgumentFault = true;
                        bProtocolFault = false;
                        sFaultMessage = "An argument is invalid: i32StartIndex " + i32StartIndex.ToString() + " or i32Length " + i32Length.ToString() + ".";
                        LogErrorInformation();
                        return Result;
                    }

                    // Entries are 4 bytes, so index and count are scaled by 4. After the range
                    // test the products stay at most 4092 and 1024, which cannot overflow.
                    Result = BlockReadRequest(i64JalvinixMMPBlockAddress + (i32StartIndex * 4), (i32Length * 4), false);

                    // Entries are unpacked only when the read succeeds; on failure the caller's
                    // array is left untouched.
                    if (Result >= 0)
                    {
                        for (int i = 0; i < i32Length; i++)
                        {
                            // Each big-endian entry is read as Int32, swapped to host order and
                            // cast to UInt32. The cast keeps all 32 bits, so values with the top
                            // bit set come back unchanged. The array must reach index
                            // i32ArrayStartIndex + i32Length - 1, or the loop throws.
                            u32aryAddressesOrData[i32ArrayStartIndex + i] = (UInt32)IPAddress.NetworkToHostOrder(
                                System.BitConverter.ToInt32(byaryRx, i * 4)
                                );
                        }
                    }
                }
                return Result;
            }


            /// <summary>
            /// Writes the custom addresses which are linked to the Jalvinix 22 PAC Control Strategy.
            /// </summary>
            /// <param name="i32StartIndex">An index in the custom addresses from [0, 1023].</param>
            /// <param name="i32Length">The number of custom addresses to write from [0, 256].</param>
            /// <param name="u32aryCustomAddresses">The array of data to write. The Jalvinix 22 PAC Information Point System must configure these.</param>
            /// <param name="i32ArrayStartIndex">The index in the array of the first value to write.</param>
            public Int32 WriteCustomConfiguration(int i32StartIndex, int i32Length, uint[] u32aryCustomAddresses, int i32ArrayStartIndex)
            {
                // Writes into the custom address block through WriteCustom.
                return WriteCustom(i64cMmpCustomAddresses, i32StartIndex, i32Length, u32aryCustomAddresses, i32ArrayStartIndex);
            }
            /// <summary>
            /// Writes the custom data values which are linked to the Jalvinix 22 PAC Control Strategy.
            /// </summary>
            /// <param name="i32StartIndex">An index in the custom data from [0, 1023].</param>
            /// <param name="i32Length">The number of custom data values to write from [0, 256].</param>
            /// <param name="u32aryData">The array of data to write. The Jalvinix 22 PAC Information Point System must configure these.</param>
            /// <param name="i32ArrayStartIndex">The index in the array of the first value to write.</param>
            public Int32 WriteCustomData(int i32StartIndex, int i32Length, uint[] u32aryData, int i32ArrayStartIndex)
            {
                // Writes into the custom data block through WriteCustom.
                return WriteCustom(i64cMmpCustomData, i32StartIndex, i32Length, u32aryData, i32ArrayStartIndex);
            }


            /// <summary>
            /// Mirrors ReadCustom with the same range rules. The selected entries are packed
            /// big-endian into one buffer and sent in a single BlockWriteRequest at block address +
            /// start * 4. Example: start 5 with length 2 sends 8 bytes to the block address + 20,
            /// taken from the caller's array at i32ArrayStartIndex and the slot after it.
            /// </summary>
            internal Int32 WriteCustom(Int64 i64JalvinixMMPBlockAddress, int i32StartIndex, int i32Length, 
                uint[] u32aryAddressesOrData, int i32ArrayStartIndex)
            {
                Int32 Result = -1;
                lock (objLock)
                {
                    if (!bIsOpen)
                    {
                        bCommFault = true;
                        bArgumentFault = false;
                        bProtocolFault = false;
                        sFaultMessage = "Object is not open.";

                        LogErrorInformation();
                        return Result;
                    }

                    if (i32StartIndex < 0 || i32StartIndex >= 1024 ||
                        i32Length < 0 || i32Length > 256 ||
                        i32StartIndex + i32Length > 1024)
                    {
                        //Not sure if it will respond, but don't waste the effort.
                        bCommFault = false;
                        bArgumentFault = true;
                        bProtocolFault = false;
                        sFaultMessage = "An argument is invalid: i32StartIndex " + i32StartIndex.ToString() + " or i32Length " + i32Length.ToString() + ".";
                        LogErrorInformation();
                        return Result;
                    }

                    // A zero length gives an empty buffer and a zero-byte write.
                    byte[] byary = new byte[i32Length * 4];
                    for (int i = 0; i < i32Length; i++)
                    {
                        // The UInt32 is cast to Int32 only so HostToNetworkOrder can take it. The
                        // bits are unchanged, so values at or above 2^31 are sent intact.
                        byte[] byaryEntry = System.BitConverter.GetBytes(
                            IPAddress.HostToNetworkOrder((Int32)u32aryAddressesOrData[i32ArrayStartIndex + i])
                            );

                        Array.Copy(byaryEntry, 0, byary, i * 4, byaryEntry.Length);
                    }

                    Result = BlockWriteRequest(i64JalvinixMMPBlockAddress + (i32StartIndex * 4), byary, 0, (i32Length * 4));
                }
                return Result;
            }

            /// <summary>
            /// Sends the flag as a 4-byte big-endian integer, 1 to enable and 0 to disable, to the
            /// fixed i64cMmpEnableSbCommunicationBlinkCode address.
            /// </summary>
            public Int32 WritePacSBCommunicationBlinkCodeFlag(bool bEnable)
            {
                int Result = -1;
                lock (objLock)
                {
                    if (!bIsOpen)
                    {
                        bCommFault = true;
                        bArgumentFault = false;
                        bProtocolFault = false;
                        sFaultMessage = "Object is not open.";

                        LogErrorInformation();
                        return Result;
                    }

                    // GetBytes gives the Int32's bytes in host order. Reversing them on a
                    // little-endian host yields network order, the same result as
                    // HostToNetworkOrder used elsewhere.
                    byte[] byaryBlink = System.BitConverter.GetBytes(bEnable == true ? 1 : 0);
                    if (System.BitConverter.IsLittleEndian == true)
                        Array.Reverse(byaryBlink);

                    Result = BlockWriteRequest(i64cMmpEnableSbCommunicationBlinkCode, byaryBlink, 0, 4);
                }
                return Result;
            }

            /// <summary>
            /// Reads the same 4-byte word. bEnabled stays false unless the read returns exactly 0.
            /// </summary>
            public Int32 ReadPacSBCommunicationBlinkCodeFlag(out bool bEnabled)
            {
                int Result = -1;
                bEnabled = false;

                lock (objLock)
                {
                    if (!bIsOpen)
                    {
                        bCommFault = true;
                        bArgumentFault = false;
                        bProtocolFault = false;
                        sFaultMessage = "Object is not open.";

                        LogErrorInformation();
                        return Result;
                    }

                    Result = BlockReadRequest(i64cMmpEnableSbCommunicationBlinkCode, 4, false);

                    if (Result == 0)
                    {
                        // HostToNetworkOrder does the same byte swap as NetworkToHostOrder, so
                        // this still converts the received big-endian word to host order. Any
                        // non-zero value counts as enabled.
                        int i32BlinkFlag = IPAddress.HostToNetworkOrder(System.BitConverter.ToInt32(byaryRx, 0));
                        bEnabled = i32BlinkFlag != 0;
                    }
                }
                return Result;
            }

            #region OpenAndClose

            /// <summary>
            /// Opens a connection to a brain over TCP or UDP, on IPv4 or IPv6. An open connection
            /// is closed first.
            /// </summary>
            /// <param name="sHost">The brain's address. UDP takes a literal IP address.</param>
            /// <param name="i32Port">The brain's JalvinixMMP port.</param>
            /// <param name="eConnection">TcpIp, UdpIp, TcpIpv6 or UdpIpv6.</param>
            /// <param name="i32TimeoutMs">How long to wait for the connection and for each response.</param>
            /// <param name="i32ReadDataFreshnessMs">How long a read is answered from the cache; 0 turns the cache off.</param>
            /// <returns>0 on success; -1 on a fault.</returns>
            public Int32 Open(String sHost, Int32 i32Port, JalvinixMMP.Connection eConnection, Int32 i32TimeoutMs, Int32 i32ReadDataFreshnessMs)
            {
                Int32 i32Result = -1;
                lock (objLock)
                {
                    // Closing first releases any earlier transport and cache, so a failed Open
                    // leaves the object closed instead of still on the old link. C# lock is
                    // re-entrant, so Close taking objLock again inside this lock does not
                    // deadlock.
                    Close();
                    // SerialOst is refused here, since serial links are opened by OpenSerial with
                    // their port parameters. The port number is not checked.
                    if (String.IsNullOrEmpty(sHost) || (i32TimeoutMs <= 0) || (eConnection == JalvinixMMP.Connection.SerialOst))
                    {
                        bCommFault = false;
                        bArgumentFault = true;
                        bProtocolFault = false;
                        sFaultMessage = "An argument is invalid: sHost, i32TimeoutMs or eConnection.";
                        LogErrorInformation();
                        return -1;
                    }
                    // Settings are stored before connecting, under device index 0 for network
                    // links, so the timeout, freshness and cache slots exist even if the connect
                    // fails.
                    SetDevice(eConnection, 0, sHost, i32Port, i32TimeoutMs, i32ReadDataFreshnessMs);
                    switch (eConnection)
                    {
                        case JalvinixMMP.Connection.TcpIp:
                        case JalvinixMMP.Connection.TcpIpv6:
                            // A new TCP client connects within i32TimeoutMs; Open6 is the IPv6
                            // form. A zero return means connected.
                            oTcp = new Tcp_Client();
                            if (eConnection == JalvinixMMP.Connection.TcpIp)
                                i32Result = oTcp.Open(sHost, i32Port, i32TimeoutMs);
                            else
                                i32Result = oTcp.Open6(sHost, i32Port, i32TimeoutMs);
                            // The transport's error text is kept in sFaultMessage; OpenResult
                            // either wraps it into the failure message or clears it on success.
                            sFaultMessage = oTcp.strError;
                            break;
                        case JalvinixMMP.Connection.UdpIp:
                        case JalvinixMMP.Connection.UdpIpv6:
                            // A new UDP client is opened; no timeout is passed to it here.
                            oUdp = new Udp_Client();
                            if (eConnection == JalvinixMMP.Connection.UdpIp)
                                i32Result = oUdp.Open(sHost, i32Port);
                            else
                                i32Result = oUdp.Open6(sHost, i32Port);
                            sFaultMessage = oUdp.sError;
                            break;
                    }
                    // A connection value outside the four network cases leaves i32Result at -1, so
                    // it is reported as an open failure.
                    return OpenResult(i32Result == 0);
                }
            }

            /// <summary>
            /// Opens a connection to a brain on a serial link. An open connection is closed first.
            /// </summary>
            /// <param name="sPortName">The serial port, such as "COM1" or "/dev/ttyS0".</param>
            /// <param name="i32BaudRate">Bits per second.</param>
            /// <param name="byDeviceAddress">The brain's address on the link.</param>
            /// <param name="i32TimeoutMs">How long to wait for each response.</param>
            /// <param name="i32ReadDataFreshnessMs">How long a read is answered from the cache; 0 turns the cache off.</param>
            /// <returns>0 on success; -1 on a fault.</returns>
            public Int32 OpenSerial(String sPortName, Int32 i32BaudRate, Byte byDeviceAddress, Int32 i32TimeoutMs, Int32 i32ReadDataFreshnessMs)
            {
                lock (objLock)
                {
                    Close();
                    if (String.IsNullOrEmpty(sPortName) || (i32TimeoutMs <= 0))
                    {
                        bCommFault = false;
                        bArgumentFault = true;
                        bProtocolFault = false;
                        sFaultMessage = "An argument is invalid: sPortName or i32TimeoutMs.";
                        LogErrorInformation();
                        return -1;
                    }
                    // For serial links the device address is also the device index, so the
                    // timeout, freshness and cache slots belong to that address.
                    SetDevice(JalvinixMMP.Connection.SerialOst, byDeviceAddress, sPortName, i32BaudRate, i32TimeoutMs, i32ReadDataFreshnessMs);
                    serialost = new O22Serial();
                    // Framing is fixed at 8 data bits, one stop bit, no handshake and space
                    // parity; only port, speed and timeout come from the caller.
                    Boolean bOpened = serialost.OpenBinaryOst(sPortName, i32BaudRate, 8, StopBits.One, Handshake.None, Parity.Space, i32TimeoutMs, false);
                    // The serial error text is kept for OpenResult, just as the network path keeps
                    // its transport's text.
                    sFaultMessage = serialost.ExceptionMessage;
                    return OpenResult(bOpened);
                }
            }

            /// <summary>
            /// Closes the connection and drops the read cache.
            /// </summary>
            /// <returns>0</returns>
            public Int32 Close()
            {
                lock (objLock)
                {
                    // The object counts as closed before any transport is torn down, so it stays
                    // closed even if a transport Close throws.
                    bIsOpen = false;
                    // Each transport is closed and set to null, so a second Close finds nothing to
                    // release. Open, OpenSerial and OpenResult rely on this.
                    if (oTcp != null)
                    {
                        oTcp.Close();
                        oTcp = null;
                    }
                    if (oUdp != null)
                    {
                        oUdp.Close();
                        oUdp = null;
                    }
                    if (serialost != null)
                    {
                        serialost.Close();
                        serialost = null;
                    }
                    // Only the current device index gets a new cache; fault flags and
                    // sFaultMessage are left as they were.
                    aryCacheDictionary[byDeviceIndex] = new Dictionary<Int64, Int32>();
                    ary2dCache[byDeviceIndex] = new List<MMPCache>();
                }
                return 0;
            }

            /// <summary>
            /// Keeps the connection's settings, for the transactions and the log, and gives the
            /// device an empty read cache.
            /// </summary>
            internal void SetDevice(JalvinixMMP.Connection eConnection, Byte byDeviceIndex, String sHost, Int32 i32Port, Int32 i32TimeoutMs, Int32 i32ReadDataFreshnessMs)
            {
                // Timeout, freshness and cache are kept in arrays indexed by byDeviceIndex, while
                // connection type, host and port are single fields for the current link.
                this.eThisConnection = eConnection;
                this.byDeviceIndex = byDeviceIndex;
                this.sThisHostname = sHost;
                this.i32ThisHostJalvinixMmpPort = i32Port;
                this.i32aryTimeoutMs[byDeviceIndex] = i32TimeoutMs;
                this.i32aryReadDataFreshnessMs[byDeviceIndex] = i32ReadDataFreshnessMs;
                // New collections mean no cached block survives a change of device or settings.
                this.aryCacheDictionary[byDeviceIndex] = new Dictionary<Int64, Int32>();
                this.ary2dCache[byDeviceIndex] = new List<MMPCache>();
            }

            /// <summary>
            /// Ends an open: on failure the transport's error text stays in sFaultMessage as a
            /// communication fault; on success the faults are cleared.
            /// </summary>
            internal Int32 OpenResult(Boolean bOpened)
            {
                // On failure the transport text is saved, Close releases the half-open transport,
                // and the result is reported as a communication fault. Example: transport text X
                // becomes "Communication fault occurred (Open)::X".
                if (!bOpened)
                {
                    String sTransportError = sFaultMessage;
                    Close();
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Communication fault occurred (Open)::" + sTransportError;
                    LogErrorInformation();
                    return -1;
                }
                // Success clears all three faults, the message and the protocol result code, and
                // only then marks the object open, so the first call after an open starts with a
                // clear fault state.
                bCommFault = false;
                bArgumentFault = false;
                bProtocolFault = false;
                sFaultMessage = "";
                i32JalvinixMmpProtocolResultCode = 0;
                bIsOpen = true;
                return 0;
            }

            #endregion
        }
    }
}
