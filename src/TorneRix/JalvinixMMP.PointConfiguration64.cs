/*
 * Reads and writes point configuration and point state on a device through the class's
 * BlockWriteRequest and BlockReadRequest calls, addressing device memory as a base address plus a
 * per-point record stride. Every public method takes objLock, checks bIsOpen and then its
 * arguments, and on a failed check sets exactly one of bCommFault, bArgumentFault and
 * bProtocolFault, fills sFaultMessage and returns -1 without sending anything. Values travel as
 * 4-byte big-endian words: a float's bits are reinterpreted as an Int32 and swapped with
 * HostToNetworkOrder, and the read methods undo this on byaryRx, which holds the response after
 * BlockReadRequest returns. Methods that need several requests stop at the first negative result,
 * so the requests already sent stay applied on the device. Point names are ASCII, cut to fit a
 * fixed field and left zero-terminated inside it.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;

namespace Pelsarix.TorneRix
{
    public partial class JalvinixMMP
    {
        
        /// <summary>
        /// Packs 64 consecutive floats from f32aryValues, starting at i32StartIndex, into one
        /// 256-byte block and sends it in a single BlockWriteRequest; bEngineeringUnits only
        /// selects which bank address receives the block, and the encoding is the same for both.
        /// </summary>
        public int WriteAnalogStates64(float[] f32aryValues, bool bEngineeringUnits, int i32StartIndex)
        {
            // Stays -1 when a check fails before any request; otherwise the BlockWriteRequest
            // result is passed back unchanged, with a negative value meaning failure.
            int iRetVal = -1;

            // The checks, the packing and the request all run under objLock, so another call on
            // this object cannot interleave its own request or overwrite the shared fault fields
            // midway.
            lock (objLock)
            {
                // Sending is impossible before the object is opened; this is reported as a
                // communication fault, not an argument fault.
                if (bIsOpen == false)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;

                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();

                    return iRetVal;
                }

                //Ensure the array being passed into method contains enough data to write...
                if (f32aryValues.Length < (64 + i32StartIndex))
                {
                    // The window needs i32StartIndex + 64 elements, e.g. a start index of 10 needs
                    // an array of at least 74.
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;

                    sFaultMessage = "Data table faryValues is too short, expected " + (i32StartIndex + 64).ToString() + " elements but, the table is only "
                        + f32aryValues.Length.ToString() + " elements in length.";
                    LogErrorInformation();
                    return iRetVal;
                }

                // 4 bytes per value for 64 values; value i lands at bytes 4*i through 4*i+3.
                byte[] baryTempTx = new byte[4 * 64];
                int iByteIndex = 0;

                for (int i = 0; i < 64; i++)
                {
                    byte[] baryTemp = null;

                    // GetBytes followed by ToInt32 reinterprets the float's bits without
                    // converting its value, so HostToNetworkOrder can put them in big-endian
                    // order; e.g. 1.0f has the bit pattern 0x3F800000 and goes out as 3F 80 00 00.
                    baryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(BitConverter.ToInt32(BitConverter.GetBytes(f32aryValues[i+i32StartIndex]), 0)));

                    Array.Copy(baryTemp, 0, baryTempTx, iByteIndex, baryTemp.Length);
                    iByteIndex += 4;
                }

                // Both branches send the whole 256-byte block from offset 0.
                if (bEngineeringUnits)
                {
                    iRetVal = BlockWriteRequest(i64cMMPAnalogBankWriteEu64, baryTempTx, 0, baryTempTx.Length);
                }
                else
                {
                    iRetVal = BlockWriteRequest(i64cMMPAnalogBankWriteCount64, baryTempTx, 0, baryTempTx.Length);
                }

            }               

            return iRetVal;
        }
        
        
        
        /// <summary>
        /// Writes one float into one 4-byte slot of a point's 64-byte record in the region starting
        /// at 0xFFFFF0B00000; the integer value of eOption picks the slot.
        /// </summary>
        public int WriteAnalogState64(int i32PointNumber, AnalogWriteOptions eOption, float fWriteValue)
        {
            int iRetVal = -1;


            lock (objLock)
            {
                if (bIsOpen == false)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;

                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();

                    return iRetVal;
                }

                // Only points 0 through 63 exist in this 64-byte-record layout.
                if ((i32PointNumber < 0) || (i32PointNumber >= 64))
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;

                    sFaultMessage = "Point number requested is out of range (0 to 63). i32PointNumber = " + i32PointNumber.ToString();
                    LogErrorInformation();

                    return iRetVal;
                }

                // Example: point 2 with an option whose value is 3 gives 0xFFFFF0B00000 + 128 + 12
                // = 0xFFFFF0B0008C.
                long i64SubStart = 0xFFFFF0B00000
                    + (i32PointNumber * 64);

                long i64DestAddress = i64SubStart + ((int)eOption * 4);

                // Same float-to-big-endian encoding as the bulk write, giving exactly 4 bytes to
                // send.
                byte[] baryTempTx = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(BitConverter.ToInt32(BitConverter.GetBytes(fWriteValue),0)));

                iRetVal = BlockWriteRequest(i64DestAddress, baryTempTx, 0, baryTempTx.Length);


            }                

            return iRetVal;
        }

        /// <summary>
        /// Writes a digital point's configuration in three separate requests: type and feature at
        /// record offset 4, watchdog value and enable at offset 36, and the name at offset 48. If
        /// any request returns a negative result the method returns at once, so fields written by
        /// earlier requests are already changed on the device.
        /// </summary>
        public int WriteDigitalPointConfiguration64(int i32PointNumber, bool bOutput, eDigitalFeature eFeature, 
            bool bEnableWatchdog, bool bWatchdogValue, string sPointName)
        {
            int iRetVal = -1;

            lock (objLock)
            {
                if (bIsOpen == false)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;

                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();

                    return iRetVal;
                }

                if ((i32PointNumber < 0) || (i32PointNumber >= 64))
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;

                    sFaultMessage = "Point number requested is out of range (0 to 63). i32PointNumber = " + i32PointNumber.ToString();
                    LogErrorInformation();

                    return iRetVal;
                }

                // The record for point n starts at i64cMMPPointConfiguration64 + n*64; the +4
                // skips the first word, which the read method decodes as module type and which
                // this method never writes.
                long i64DestAddress = i64cMMPPointConfiguration64 + (i32PointNumber * 64) + 4;

                int iPointType = 0;

                // Only two types can result: the output type, or the input pull-down type for
                // every non-output point.
                if (bOutput)
                    iPointType = (int)ePointType.cePointTypeDigitalOutput;
                else
                    iPointType = (int)ePointType.cePointTypeDigitalInputPullDown;

                byte[] baryTempTx = new byte[8];

                byte[] baryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(iPointType));

                // The type fills bytes 0 to 3 of the 8-byte buffer.
                Array.Copy(baryTemp, baryTempTx, baryTemp.Length);


                baryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)eFeature));

                // The destination index is baryTemp.Length, which is 4, so the feature sits right
                // after the type at record offset 8.
                Array.Copy(baryTemp, 0, baryTempTx, baryTemp.Length, baryTemp.Length);

                iRetVal = BlockWriteRequest(i64DestAddress, baryTempTx, 0, 8);

                // On failure here the watchdog words and the name are left untouched.
                if (iRetVal < 0)
                    return iRetVal;
                
                //next the watchdog parameters, both watchdog mode and watchdog 


                baryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(bWatchdogValue ? 1 : 0));

                // The 8-byte buffer is reused, and both of its words are overwritten, so nothing
                // from the type and feature write is sent again; the watchdog value goes first, at
                // record offset 36, and the enable flag after it, at offset 40, matching where
                // ReadDigitalPointConfiguration64 looks.
                Array.Copy(baryTemp, baryTempTx, baryTemp.Length);

                baryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(bEnableWatchdog ? 1 : 0));

                Array.Copy(baryTemp, 0, baryTempTx, baryTemp.Length, baryTemp.Length);

                i64DestAddress = i64cMMPPointConfiguration64 + (i32PointNumber * 64) + 36;

                iRetVal = BlockWriteRequest(i64DestAddress, baryTempTx, 0, 8);

                if (iRetVal < 0)
                    return iRetVal;


                // A fresh zeroed buffer for the 16-byte name field, so every byte after the name
                // stays 0.
                baryTempTx = new byte[16];

                ASCIIEncoding ascii = new ASCIIEncoding();

                // At most 15 characters, so byte 15 of the field always remains a zero terminator;
                // a null name throws here, after the first two requests have already been sent.
                sPointName = sPointName.Substring(0, Math.Min(sPointName.Length,15));

                // ASCIIEncoding produces one byte per character and replaces any non-ASCII
                // character with '?', so the byte count equals the truncated length.
                baryTemp = ascii.GetBytes(sPointName);

                Array.Copy(baryTemp, 0, baryTempTx, 0, baryTemp.Length);

                i64DestAddress = i64cMMPPointConfiguration64 + (i32PointNumber * 64) + 48;

                // The whole 16-byte field is written, which also clears the tail of any longer
                // name stored before.
                iRetVal = BlockWriteRequest(i64DestAddress, baryTempTx, 0, 16);



            }

            return iRetVal;
        }

        /// <summary>
        /// Reads a digital point's whole 64-byte record in one request and decodes it; every out
        /// value is set to zero, false or an empty string first, so callers get those defaults when
        /// a check or the read fails.
        /// </summary>
        public int ReadDigitalPointConfiguration64(int i32PointNumber, out int i32ModuleType, out int i32PointType, out int i32Feature,
             out bool bWatchdogEnabled, out bool bWatchdogValue, out string sPointName)
        {
            int iRetVal = -1;

            i32ModuleType = 0;
            i32PointType = 0;
            i32Feature = 0;
            bWatchdogEnabled = false;
            bWatchdogValue = false;
            sPointName = "";

            lock (objLock)
            {
                if (bIsOpen == false)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;

                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();

                    return iRetVal;
                }

                if ((i32PointNumber < 0) || (i32PointNumber >= 64))
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;

                    sFaultMessage = "Point number requested is out of range (0 to 63). i32PointNumber = " + i32PointNumber.ToString();
                    LogErrorInformation();

                    return iRetVal;
                }

                long i64StartAddress = i64cMMPPointConfiguration64 + (i32PointNumber * 64);

                // After this call byaryRx holds the record, with index 0 being the record's first
                // byte.
                iRetVal = BlockReadRequest(i64StartAddress, 64, true);


                if (iRetVal < 0)
                    return iRetVal;


                // Offsets 0, 4 and 8 hold the module type, point type and feature as big-endian
                // Int32 words.
                i32ModuleType = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 0));
                i32PointType = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 4));

                i32Feature = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 8));

                // The watchdog words at 36 and 40 are only tested against zero, so no byte swap is
                // needed; any nonzero byte gives true.
                bWatchdogValue = BitConverter.ToInt32(byaryRx, 36) == 0 ? false : true;
                bWatchdogEnabled = BitConverter.ToInt32(byaryRx, 40) == 0 ? false : true;

                int i1;

                // Scans at most 15 bytes of the name field at 0x30 (48) for a zero; i1 ends as the
                // name length, or 15 when no zero is found, so the field's last byte is never
                // included.
                for (i1=0; i1<15; i1++)
                {
                    if (byaryRx[i1+0x30]==0)
                        break;


                }

                // E.g. field bytes 'P', '1', 0 yield "P1".
                sPointName = System.Text.Encoding.ASCII.GetString(byaryRx, 0x30, i1);



            }               

            return iRetVal;
        }



        /// <summary>
        /// Changes only the point-type word at record offset 4, leaving the rest of the point's
        /// record as it was.
        /// </summary>
        public int WritePointConfiguration64(int i32PointNumber, int i32PointType)
        {
            int iRetVal = -1;

            lock (objLock)
            {
                if (bIsOpen == false)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;

                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();

                    return iRetVal;
                }

                if ((i32PointNumber < 0) || (i32PointNumber >= 64))
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;

                    sFaultMessage = "Point number requested is out of range (0 to 63). i32PointNumber = " + i32PointNumber.ToString();
                    LogErrorInformation();

                    return iRetVal;
                }


                long i64AbsoluteDestAddress = i64cMMPPointConfiguration64 + (i32PointNumber * 64)
                    + 4;

                // Only the first 4 bytes are sent.
                byte[] baryTempTx = new byte[128];

                byte[] baryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i32PointType));

                Array.Copy(baryTemp, 0, baryTempTx, 0, baryTemp.Length);

                // Only the first 4 bytes of the 128-byte buffer are sent.
                iRetVal = BlockWriteRequest(i64AbsoluteDestAddress, baryTempTx, 0, 4);


            }                

            return iRetVal;
        }


        /// <summary>
        /// Writes an analog point's configuration in a single 60-byte request that covers record
        /// offsets 4 through 63, sending zero words over the slots it does not set and the
        /// zero-padded name field.
        /// </summary>
        public int WriteAnalogPointConfiguration64(int i32PointNumber, int i32PointType, float f32HighScale, float f32LowScale, float f32Offset,
            float f32Gain, float f32FilterWeight, bool bEnableWatchdog, float f32WatchdogValue, string sPointName)
        {

            int iRetVal = -1;

            lock (objLock)
            {
                if (bIsOpen == false)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;

                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();

                    return iRetVal;
                }

                if ((i32PointNumber < 0) || (i32PointNumber >= 64))
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;

                    sFaultMessage = "Point number requested is out of range (0 to 63). i32PointNumber = " + i32PointNumber.ToString();
                    LogErrorInformation();

                    return iRetVal;
                }

                // Only negative weights are rejected; apart from the point number no other
                // argument is range-checked.
                if (f32FilterWeight < 0)
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;

                    sFaultMessage = "Filter Weight must be a non-negative value. fFilterWeight = " + f32FilterWeight.ToString();
                    LogErrorInformation();

                    return iRetVal;
                }

                long i64DestAddress = i64cMMPPointConfiguration64 + (i32PointNumber * 64) + 4;

                //I'm going to write the block even though I'm not replacing the entire thing, just to make it
                //quicker because there are less commands. In somecases there are more bytes being written than need be.

                int iUseAnalogWatchdog = bEnableWatchdog ? 1 : 0;

                // Buffer index k maps to record offset k + 4, so e.g. the offset value placed at
                // index 8 lands at record offset 0xC, where ReadAnalogPointConfiguration64 reads
                // it.
                byte[] baryTempTx = new byte[4 * 16];

                byte[] baryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i32PointType));

                Array.Copy(baryTemp, 0, baryTempTx, 0, baryTemp.Length);

                // An all-zero word, whose byte order does not matter; it clears record offsets 8,
                // 0x1C and 0x2C below.
                byte[] baryUnused = BitConverter.GetBytes(0);

                Array.Copy(baryUnused, 0, baryTempTx, 4, baryUnused.Length);

                // Offset, gain, high scale and low scale fill indexes 8 through 0x17, i.e. record
                // offsets 0xC through 0x1B, in that order.
                baryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(BitConverter.ToInt32(BitConverter.GetBytes(f32Offset), 0)));

                Array.Copy(baryTemp, 0, baryTempTx, 8, baryTemp.Length);

                baryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(BitConverter.ToInt32(BitConverter.GetBytes(f32Gain), 0)));

                Array.Copy(baryTemp, 0, baryTempTx, 0xC, baryTemp.Length);

                baryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(BitConverter.ToInt32(BitConverter.GetBytes(f32HighScale), 0)));

                Array.Copy(baryTemp, 0, baryTempTx, 0x10, baryTemp.Length);

                baryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(BitConverter.ToInt32(BitConverter.GetBytes(f32LowScale), 0)));

                Array.Copy(baryTemp, 0, baryTempTx, 0x14, baryTemp.Length);

                // Record offset 0x1C is cleared; the reader skips it.
                Array.Copy(baryUnused, 0, baryTempTx, 0x18, baryUnused.Length);

                baryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(BitConverter.ToInt32(BitConverter.GetBytes(f32FilterWeight), 0)));

                // Filter weight at record offset 0x20 and watchdog value at 0x24, both as
                // big-endian float bits.
                Array.Copy(baryTemp, 0, baryTempTx, 0x1C, baryTemp.Length);

                baryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(BitConverter.ToInt32(BitConverter.GetBytes(f32WatchdogValue), 0)));

                Array.Copy(baryTemp, 0, baryTempTx, 0x20, baryTemp.Length);

                // The enable flag goes out as big-endian 1 or 0 at record offset 0x28.
                baryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(iUseAnalogWatchdog));

                Array.Copy(baryTemp, 0, baryTempTx, 0x24, baryTemp.Length);

                Array.Copy(baryUnused, 0, baryTempTx, 0x28, baryUnused.Length);

                ASCIIEncoding ascii = new ASCIIEncoding();

                // At most 15 characters; a null name throws here, before any request is sent.
                sPointName = sPointName.Substring(0, Math.Min(sPointName.Length,15));

                baryTemp = ascii.GetBytes(sPointName);

                // Name bytes occupy indexes 0x2C to 0x3A at most, i.e. record offsets 0x30 to
                // 0x3E; index 0x3B stays zero and lies within the 60 bytes sent, so the terminator
                // reaches the device.
                Array.Copy(baryTemp, 0, baryTempTx, 0x2C, baryTemp.Length);

                // 60 bytes from record offset 4 end exactly at offset 63 (4 + 60 = 64); the
                // buffer's last four bytes are never sent.
                iRetVal = BlockWriteRequest(i64DestAddress, baryTempTx, 0, 60);




            }                

            return iRetVal;

        }

        /// <summary>
        /// Reads the analog record in one 64-byte request and decodes each field from the same
        /// record offset WriteAnalogPointConfiguration64 writes it to; all out values start at
        /// defaults, which are returned unchanged on any failure.
        /// </summary>
        public int ReadAnalogPointConfiguration64(int i32PointNumber, out int i32ModuleType, out int i32PointType, out float f32HighScale, out float f32LowScale,
            out float f32Offset, out float f32Gain, out float f32FilterWeight, out bool bEnableWatchdog, out float f32WatchdogValue, out string sPointName)
        {


            int iRetVal = -1;

            i32ModuleType = 0;
            i32PointType = 0;
            f32HighScale = 0;
            f32LowScale = 0;
            f32Offset = 0;
            f32Gain = 0;
            f32FilterWeight = 0;
            bEnableWatchdog = false;
            f32WatchdogValue = 0;
            sPointName = "";

            lock (objLock)
            {
                if (bIsOpen == false)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;

                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();

                    return iRetVal;
                }

                if ((i32PointNumber < 0) || (i32PointNumber >= 64))
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;

                    sFaultMessage = "Point number requested is out of range (0 to 63). i32PointNumber = " + i32PointNumber.ToString();
                    LogErrorInformation();

                    return iRetVal;
                }


                long i64StartAddress = i64cMMPPointConfiguration64 + (i32PointNumber * 64);

                // A negative result returns with every out value still at its default.
                iRetVal = BlockReadRequest(i64StartAddress, 64, true);

                if (iRetVal < 0)
                    return iRetVal;

                i32ModuleType = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 0));
                i32PointType = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 4));

                // Each float is read as a big-endian Int32, swapped to host order and
                // reinterpreted as a single, the exact reverse of the write encoding.
                f32Offset = BitConverter.ToSingle(BitConverter.GetBytes(IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 0xC))), 0);
                f32Gain = BitConverter.ToSingle(BitConverter.GetBytes(IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 0x10))), 0);
                f32HighScale = BitConverter.ToSingle(BitConverter.GetBytes(IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 0x14))), 0);
                f32LowScale = BitConverter.ToSingle(BitConverter.GetBytes(IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 0x18))), 0);

                f32FilterWeight = BitConverter.ToSingle(BitConverter.GetBytes(IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 0x20))), 0);
                f32WatchdogValue = BitConverter.ToSingle(BitConverter.GetBytes(IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 0x24))), 0);
                // Only a zero test, so the byte order of the enable word does not matter.
                bEnableWatchdog = (BitConverter.ToInt32(byaryRx, 0x28) == 0) ? false : true;

                int i1;

                // Same name scan as the digital read: at most 15 bytes from 0x30, stopping at the
                // first zero.
                for (i1=0; i1<15; i1++)
                {
                    if (byaryRx[i1+0x30]==0)
                        break;


                }

                sPointName = System.Text.Encoding.ASCII.GetString(byaryRx, 0x30, i1);


            }               

            return iRetVal;

        }

        //-- Analog 30 specific methods --//


        public int WriteAnalogLoadCellConfiguration64(int i32PointNumber, UInt32 u32FastSettle, UInt32 u32FilterWeight)
        {
            // Sends fast settle and filter weight as two big-endian words in one 8-byte request to
            // record offset 20 of the point in the 0xFFFFF0B00000 region, fast settle at 20 and
            // filter weight at 24.
            int iRetVal = -1;

            lock (objLock)
            {
                if (bIsOpen == false)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;

                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();

                    return iRetVal;
                }

                if ((i32PointNumber < 0) || (i32PointNumber >= 64))
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;

                    sFaultMessage = "Point number requested is out of range (0 to 63). i32PointNumber = " + i32PointNumber.ToString();
                    LogErrorInformation();

                    return iRetVal;
                }

                // Example: point 1 gives 0xFFFFF0B00000 + 64 + 20 = 0xFFFFF0B00054.
                long i64DestAddress = 0xFFFFF0B00000 + (i32PointNumber * 64) + 20;

                byte[] baryTempTx = new byte[8];

                // Casting UInt32 to int keeps the bit pattern in the default unchecked context,
                // e.g. 0xFFFFFFFF becomes -1 and still goes out as FF FF FF FF.
                byte[] baryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)u32FastSettle));

                Array.Copy(baryTemp, 0, baryTempTx, 0, baryTemp.Length);


                baryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)u32FilterWeight));

                Array.Copy(baryTemp, 0, baryTempTx, 4, baryTemp.Length);

                iRetVal = BlockWriteRequest(i64DestAddress, baryTempTx, 0, 8);


            }

            return iRetVal;
        }

        public int ReadAnalogLoadCellConfiguration64(int i32PointNumber, out UInt32 u32FastSettle, out UInt32 u32FilterWeight)
        {
            // Reads back the same 8 bytes that WriteAnalogLoadCellConfiguration64 writes and
            // returns them unsigned.
            int iRetVal = -1;

            lock (objLock)
            {
                // The out values get their defaults before any return path, so a failed check or
                // read leaves them at 0.
                u32FastSettle = 0;
                u32FilterWeight = 0;

                if (bIsOpen == false)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;

                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();

                    return iRetVal;
                }

                if ((i32PointNumber < 0) || (i32PointNumber >= 64))
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;

                    sFaultMessage = "Point number requested is out of range (0 to 63). i32PointNumber = " + i32PointNumber.ToString();
                    LogErrorInformation();

                    return iRetVal;
                }

                long i64StartAddress = 0xFFFFF0B00000 + (i32PointNumber * 64) + 20;

                iRetVal = BlockReadRequest(i64StartAddress, 8, false);


                if (iRetVal < 0)
                    return iRetVal;


                // Casting back to UInt32 restores the original unsigned value, e.g. -1 becomes
                // 0xFFFFFFFF.
                u32FastSettle = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 0));
                u32FilterWeight = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 4));
            }

            return iRetVal;
        }

        //-- Additional Point Configuration Methods --//

        public int ReadPointName64(int i32PointNumber, out string sPointName)
        {
            // Reads only the 16-byte name field at record offset 48, so here the name starts at
            // byaryRx[0] rather than at 0x30; sPointName stays empty on any failure.
            int iRetVal = -1;
            sPointName = "";

            lock (objLock)
            {
                if (bIsOpen == false)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;

                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();

                    return iRetVal;
                }

                if ((i32PointNumber < 0) || (i32PointNumber >= 64))
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;

                    sFaultMessage = "Point number requested is out of range (0 to 63). i32PointNumber = " + i32PointNumber.ToString();
                    LogErrorInformation();

                    return iRetVal;
                }

                long i64DestAddress = i64cMMPPointConfiguration64 + (i32PointNumber * 64) + 48;

                iRetVal = BlockReadRequest(i64DestAddress, 16, true);

                if (iRetVal < 0)
                    return iRetVal;

                int i1;

                // At most 15 bytes are scanned; i1 becomes the index of the first zero, or 15 when
                // there is none.
                for (i1 = 0; i1 < 15; i1++)
                {
                    if (byaryRx[i1 + 0] == 0)
                        break;
                }

                sPointName = System.Text.Encoding.ASCII.GetString(byaryRx, 0, i1);
            }

            return iRetVal;
        }

        /// <summary>
        /// Replaces only the 16-byte name field of the point's record in one request.
        /// </summary>
        public int WritePointName64(int i32PointNumber, string sPointName)
        {
            int iRetVal = -1;

            lock (objLock)
            {
                if (bIsOpen == false)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;

                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();

                    return iRetVal;
                }

                if ((i32PointNumber < 0) || (i32PointNumber >= 64))
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;

                    sFaultMessage = "Point number requested is out of range (0 to 63). i32PointNumber = " + i32PointNumber.ToString();
                    LogErrorInformation();

                    return iRetVal;
                }


                ASCIIEncoding ascii = new ASCIIEncoding();

                // Unlike the configuration writers, there is no Substring here; truncation happens
                // through the copy length below, and a null name throws at this call.
                byte[] baryEncodedName = ascii.GetBytes(sPointName);

                long i64DestAddress = i64cMMPPointConfiguration64 + (i32PointNumber * 64) + 48;

                // The name is staged in its own zeroed 16 bytes; BlockWriteRequest builds its
                // request in byaryTx.
                byte[] byaryName = new byte[16];

                // Copies at most 15 encoded bytes, e.g. a 20-character name keeps its first 15.
                Array.Copy(baryEncodedName, 0, byaryName, 0, Math.Min(baryEncodedName.Length, 15));

                // The array is already zero, so this only states the terminator explicitly; byte
                // 15 is always 0.
                byaryName[15] = 0;

                iRetVal = BlockWriteRequest(i64DestAddress, byaryName, 0, 16);
                
            }

            return iRetVal;
        }
        

        //-- Methods for Accessing Points on the High Density 4096 Digital PID Module and the Analog AX Module --// 

        public int WriteDigitalPointConfiguration4096(int i32PointNumber, bool bOutput, eDigitalFeature eFeature,
            bool bEnableWatchdog, bool bWatchdogValue, string sPointName)
        {
            // Same three-request sequence as WriteDigitalPointConfiguration64, but with 192-byte
            // records, point numbers up to i32Rack4096Points - 1 and a 52-byte name field; a
            // failed request again leaves earlier fields already written.
            int iRetVal = -1;

            lock (objLock)
            {
                if (bIsOpen == false)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;

                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();

                    return iRetVal;
                }

                // The upper bound comes from the field i32Rack4096Points rather than a fixed
                // count.
                if ((i32PointNumber < 0) || (i32PointNumber >= i32Rack4096Points))
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;

                    sFaultMessage = "Point number requested is out of range (0 to " + (i32Rack4096Points - 1).ToString()
                        + "). i32PointNumber = " + i32PointNumber.ToString();
                    LogErrorInformation();

                    return iRetVal;
                }

                //Need offset for each point, start with the high density digital type
                long i64DestAddress = i64cMMPPointConfiguration4096 + (i32PointNumber * 192) + 4;

                int iPointType = 0;

                if (bOutput)
                    iPointType = (int)ePointType.cePointTypeDigitalOutput;
                else
                    iPointType = (int)ePointType.cePointTypeDigitalInputPullDown;

                byte[] baryTempTx = new byte[8];

                byte[] baryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(iPointType));

                Array.Copy(baryTemp, baryTempTx, baryTemp.Length);

                baryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)eFeature));

                Array.Copy(baryTemp, 0, baryTempTx, baryTemp.Length, baryTemp.Length);

                // Type and feature go to record offset 4 of the 192-byte record.
                iRetVal = BlockWriteRequest(i64DestAddress, baryTempTx, 0, 8);

                if (iRetVal < 0)
                    return iRetVal;

                baryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(bWatchdogValue ? 1 : 0));

                Array.Copy(baryTemp, baryTempTx, baryTemp.Length);

                baryTemp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(bEnableWatchdog ? 1 : 0));

                Array.Copy(baryTemp, 0, baryTempTx, baryTemp.Length, baryTemp.Length);

                // Watchdog value and enable go to record offsets 36 and 40, the same offsets as in
                // the 64-byte layout.
                i64DestAddress = i64cMMPPointConfiguration4096 + (i32PointNumber * 192) + 36;

                iRetVal = BlockWriteRequest(i64DestAddress, baryTempTx, 0, 8);

                if (iRetVal < 0)
                    return iRetVal;

                // A zeroed 52-byte field; cutting the name to 51 characters keeps byte 51 as a
                // zero terminator.
                baryTempTx = new byte[52];

                ASCIIEncoding ascii = new ASCIIEncoding();

                sPointName = sPointName.Substring(0, Math.Min(sPointName.Length, 51));

                baryTemp = ascii.GetBytes(sPointName);

                Array.Copy(baryTemp, 0, baryTempTx, 0, baryTemp.Length);

                // Example: point 10 has its name field at i64cMMPPointConfiguration4096 + 1920 +
                // 48.
                i64DestAddress = i64cMMPPointConfiguration4096 + (i32PointNumber * 192) + 48;

                // 0x34 is 52, the full name field, so any longer old name is cleared.
                iRetVal = BlockWriteRequest(i64DestAddress, baryTempTx, 0, 0x34);



            }

            return iRetVal;
        }

        public int ReadDigitalPointConfiguration4096(int i32PointNumber, out int i32ModuleType, out int i32PointType, out int i32Feature, 
            out bool bWatchdogEnabled, out bool bWatchdogValue, out string sPointName)
        {
            // Reads a whole 192-byte record and decodes it with the same field offsets as the
            // 64-byte layout; the out values default to zero, false or empty and keep those on
            // failure.
            int iRetVal = -1;

            i32ModuleType = 0;
            i32PointType = 0;
            i32Feature = 0;
            bWatchdogEnabled = false;
            bWatchdogValue = false;
            sPointName = "";

            lock (objLock)
            {
                if (bIsOpen == false)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;

                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();

                    return iRetVal;
                }

                if ((i32PointNumber < 0) || (i32PointNumber >= i32Rack4096Points))
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;

                    sFaultMessage = "Point number requested is out of range (0 to " + (i32Rack4096Points-1).ToString()
                        + "). i32PointNumber = " + i32PointNumber.ToString();
                    LogErrorInformation();

                    return iRetVal;
                }

                //Need offset for each point, start with the high density digital type
                long i64StartAddress = i64cMMPPointConfiguration4096 + (i32PointNumber * 192);

                // byaryRx then holds the entire 192-byte record.
                iRetVal = BlockReadRequest(i64StartAddress, 192, true);


                if (iRetVal < 0)
                    return iRetVal;


                i32ModuleType = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 0));
                i32PointType = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 4));

                i32Feature = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 8));

                // Zero tests only, so no byte swap is needed.
                bWatchdogValue = BitConverter.ToInt32(byaryRx, 36) == 0 ? false : true;
                bWatchdogEnabled = BitConverter.ToInt32(byaryRx, 40) == 0 ? false : true;

                int i1;

                // Scans up to 51 name bytes from 0x30; i1 is the name length, 51 when no zero is
                // found.
                for (i1=0; i1<51; i1++)
                {
                    if (byaryRx[i1+0x30]==0)
                        break;
                }

                sPointName = System.Text.Encoding.ASCII.GetString(byaryRx, 0x30, i1);
            }

            return iRetVal;
        }

        //-- Methods for accessing digital channels in bulk, list is more efficient but bits give better exposure --//


        public int ReadHighDensityDigitalStates(bool[] baryStates, int i32StartIndex)
        {
            // Reads the 1024-byte state block in one request and unpacks 512 booleans into
            // baryStates starting at i32StartIndex; elements outside that window are not touched.
            int iRetVal = -1;

            lock (objLock)
            {
                if (bIsOpen == false)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;

                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();

                    return iRetVal;
                }

                // E.g. a start index of 100 needs an array of at least 612 elements.
                if (baryStates.Length < i32StartIndex + 512)
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;

                    sFaultMessage = "Array baryStates is too short. Expect " + (i32StartIndex + 512).ToString() + " but the passed table has a length of "
                        + baryStates.Length.ToString() + ".";
                    LogErrorInformation();

                    return iRetVal;

                }

                long i64StartAddress = i64cMMPHighDensityDigitalStateLatch;

                iRetVal = BlockReadRequest(i64StartAddress, 1024, true);

                if (iRetVal < 0)
                    return iRetVal;


                int iCounter = i32StartIndex;

                // 16 groups of 32 states give 512 entries; groups lie 64 bytes apart in the block
                // and only the first 8 bytes of each group are decoded.
                for (int i1 = 0; i1 < 16; i1++)
                {
                    // NetworkToHostOrder on an Int64 reverses all eight bytes, so the low 32 bits
                    // used below come from bytes 4 to 7 of the group.
                    Int64 i64GroupStates = IPAddress.NetworkToHostOrder(BitConverter.ToInt64(byaryRx, i1 * 64));

                    // Only bits 0 to 31 are examined; the upper half of the swapped value is
                    // ignored.
                    for (int i2 = 0; i2 < 32; i2++)
                    {

                        // Shift binds tighter than &, so this tests bit i2 alone; e.g. group 1,
                        // bit 5 lands in baryStates[i32StartIndex + 37].
                        baryStates[iCounter] = (((Int64)1 << i2 & i64GroupStates) != 0);

                        iCounter++;
                    }
                }

            }

            return iRetVal;
        }

        public int ReadHighDensityDigitalStates(UInt32[] u32aryBitStates, int i32StartIndex)
        {
            // Same 1024-byte read as the bool overload, but each group's 32 states stay packed in
            // one UInt32, 16 words in all.
            int iRetVal = -1;

            lock (objLock)
            {
                if (bIsOpen == false)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;

                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();

                    return iRetVal;
                }

                // E.g. a start index of 4 needs at least 20 elements.
                if (u32aryBitStates.Length < i32StartIndex + 16)
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;

                    sFaultMessage = "Array i32aryBitStates is too short. Expect " + (i32StartIndex + 16).ToString() + " but the passed table has a length of "
                        + u32aryBitStates.Length.ToString() + ".";
                    LogErrorInformation();

                    return iRetVal;

                }

                long i64StartAddress = i64cMMPHighDensityDigitalStateLatch;

                iRetVal = BlockReadRequest(i64StartAddress, 1024, true);

                if (iRetVal < 0)
                    return iRetVal;


                int iCounter = i32StartIndex;

                for (int i1 = 0; i1 < 16; i1++)
                {
                    // The cast keeps the low 32 bits, so bit n of word k matches entry k*32 + n of
                    // the bool overload.
                    u32aryBitStates[iCounter] = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt64(byaryRx, i1 * 64));

                    iCounter++;
                }

            }

            return iRetVal;
        }

        public int ReadHighDensityDigitalState(int i32PointNumber, out bool bState)
        {

            // Fetches the whole 512-state bank and returns a single entry of it, so each call
            // costs a full 1024-byte read.
            int iRetVal = -1;

            bState = false;

            lock (objLock)
            {

                // Faults in this method set the flags and sFaultMessage but are not passed to
                // LogErrorInformation.
                if (bIsOpen == false)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;

                    sFaultMessage = "Object is not open.";

                    return iRetVal;
                }

                if ((i32PointNumber < 0) || (i32PointNumber >= 512))
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;

                    sFaultMessage = "Point number is out of range (0 through 511). method received the value " + i32PointNumber.ToString();

                    return iRetVal;
                }

                bool[] baryBank = new bool[512];

                // Called while objLock is already held; C# lock is re-entrant for the same thread,
                // so the nested lock inside the overload does not block.
                iRetVal = ReadHighDensityDigitalStates(baryBank, 0);

                if (iRetVal < 0)
                    return iRetVal;

                // Index is safe here because the bank array has exactly 512 entries and the point
                // was checked against 0 through 511.
                bState = baryBank[i32PointNumber];
            }

            return iRetVal;
        }
       

    }
}
