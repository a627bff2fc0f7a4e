using System;
using System.IO.Ports;  // to make a serial I/O device call out to the system
using System.Net.Sockets;   // to make a network call out to the system
using System.Net;
using System.Text;

namespace Pelsarix.TorneRix
{
    public partial class JalvinixMMP
    {
        /// <summary>
        /// Writes one engineering-unit float to a point in the fixed 512-point range. The range
        /// check uses the literal 511, not i32Rack4096Points, so this limit does not follow the
        /// rack size. The value lands at the first 4 bytes of that point's 64-byte slot in the same
        /// write area that WriteAnalogState4096 uses with option offset 0. Returns -1 on a closed
        /// connection or a bad point, otherwise whatever BlockWriteRequest returns.
        /// </summary>
        public int WriteAnalogEu512(Int32 i32Point, float f32Value)
        {
            // Critical Section - object
            lock (objLock)                          // Using lock(objLock) here means we will finish
            {                                       // this routine before any other thread can start.

                // -1 is the failure result for every early return below, so it must stay negative
                // for callers that test "< 0".
                int i32ReturnCode = -1;

                // The open check comes before the range check, so a closed object reports a comm
                // fault even when the point number is also bad.
                if (false == bIsOpen)   // Is Communications/Connection open?
                {
                    // Exactly one of the three fault flags is left true, so callers can tell which
                    // kind of failure the last call had.
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                    return i32ReturnCode;  // return code already initialized at failed index (-1).
                }

                // Point 512 or above, or any negative value, is rejected before an address is
                // formed. This keeps point * 64 inside the 512-slot span.
                if ((i32Point < 0)												// Check mismatch.
                    || (i32Point > 511))	// Check index range.
                {
                    bArgumentFault = true;   // calling function index/range error
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Index i32Point is out of range (0 to 511). "
                        + "i32Point = " + i32Point.ToString() + ".";
                    LogErrorInformation();
                    return i32ReturnCode;  // return code already initialized at failed index (-1).
                }

                // Convert littlevendian analog floating point value to the correct network ordered format.
                Byte[] byaryFloat = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(BitConverter.ToInt32(BitConverter.GetBytes(f32Value), 0)));

                // The address is the start of the write area plus 64 bytes per point. Point 2
                // writes 128 bytes past the start, and the 4-byte float is the whole payload.
                i32ReturnCode = BlockWriteRequest((281474711027712 + (i32Point * 64)), byaryFloat, 0, byaryFloat.Length);

                return i32ReturnCode;
            }   // end of lock 'critical section' area | sync | thread
        }   // end of WriteAnalogEu512 routine.


        /// <summary>
        /// Reads one 64-byte point block and returns the 4-byte float that eReadOption selects
        /// inside it. f32AnalogValue is 0.0 on every failure path, so a caller must check the
        /// return code and not the value.
        /// </summary>
        public int ReadAnalogState4096(int i32Point4096Number, JalvinixMMP.AnalogReadOptions eReadOption, out float f32AnalogValue)
        {

            // Critical Section - object
            lock (objLock)                          // Using lock(objLock) here means we will finish
            {                                       // this routine before any other thread can start.

                // Stays -1 until BlockReadRequest runs, so each guard below returns failure
                // without touching the device.
                int i32ReturnCode = -1;
                // Out parameters must be set before any return. Zero is the defined result on
                // failure.
                f32AnalogValue = (float)0.0;

                if (false == bIsOpen)   // Is Communications/Connection open?
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                    return i32ReturnCode;  // return code already initialized at failed index (-1).
                }

                // Valid points run from 0 to i32Rack4096Points - 1. With a rack count of 4096,
                // point 4095 passes and 4096 fails.
                if ((i32Point4096Number < 0)															// Check mismatch.
                    || (i32Point4096Number > (i32Rack4096Points - 1)))			// Check index range.
                {
                    //  Following functionality does not support => Argument Exception (2016-09-17)
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Point number is out of range (0 to " + (i32Rack4096Points - 1).ToString() + "). "
                        + "i32PointNumber = " + i32Point4096Number.ToString();
                    LogErrorInformation();
                    return i32ReturnCode;  // return code already initialized at failed index (-1).
                }

                // Holds the read address in the point read area. Each point owns a 64-byte block.
                Int64 i64Address = -1;

                // Point 10 starts 640 bytes into the read area.
                i64Address = 281474710765568 + (i32Point4096Number * 64);  // Point Read(Only)

                // The whole 64-byte block is fetched into byaryRx, and the option then picks a
                // field out of it. The third argument is true here and false in the clearing path
                // of the max/min read.
                i32ReturnCode = BlockReadRequest(i64Address, 64, true);
                // Any non-zero result counts as failure here, unlike the "< 0" tests in the
                // configuration writers.
                if (i32ReturnCode != 0)
                {
                    // byaryRx is not parsed when the read fails, so its stale contents from an
                    // earlier call are never returned as a value.
                    return i32ReturnCode;
                }

                //
                //	CONVERT READ INFORMATION TO MEANINGFUL DATA
                //
                //
                // CAST INFORMATION FROM BYTE ARRAY TO LOCAL VARIABLES
                //

                // The next section pulls the option out of the byte array, mapping to controllers values.
                Byte[] byaryOption = new Byte[4];
                // Each option selects a 4-byte field, so option n reads bytes n*4 to n*4+3. The
                // enum values must stay within 0 to 15 or the copy runs past the 64-byte block.
                Array.Copy(byaryRx, ((int)eReadOption * 4), byaryOption, 0, 4);

                // The controller sends big-endian floats. On a little-endian host the 4 bytes are
                // reversed before ToSingle, so bytes 3F 80 00 00 decode to 1.0.
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(byaryOption);

                // The bytes are now in host order, so this is a plain IEEE single decode.
                f32AnalogValue = BitConverter.ToSingle(byaryOption, 0);

                return i32ReturnCode;
            }   // end of lock 'critical section' area | sync | thread
        }


        /// <summary>
        /// Returns a point's minimum and maximum readings. When bClear is true it reads the 12-byte
        /// min/max area, with the third BlockReadRequest argument set to false. When bClear is
        /// false it reads the 64-byte point block without clearing and takes min and max from
        /// offsets 8 and 12. Both outputs are 0 on any failure.
        /// </summary>
        public int ReadOptionallyClearAnalogMaxMin4096(int i32Point4096Number, bool bClear,
            out float f32Maximum, out float f32Minimum)
        {

            // Critical Section - object
            lock (objLock)                          // Using lock(objLock) here means we will finish
            {                                       // this routine before any other thread can start.

                // Stays -1 until a block read runs, so every guard below returns failure.
                int i32ReturnCode = -1;
                // Both outputs are zeroed first so every early return leaves defined values.
                f32Maximum = f32Minimum = 0;

                if (false == bIsOpen)   // Is Communications/Connection open?
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                    return i32ReturnCode;  // return code already initialized at failed index (-1).
                }

                // Uses the same 0 to i32Rack4096Points - 1 limit as the other 4096-point calls.
                if ((i32Point4096Number < 0)															// Check mismatch.
                    || (i32Point4096Number > (i32Rack4096Points - 1)))			// Check index range.
                {
                    //  Following functionality does not support => Argument Exception (2016-09-17)
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Point number is out of range (0 to " + (i32Rack4096Points - 1).ToString() + "). "
                        + "i32PointNumber = " + i32Point4096Number.ToString();
                    LogErrorInformation();
                    return i32ReturnCode;  // return code already initialized at failed index (-1).
                }


                // The two branches read different memory areas with different layouts, so the byte
                // offsets below are not interchangeable.
                if(bClear) {
                    // The min/max area packs 12 bytes per point, so point 5 starts 60 bytes in.
                    Int64 i64Address = 281474710192128 + (i32Point4096Number * 12);    // MIN/MAX Read(Only)

                    // Only 12 bytes are requested, which is one point's min/max record.
                    i32ReturnCode = BlockReadRequest(i64Address, 12, false);
                
                    // A failed read leaves both outputs at 0.
                    if (i32ReturnCode != 0)
                    {
                        return i32ReturnCode;
                    }
                    //
                    //	CONVERT READ INFORMATION TO MEANINGFUL DATA
                    //
                    //
                    // CAST INFORMATION FROM BYTE ARRAY TO LOCAL VARIABLES
                    //

                    Byte[] byaryValue = new Byte[4];
                    // In this record the minimum comes first, at bytes 0 to 3.
                    Array.Copy(byaryRx, 0, byaryValue, 0, 4);  // Min

                    // Converts the big-endian wire order to host order before decoding.
                    if (BitConverter.IsLittleEndian)
                        Array.Reverse(byaryValue);

                    f32Minimum = BitConverter.ToSingle(byaryValue, 0);

                    // The maximum follows at bytes 4 to 7. The same 4-byte buffer is reused, so it
                    // must be refilled before the second reverse.
                    Array.Copy(byaryRx, 4, byaryValue, 0, 4);  // Max

                    // This reverse must run again because the buffer was just refilled with raw
                    // wire bytes.
                    if (BitConverter.IsLittleEndian)
                        Array.Reverse(byaryValue);

                    f32Maximum = BitConverter.ToSingle(byaryValue, 0);

                }
                else
                {
                    // Same 64-byte-per-point read block as ReadAnalogState4096.
                    Int64 i64Address = 281474710765568 + (i32Point4096Number * 64);   // Point Read(Only)

                    // Reads the full 64-byte block with the same arguments as ReadAnalogState4096.
                    i32ReturnCode = BlockReadRequest(i64Address, 64, true);
                    // On failure both outputs stay 0.
                    if (i32ReturnCode != 0)
                    {
                        return i32ReturnCode;
                    }
                    //
                    //	CONVERT READ INFORMATION TO MEANINGFUL DATA
                    //
                    //
                    // CAST INFORMATION FROM BYTE ARRAY TO LOCAL VARIABLES
                    //

                    Byte[] byaryValue = new Byte[4];
                    // In the 64-byte point block the minimum is at bytes 8 to 11.
                    Array.Copy(byaryRx, 8, byaryValue, 0, 4);

                    // Converts big-endian wire bytes to host order.
                    if (BitConverter.IsLittleEndian)
                        Array.Reverse(byaryValue);

                    f32Minimum = BitConverter.ToSingle(byaryValue, 0);

                    // The maximum follows at bytes 12 to 15 of the point block.
                    Array.Copy(byaryRx, 12, byaryValue, 0, 4);

                    // Reverses the refilled buffer before it is decoded.
                    if (BitConverter.IsLittleEndian)
                        Array.Reverse(byaryValue);

                    f32Maximum = BitConverter.ToSingle(byaryValue, 0);
                }

                // Zero here means the chosen read succeeded and both outputs are filled.
                return i32ReturnCode;
            }   // end of lock 'critical section' area | sync | thread
        }

        /// <summary>
        /// Writes one float into the 4-byte field that eOption selects within a point's 64-byte
        /// slot in the write area. Only those 4 bytes are sent, so the other fields of the slot on
        /// the controller are left as they are.
        /// </summary>
        public int WriteAnalogState4096(int i32Point4096Number, JalvinixMMP.AnalogWriteOptions eOption, float f32WriteValue)
        {

            // Critical Section - object
            lock (objLock)                          // Using lock(objLock) here means we will finish
            {                                       // this routine before any other thread can start.

                // Stays -1 for both guard failures.
                int i32ReturnCode = -1;

                if (false == bIsOpen)   // Is Communications/Connection open?
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                    return i32ReturnCode;  // return code already initialized at failed index (-1).
                }

                // Unlike the read calls, a bad point here sets the argument fault rather than the
                // comm fault.
                if ((i32Point4096Number < 0)															// Check mismatch.
                    || (i32Point4096Number > (i32Rack4096Points - 1)))				// Check index range.
                {
                    bArgumentFault = true;   // calling function index/range error
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Point number requested is out of range (valid values, 0 to " + (i32Rack4096Points - 1) + "). "
                        + "i32PointNumber = " + i32Point4096Number.ToString();
                    LogErrorInformation();
                    return i32ReturnCode;  // return code already initialized at failed index (-1).
                }

                // Convert littlevendian analog floating point value to the 
                //	correct network orderd format.

                Int64 i64Address = 281474711027712 + (i32Point4096Number * 64) + ((int)eOption * 4);	// 4096 point write area, 64 bytes per point

                // Reinterprets the float's bits as an int, swaps them to network order and takes
                // the bytes. 1.0f has bits 0x3F800000 and is sent as 3F 80 00 00.
                Byte[] byaryFloat = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(BitConverter.ToInt32(BitConverter.GetBytes(f32WriteValue), 0)));

                // The address is base + point*64 + option*4. Point 1 with option 2 writes at byte
                // 72 of the area. Option values must stay below 16 to remain inside the point's
                // slot.
                i32ReturnCode = BlockWriteRequest(i64Address, byaryFloat, 0, 4);    // not "Changes Only"

                return i32ReturnCode;
            }   // end of lock 'critical section' area | sync | thread
        }

        /// <summary>
        /// Same write as WriteAnalogState4096, but the field offset comes from the
        /// AnalogWriteOptions4096 enum. The same rule holds: value*4 must stay inside the 64-byte
        /// slot.
        /// </summary>
        public int WriteAnalogState4096v2(int i32Point4096Number, JalvinixMMP.AnalogWriteOptions4096 eOption, float f32WriteValue)
        {

            // Critical Section - object
            lock (objLock)                          // Using lock(objLock) here means we will finish
            {                                       // this routine before any other thread can start.

                // Stays -1 for both guard failures.
                int i32ReturnCode = -1;

                if (false == bIsOpen)   // Is Communications/Connection open?
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                    return i32ReturnCode;  // return code already initialized at failed index (-1).
                }

                // Valid points run from 0 to i32Rack4096Points - 1.
                if ((i32Point4096Number < 0)															// Check mismatch.
                    || (i32Point4096Number > (i32Rack4096Points - 1)))              // Check index range.
                {
                    bArgumentFault = true;   // calling function index/range error
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Point number requested is out of range (valid values, 0 to " + (i32Rack4096Points - 1) + "). "
                        + "i32PointNumber = " + i32Point4096Number.ToString();
                    LogErrorInformation();
                    return i32ReturnCode;  // return code already initialized at failed index (-1).
                }

                // Convert littlevendian analog floating point value to the 
                //	correct network orderd format.

                Int64 i64Address = 281474711027712 + (i32Point4096Number * 64) + ((int)eOption * 4);    // 4096 point write area, 64 bytes per point

                // Float bits are sent big-endian, as in the other writers.
                Byte[] byaryFloat = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(BitConverter.ToInt32(BitConverter.GetBytes(f32WriteValue), 0)));

                // Sends exactly 4 bytes, so neighbouring fields in the slot are untouched.
                i32ReturnCode = BlockWriteRequest(i64Address, byaryFloat, 0, 4);    // not "Changes Only"

                return i32ReturnCode;
            }   // end of lock 'critical section' area | sync | thread
        }

        /// <summary>
        /// Writes the full configuration for one point as a single 188-byte block that starts 4
        /// bytes into the point's 192-byte structure. Every field in that range is overwritten,
        /// including the reserved words that are forced to zero. Offsets in the local array are
        /// therefore structure offsets minus 4.
        /// </summary>
        public int WriteAnalogPointConfiguration4096(int i32PointNumber,
            int i32PointType,
            float f32HighScale,
            float f32LowScale,
            float f32Offset,
            float f32Gain,
            float f32FilterWeight,
            bool bEnableWatchdog,
            float f32WatchdogValue,
            string sPointName,
            float f32LowerClamp,
            float f32UpperClamp)
        {

            // Critical Section - object
            lock (objLock)                          // Using lock(objLock) here means we will finish
            {                                       // this routine before any other thread can start.

                // Stays -1 until the single block write runs.
                int i32ReturnCode = -1;


                if (false == bIsOpen)   // Is Communications/Connection open?
                {

                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                    return i32ReturnCode;  // return code already initialized at failed index (-1).
                }

                // A bad point stops the call before anything is written.
                if ((i32PointNumber < 0)						    // Check mismatch.
                    || (i32PointNumber > (i32Rack4096Points - 1)))		// Check index range.
                {
                    bArgumentFault = true;   // calling function index/range error
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Point number requested is out of range (0 to " + (i32Rack4096Points - 1).ToString() + "). "
                        + "i32PointNumber = " + i32PointNumber.ToString();
                    LogErrorInformation();
                    return i32ReturnCode;  // return code already initialized at failed index (-1).
                }

                //
                //	CHECK FILTER WEIGHT !!!
                //
                if (f32FilterWeight < 0.0)
                {
                    // A negative filter weight is refused before any bytes are built or sent. A
                    // NaN weight fails the "< 0.0" comparison and is not rejected.
                    bArgumentFault = true;   // calling function index/range error
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Filter Weight must be a non-negative value. "
                        + "fFilterWeight = " + f32FilterWeight.ToString();
                    LogErrorInformation();
                    return i32ReturnCode;  // return code already initialized at failed index (-1).
                }
                //
                //	END OF FILTER WEIGHT ---
                //

                Int64 i64Address = i64cMMPPointConfiguration4096 + (i32PointNumber * 192) + 4; // 192-byte point configuration structure, from offset 4

                // Watchdog enable flag.
                int i32WDEnableAndMask = bEnableWatchdog ? 0x1 : 0x0;

                //
                //	Write exceptionally large point configuration memory block.
                //	Create an Analog point configuration array for Block transfers.
                //	Translate to network byte order before sending.
                //
                Byte[] byaryPointConfigurationStruct = new Byte[188];
                // A scratch buffer reused for each field. Each field is copied into the struct at
                // its own offset.
                Byte[] ByteTemp;

                // Array offset 0 is structure offset 4. The point type is sent as a big-endian
                // int.
                ByteTemp = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(i32PointType));
                Array.Copy(ByteTemp,
                    0,
                    byaryPointConfigurationStruct,
                    0,
                    ByteTemp.Length);

                // Structure offset 8 is always written as zero. Zero has the same bytes in either
                // order, so no swap is needed.
                ByteTemp = BitConverter.GetBytes(0);
                Array.Copy(ByteTemp,
                    0,
                    byaryPointConfigurationStruct,
                    4,
                    ByteTemp.Length);

                // Offset goes to array 8, which is structure 12.
                ByteTemp = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(System.BitConverter.ToInt32(BitConverter.GetBytes(f32Offset), 0)));
                Array.Copy(ByteTemp,
                    0,
                    byaryPointConfigurationStruct,
                    8,
                    ByteTemp.Length);

                // Gain goes to array 12, which is structure 16.
                ByteTemp = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(System.BitConverter.ToInt32(BitConverter.GetBytes(f32Gain), 0)));
                Array.Copy(ByteTemp,
                    0,
                    byaryPointConfigurationStruct,
                    12,
                    ByteTemp.Length);

                // High scale goes to array 16, which is structure 20. The 24-byte write in the
                // next overload starts at this same structure offset.
                ByteTemp = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(System.BitConverter.ToInt32(BitConverter.GetBytes(f32HighScale), 0)));
                Array.Copy(ByteTemp,
                    0,
                    byaryPointConfigurationStruct,
                    16,
                    ByteTemp.Length);

                // Low scale goes to array 20, which is structure 24.
                ByteTemp = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(System.BitConverter.ToInt32(BitConverter.GetBytes(f32LowScale), 0)));
                Array.Copy(ByteTemp,
                    0,
                    byaryPointConfigurationStruct,
                    20,
                    ByteTemp.Length);

                // Array 24, which is structure 28, is always written as zero.
                ByteTemp = BitConverter.GetBytes(0);
                Array.Copy(ByteTemp,
                    0,
                    byaryPointConfigurationStruct,
                    24,
                    ByteTemp.Length);

                // Filter weight goes to array 28, which is structure 32. This is the start of the
                // 12-byte write in the shorter overload.
                ByteTemp = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(System.BitConverter.ToInt32(BitConverter.GetBytes(f32FilterWeight), 0)));
                Array.Copy(ByteTemp,
                    0,
                    byaryPointConfigurationStruct,
                    28,
                    ByteTemp.Length);

                // Watchdog value goes to array 32, which is structure 36.
                ByteTemp = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(System.BitConverter.ToInt32(BitConverter.GetBytes(f32WatchdogValue), 0)));
                Array.Copy(ByteTemp,
                    0,
                    byaryPointConfigurationStruct,
                    32,
                    ByteTemp.Length);

                // The watchdog enable flag is sent as a big-endian int, 1 or 0, at array 36, which
                // is structure 40.
                ByteTemp = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(i32WDEnableAndMask));
                Array.Copy(ByteTemp,
                    0,
                    byaryPointConfigurationStruct,
                    36,
                    ByteTemp.Length);

                // Array 40, which is structure 44, is always written as zero.
                ByteTemp = BitConverter.GetBytes(0);
                Array.Copy(ByteTemp,
                    0,
                    byaryPointConfigurationStruct,
                    40,
                    ByteTemp.Length);

                // ASCII encoding gives one byte per character, so at most 50 name characters
                // become at most 50 bytes. Any non-ASCII character becomes '?'.
                ASCIIEncoding encoding = new ASCIIEncoding();
                // Truncates the name to 50 characters so it fits in the name field. A null
                // sPointName throws here, after the guards have passed but before anything is
                // sent.
                sPointName = sPointName.Substring(0, Math.Min(sPointName.Length, 50));

                // The name starts at array 44, which is structure 48. Bytes after the name keep
                // the zeros the new array was created with, so a shorter name is zero-terminated
                // on the device.
                ByteTemp = encoding.GetBytes(sPointName);
                Array.Copy(ByteTemp,
                    0,
                    byaryPointConfigurationStruct,
                    44,
                    ByteTemp.Length);

                // Lower clamp goes to array 180, which is structure 184, the last 8 bytes of the
                // record.
                ByteTemp = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(System.BitConverter.ToInt32(BitConverter.GetBytes(f32LowerClamp), 0)));
                Array.Copy(ByteTemp,
                    0,
                    byaryPointConfigurationStruct,
                    180,
                    ByteTemp.Length);

                // Upper clamp goes to array 184, which is structure 188. The copy ends exactly at
                // the array length of 188.
                ByteTemp = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(System.BitConverter.ToInt32(BitConverter.GetBytes(f32UpperClamp), 0)));
                Array.Copy(ByteTemp,
                    0,
                    byaryPointConfigurationStruct,
                    184,
                    ByteTemp.Length);

                // One transfer writes every field at once, with no partial state to handle.
                i32ReturnCode = BlockWriteRequest(i64Address, byaryPointConfigurationStruct, 0, byaryPointConfigurationStruct.Length);

                return i32ReturnCode;
            }   // end of lock 'critical section' area | sync | thread
        }


        /// <summary>
        /// Writes the configuration in four separate blocks (type, scale/filter/watchdog, clamps,
        /// name). Offset and gain at structure 12 to 19 are never sent, so they keep their current
        /// controller values. The blocks are not atomic: if a later write fails, the earlier blocks
        /// have already changed the device.
        /// </summary>
        public int WriteAnalogPointConfiguration4096(int i32PointNumber4096,
            int i32PointType,
            float f32HighScale,
            float f32LowScale,
            float f32FilterWeight,
            bool bEnableWatchdog,
            float f32WatchdogValue,
            string sPointName,
            float f32LowerClamp,
            float f32UpperClamp)
        {

            // Critical Section - object
            lock (objLock)                          // Using lock(objLock) here means we will finish
            {                                       // this routine before any other thread can start.

                // Stays -1 for both guard failures.
                int i32ReturnCode = -1;


                if (false == bIsOpen)   // Is Communications/Connection open?
                {

                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                    return i32ReturnCode;  // return code already initialized at failed index (-1).
                }

                // A bad point stops the call before any of the four writes.
                if ((i32PointNumber4096 < 0)						    // Check mismatch.
                    || (i32PointNumber4096 > (i32Rack4096Points - 1)))		// Check index range.
                {
                    bArgumentFault = true;   // calling function index/range error
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Point number requested is out of range (0 to " + (i32Rack4096Points - 1).ToString() + "). "
                        + "i32PointNumber = " + i32PointNumber4096.ToString();
                    LogErrorInformation();
                    return i32ReturnCode;  // return code already initialized at failed index (-1).
                }

                //
                //	CHECK FILTER WEIGHT !!!
                //
                if (f32FilterWeight < 0.0)
                {
                    // A negative filter weight is refused before the first write, so nothing is
                    // changed.
                    bArgumentFault = true;   // calling function index/range error
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Filter Weight must be a non-negative value. "
                        + "fFilterWeight = " + f32FilterWeight.ToString();
                    LogErrorInformation();
                    return i32ReturnCode;  // return code already initialized at failed index (-1).
                }
                //
                //	END OF FILTER WEIGHT ---
                //

                Int64 i64Address = i64cMMPPointConfiguration4096 + (i32PointNumber4096 * 192); // 192-byte point configuration structure

                // Watchdog enable flag.
                int i32WDEnableAndMask = bEnableWatchdog ? 0x1 : 0x0;

                //
                //	Write point configuration memory blocks.
                //	Create an Analog point configuration array for Block transfers.
                //	Translate to network byte order before sending.
                //
                Byte[] byaryPointConfigurationStruct = new Byte[8];
                // A scratch buffer reused per field.
                Byte[] ByteTemp;

                // Block 1 covers structure offsets 4 to 11: the point type and a zero word.
                ByteTemp = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(i32PointType));
                Array.Copy(ByteTemp,
                    0,
                    byaryPointConfigurationStruct,
                    0,
                    ByteTemp.Length);

                // The word after the point type is always written as zero.
                ByteTemp = BitConverter.GetBytes(0);
                Array.Copy(ByteTemp,
                    0,
                    byaryPointConfigurationStruct,
                    4,
                    ByteTemp.Length);

                // Each block is written to base + 4 here, base + 20, base + 184 and base + 48
                // below.
                i32ReturnCode = BlockWriteRequest(i64Address + 4, byaryPointConfigurationStruct, 0, byaryPointConfigurationStruct.Length);
                // Only negative results count as failure between blocks.
                if (i32ReturnCode < 0)
                { 
                    return i32ReturnCode; // Return early otherwise next operations get false set ok
                }

                // ------------------------------------------------------------------------------

                byaryPointConfigurationStruct = new Byte[24];

                // Block 2 covers structure offsets 20 to 43. High scale is at 20 and low scale at
                // 24.
                ByteTemp = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(System.BitConverter.ToInt32(BitConverter.GetBytes(f32HighScale), 0)));
                Array.Copy(ByteTemp,
                    0,
                    byaryPointConfigurationStruct,
                    0,
                    ByteTemp.Length);
                
                ByteTemp = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(System.BitConverter.ToInt32(BitConverter.GetBytes(f32LowScale), 0)));
                Array.Copy(ByteTemp,
                    0,
                    byaryPointConfigurationStruct,
                    4,
                    ByteTemp.Length);

                // Structure offset 28 is always written as zero.
                ByteTemp = BitConverter.GetBytes(0);
                Array.Copy(ByteTemp,
                    0,
                    byaryPointConfigurationStruct,
                    8,
                    ByteTemp.Length);

                // Filter weight sits at structure offset 32.
                ByteTemp = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(System.BitConverter.ToInt32(BitConverter.GetBytes(f32FilterWeight), 0)));
                Array.Copy(ByteTemp,
                    0,
                    byaryPointConfigurationStruct,
                    12,
                    ByteTemp.Length);

                // Watchdog value sits at structure offset 36.
                ByteTemp = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(System.BitConverter.ToInt32(BitConverter.GetBytes(f32WatchdogValue), 0)));
                Array.Copy(ByteTemp,
                    0,
                    byaryPointConfigurationStruct,
                    16,
                    ByteTemp.Length);

                // The watchdog enable flag, 1 or 0, is at structure offset 40. The zero word at 44
                // that the full write sets is not sent here.
                ByteTemp = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(i32WDEnableAndMask));
                Array.Copy(ByteTemp,
                    0,
                    byaryPointConfigurationStruct,
                    20,
                    ByteTemp.Length);

                // Sends 24 bytes at structure offset 20.
                i32ReturnCode = BlockWriteRequest(i64Address + 20, byaryPointConfigurationStruct, 0, byaryPointConfigurationStruct.Length);
                if (i32ReturnCode < 0)
                { 
                    return i32ReturnCode; // Return early otherwise next 2 operations get false set ok
                }

                // ------------------------------------------------------------------------------

                byaryPointConfigurationStruct = new Byte[8];

                // Block 3 covers the clamps at structure offsets 184 to 191.
                ByteTemp = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(System.BitConverter.ToInt32(BitConverter.GetBytes(f32LowerClamp), 0)));
                Array.Copy(ByteTemp,
                    0,
                    byaryPointConfigurationStruct,
                    0,
                    ByteTemp.Length);

                ByteTemp = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(System.BitConverter.ToInt32(BitConverter.GetBytes(f32UpperClamp), 0)));
                Array.Copy(ByteTemp,
                    0,
                    byaryPointConfigurationStruct,
                    4,
                    ByteTemp.Length);

                // Sends 8 bytes at structure offset 184, the last 8 bytes of the 192-byte record.
                i32ReturnCode = BlockWriteRequest(i64Address + 184, byaryPointConfigurationStruct, 0, byaryPointConfigurationStruct.Length);
                if (i32ReturnCode < 0)
                { 
                    return i32ReturnCode; // Return early otherwise next operation gets false set ok
                }

                // ------------------------------------------------------------------------------

                ASCIIEncoding encoding = new ASCIIEncoding();
                // The array holds 51 bytes, one more than the longest encoded name, so the last
                // byte is always a zero terminator.
                byaryPointConfigurationStruct = new Byte[51];
                // Truncates to 50 characters. A null name throws here, after the earlier three
                // blocks have already been written.
                sPointName = sPointName.Substring(0, Math.Min(sPointName.Length, 50));

                // ASCII gives one byte per character, so the copy always fits in the 51-byte
                // buffer.
                ByteTemp = encoding.GetBytes(sPointName);
                Array.Copy(ByteTemp,
                    0,
                    byaryPointConfigurationStruct,
                    0,
                    ByteTemp.Length);

                // The name field starts at structure offset 48, and the full 51 bytes are sent
                // every time.
                i32ReturnCode = BlockWriteRequest(i64Address + 48, byaryPointConfigurationStruct, 0, byaryPointConfigurationStruct.Length);

                return i32ReturnCode;
            }   // end of lock 'critical section' area | sync | thread
        }


        /// <summary>
        /// Four-block configuration write that leaves high/low scale, offset and gain unchanged. It
        /// does not use the 24-byte block; instead it writes 12 bytes from structure offset 32
        /// covering filter weight, watchdog value and the enable flag. Earlier blocks stay written
        /// if a later block fails.
        /// </summary>
        public int WriteAnalogPointConfiguration4096(int i32PointNumber4096,
            int i32PointType,
            float f32FilterWeight,
            bool bEnableWatchdog,
            float f32WatchdogValue,
            string sPointName,
            float f32LowerClamp,
            float f32UpperClamp)
        {

            // Critical Section - object
            lock (objLock)                          // Using lock(objLock) here means we will finish
            {                                       // this routine before any other thread can start.

                // Stays -1 for both guard failures.
                int i32ReturnCode = -1;


                if (false == bIsOpen)   // Is Communications/Connection open?
                {

                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                    return i32ReturnCode;  // return code already initialized at failed index (-1).
                }

                // A bad point stops the call before any write.
                if ((i32PointNumber4096 < 0)						    // Check mismatch.
                    || (i32PointNumber4096 > (i32Rack4096Points - 1)))		// Check index range.
                {
                    bArgumentFault = true;   // calling function index/range error
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Point number requested is out of range (0 to " + (i32Rack4096Points - 1).ToString() + "). "
                        + "i32PointNumber = " + i32PointNumber4096.ToString();
                    LogErrorInformation();
                    return i32ReturnCode;  // return code already initialized at failed index (-1).
                }

                //
                //	CHECK FILTER WEIGHT !!!
                //
                if (f32FilterWeight < 0.0)
                {
                    // A negative weight is refused before the first write.
                    bArgumentFault = true;   // calling function index/range error
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Filter Weight must be a non-negative value. "
                        + "fFilterWeight = " + f32FilterWeight.ToString();
                    LogErrorInformation();
                    return i32ReturnCode;  // return code already initialized at failed index (-1).
                }
                //
                //	END OF FILTER WEIGHT ---
                //

                Int64 i64Address = i64cMMPPointConfiguration4096 + (i32PointNumber4096 * 192); // 192-byte point configuration structure

                // Watchdog enable flag.
                int i32WDEnableAndMask = bEnableWatchdog ? 0x1 : 0x0;

                //
                //	Write point configuration memory block.
                //	Create an Analog point configuration array for Block transfers.
                //	Translate to network byte order before sending.
                //
                Byte[] byaryPointConfigurationStruct = new Byte[8];
                Byte[] ByteTemp;

                // Block 1 covers the point type and a zero word at structure offsets 4 to 11.
                ByteTemp = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(i32PointType));
                Array.Copy(ByteTemp,
                    0,
                    byaryPointConfigurationStruct,
                    0,
                    ByteTemp.Length);

                ByteTemp = BitConverter.GetBytes(0);
                Array.Copy(ByteTemp,
                    0,
                    byaryPointConfigurationStruct,
                    4,
                    ByteTemp.Length);

                // The first write goes to structure offset 4.
                i32ReturnCode = BlockWriteRequest(i64Address + 4, byaryPointConfigurationStruct, 0, byaryPointConfigurationStruct.Length);
                // A failed write stops the sequence, and blocks already sent stay written.
                if (i32ReturnCode < 0)
                {
                    return i32ReturnCode; // Return early otherwise next operations get false set ok
                }

                // ------------------------------------------------------------------------------

                byaryPointConfigurationStruct = new Byte[12];

                // Block 2 puts filter weight at buffer 0, which is structure 32.
                ByteTemp = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(System.BitConverter.ToInt32(BitConverter.GetBytes(f32FilterWeight), 0)));
                Array.Copy(ByteTemp,
                    0,
                    byaryPointConfigurationStruct,
                    0,
                    ByteTemp.Length);

                ByteTemp = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(System.BitConverter.ToInt32(BitConverter.GetBytes(f32WatchdogValue), 0)));
                Array.Copy(ByteTemp,
                    0,
                    byaryPointConfigurationStruct,
                    4,
                    ByteTemp.Length);

                // The enable flag goes to buffer 8, which is structure 40, as a big-endian 1 or 0.
                ByteTemp = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(i32WDEnableAndMask));
                Array.Copy(ByteTemp,
                    0,
                    byaryPointConfigurationStruct,
                    8,
                    ByteTemp.Length);

                // Sends 12 bytes at structure offset 32, so the scale fields at 20 to 27 are left
                // untouched.
                i32ReturnCode = BlockWriteRequest(i64Address + 32, byaryPointConfigurationStruct, 0, byaryPointConfigurationStruct.Length);
                if (i32ReturnCode < 0)
                {
                    return i32ReturnCode; // Return early otherwise next 2 operations get false set ok
                }

                // ------------------------------------------------------------------------------

                byaryPointConfigurationStruct = new Byte[8];

                // Block 3 covers the clamps at structure offsets 184 to 191.
                ByteTemp = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(System.BitConverter.ToInt32(BitConverter.GetBytes(f32LowerClamp), 0)));
                Array.Copy(ByteTemp,
                    0,
                    byaryPointConfigurationStruct,
                    0,
                    ByteTemp.Length);

                ByteTemp = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(System.BitConverter.ToInt32(BitConverter.GetBytes(f32UpperClamp), 0)));
                Array.Copy(ByteTemp,
                    0,
                    byaryPointConfigurationStruct,
                    4,
                    ByteTemp.Length);

                // Sends 8 bytes at structure offset 184.
                i32ReturnCode = BlockWriteRequest(i64Address + 184, byaryPointConfigurationStruct, 0, byaryPointConfigurationStruct.Length);
                if (i32ReturnCode < 0)
                {
                    return i32ReturnCode; // Return early otherwise next operation gets false set ok
                }

                // ------------------------------------------------------------------------------

                ASCIIEncoding encoding = new ASCIIEncoding();
                // 51 bytes give room for 50 name bytes plus a guaranteed zero terminator.
                byaryPointConfigurationStruct = new Byte[51];
                // A null name throws here, after the first three blocks are already written.
                sPointName = sPointName.Substring(0, Math.Min(sPointName.Length, 50));

                ByteTemp = encoding.GetBytes(sPointName);
                Array.Copy(ByteTemp,
                    0,
                    byaryPointConfigurationStruct,
                    0,
                    ByteTemp.Length);

                // The name goes to structure offset 48.
                i32ReturnCode = BlockWriteRequest(i64Address + 48, byaryPointConfigurationStruct, 0, byaryPointConfigurationStruct.Length);

                return i32ReturnCode;
            }   // end of lock 'critical section' area | sync | thread
        }


        /// <summary>
        /// Writes only the point type and the name. All scaling, filter, watchdog and clamp fields
        /// on the controller are left as they are.
        /// </summary>
        public int WriteAnalogPointConfiguration4096(int i32PointNumber4096,
            int i32PointType,
            string sPointName)
        {

            // Critical Section - object
            lock (objLock)                          // Using lock(objLock) here means we will finish
            {                                       // this routine before any other thread can start.

                // Stays -1 for both guard failures.
                int i32ReturnCode = -1;


                if (false == bIsOpen)   // Is Communications/Connection open?
                {

                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                    return i32ReturnCode;  // return code already initialized at failed index (-1).
                }

                // A bad point stops the call before any write.
                if ((i32PointNumber4096 < 0)						    // Check mismatch.
                    || (i32PointNumber4096 > (i32Rack4096Points - 1)))		// Check index range.
                {
                    bArgumentFault = true;   // calling function index/range error
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Point number requested is out of range (0 to " + (i32Rack4096Points - 1).ToString() + "). "
                        + "i32PointNumber = " + i32PointNumber4096.ToString();
                    LogErrorInformation();
                    return i32ReturnCode;  // return code already initialized at failed index (-1).
                }

                Int64 i64Address = i64cMMPPointConfiguration4096 + (i32PointNumber4096 * 192); // 192-byte point configuration structure

                
                //
                //	Write point configuration memory block.
                //	Create an Analog point configuration array for Block transfers.
                //	Translate to network byte order before sending.
                //
                Byte[] byaryPointConfigurationStruct = new Byte[8];
                Byte[] ByteTemp;

                // The point type goes at structure offset 4, followed by a zero word at 8.
                ByteTemp = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(i32PointType));
                Array.Copy(ByteTemp,
                    0,
                    byaryPointConfigurationStruct,
                    0,
                    ByteTemp.Length);

                ByteTemp = BitConverter.GetBytes(0);
                Array.Copy(ByteTemp,
                    0,
                    byaryPointConfigurationStruct,
                    4,
                    ByteTemp.Length);

                // ------------------------------------------------------------------------------

                i32ReturnCode = BlockWriteRequest(i64Address + 4, byaryPointConfigurationStruct, 0, byaryPointConfigurationStruct.Length);
                
                // If the type write fails, the name is not sent.
                if (i32ReturnCode < 0)
                {
                    return i32ReturnCode; // Return early otherwise next operation gets false set ok
                }

                // ------------------------------------------------------------------------

                ASCIIEncoding encoding = new ASCIIEncoding();
                // 51 bytes give room for 50 name bytes plus a zero terminator.
                byaryPointConfigurationStruct = new Byte[51];
                // A null name throws here, after the type has already been written.
                sPointName = sPointName.Substring(0, Math.Min(sPointName.Length, 50));

                ByteTemp = encoding.GetBytes(sPointName);
                Array.Copy(ByteTemp,
                    0,
                    byaryPointConfigurationStruct,
                    0,
                    ByteTemp.Length);

                // The name goes to structure offset 48, matching the other writers.
                i32ReturnCode = BlockWriteRequest(i64Address + 48, byaryPointConfigurationStruct, 0, byaryPointConfigurationStruct.Length);

                return i32ReturnCode;
            }   // end of lock 'critical section' area | sync | thread
        }



        /// <summary>
        /// Reads one point's configuration and unpacks every field. All outputs keep their zero or
        /// empty defaults on failure. Reading starts at structure offset 4, so each byaryRx index
        /// is the structure offset minus 4, matching the 188-byte writer's layout.
        /// </summary>
        public int ReadAnalogPointConfiguration4096(int i32PointNumber,
            out int i32PointType,
            out float f32HighScale,
            out float f32LowScale,
            out float f32Offset,
            out float f32Gain,
            out float f32FilterWeight,
            out bool bEnableWatchdog,
            out float f32WatchdogValue,
            out string sPointName,
            out float f32LowerClamp,
            out float f32UpperClamp)
        {

            // Critical Section - object
            lock (objLock)                          // Using lock(objLock) here means we will finish
            {                                       // this routine before any other thread can start.

                // Stays -1 until the block read runs.
                int i32ReturnCode = -1;
                // All outputs are preset so every return path leaves them defined.
                i32PointType = 0;
                f32HighScale = 0;
                f32LowScale = 0;
                f32Offset = 0;
                f32Gain = 0;
                f32FilterWeight = 0;
                bEnableWatchdog = false;
                f32WatchdogValue = 0;
                sPointName = "";
                f32LowerClamp = 0;
                f32UpperClamp = 0;



                // A closed object returns before any read.
                if (false == bIsOpen)   // Is Communications/Connection open?
                {

                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                    return i32ReturnCode;  // return code already initialized at failed index (-1).
                }

                // A bad point returns with all outputs at their defaults.
                if ((i32PointNumber < 0)						    // Check mismatch.
                    || (i32PointNumber > (i32Rack4096Points - 1)))		// Check index range.
                {
                    bArgumentFault = true;   // calling function index/range error
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Point number requested is out of range (0 to " + (i32Rack4096Points - 1).ToString() + "). "
                        + "i32PointNumber = " + i32PointNumber.ToString();
                    LogErrorInformation();
                    return i32ReturnCode;  // return code already initialized at failed index (-1).
                }

                // Point 1 reads from base + 196, skipping the structure's first 4 bytes.
                Int64 i64Address = i64cMMPPointConfiguration4096 + (i32PointNumber * 192) + 4; // 192-byte point configuration structure, from offset 4

                //
                //	Read exceptionally large point configuration memory block.
                //
                i32ReturnCode = BlockReadRequest(i64Address, 192, false);

                // On failure the outputs stay at their defaults and the fault details come from
                // BlockReadRequest.
                if (i32ReturnCode < 0)
                {
                    return i32ReturnCode;	// description set in lower routine.
                }

                // After the name scan, i holds the name's length in bytes.
                int i;

                //
                //	POINT TYPE
                //
                i32PointType = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 0));

                //
                //	OFFSET
                //
                f32Offset = BitConverter.ToSingle(BitConverter.GetBytes(IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 8))), 0);

                //
                //	GAIN
                //
                f32Gain = BitConverter.ToSingle(BitConverter.GetBytes(IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 12))), 0);

                //
                //	DWORD       High Scale
                //
                f32HighScale = BitConverter.ToSingle(BitConverter.GetBytes(IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 16))), 0);

                //
                //	DWORD       Low Scale
                //
                f32LowScale = BitConverter.ToSingle(BitConverter.GetBytes(IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 20))), 0);

                //
                //	DWORD       Filter Weight
                //
                f32FilterWeight = BitConverter.ToSingle(BitConverter.GetBytes(IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 28))), 0);

                //
                //	FLOAT       Watchdog Value
                //	DWORD       Enable Watchdog Flag
                //
                f32WatchdogValue = BitConverter.ToSingle(BitConverter.GetBytes(IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 32))), 0);

                // Any non-zero enable word counts as enabled, not only 1.
                bEnableWatchdog = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 36)) != 0;

                //
                //	NAME
                //
                for (i = 0; i < 51; i++)
                {
                    // Scan for string's end.
                    if (byaryRx[i + 44] == (Byte)0) break;
                }

                // Decodes at most 51 bytes, stopping at the first zero. Names written by this
                // class end at 50 bytes or earlier.
                sPointName = System.Text.ASCIIEncoding.ASCII.GetString(byaryRx, 44, i);

                //
                // LOW/HIGH CLAMP
                //
                f32LowerClamp = BitConverter.ToSingle(BitConverter.GetBytes(IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 180))), 0);

                // The upper clamp is decoded by reversing bytes rather than by NetworkToHostOrder.
                // On a little-endian host both give the same result.
                Byte[] byaryUpperClamp = new Byte[4];

                Array.Copy(byaryRx,
                    184,
                    byaryUpperClamp,
                    0,
                    byaryUpperClamp.Length);

                // Reverses only on little-endian hosts, because the wire order is big-endian.
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(byaryUpperClamp);

                f32UpperClamp = BitConverter.ToSingle(byaryUpperClamp, 0);

                // A non-negative return code means all fields were decoded from this read.
                return i32ReturnCode;
            }   // end of lock 'critical section' area | sync | thread
        }   // end of . . .

        //================================
        //
        // WriteAnalogPointConfiguration4096
        //
        //================================
        public int WriteAnalogPointConfiguration4096(int i32PointNumber,
            int i32PointType)
        {

            // Critical Section - object
            lock (objLock)                          // Using lock(objLock) here means we will finish
            {                                       // this routine before any other thread can start.

                // Stays -1 for both guard failures.
                int i32ReturnCode = -1;

                if (false == bIsOpen)   // Is Communications/Connection open?
                {

                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                    return i32ReturnCode;  // return code already initialized at failed index (-1).
                }

                // A bad point stops the call before any write.
                if ((i32PointNumber < 0)                            // Check mismatch.
                    || (i32PointNumber > (i32Rack4096Points - 1)))      // Check index range.
                {
                    bArgumentFault = true;  // calling function index/range error
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Point number requested is out of range (0 to " + (i32Rack4096Points - 1).ToString() + "). "
                        + "i32PointNumber = " + i32PointNumber.ToString();
                    LogErrorInformation();
                    return i32ReturnCode;  // return code already initialized at failed index (-1).
                }

                // One 4-byte memory alignment boundary is written.

                Int64 i64Address = i64cMMPPointConfiguration4096 + (i32PointNumber * 192) + 4;  // 192-byte point configuration structure, from offset 4

                // This 128-byte array is replaced on the next statement. Only 4 bytes are ever
                // sent.
                byte[] byaryPointType = new byte[128];


                // Just re-write the point type of the structure.  Do not affect any other point parameters.

                byaryPointType = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(i32PointType));

                // Writes only the 4-byte point type at structure offset 4. Every other
                // configuration field is left as it is.
                i32ReturnCode = BlockWriteRequest(i64Address, byaryPointType, 0, 4);

                return i32ReturnCode;
            }   // end of lock 'critical section' area | sync | thread
        }


        /// <summary>
        /// Writes the load-cell fast settle and filter weight as two big-endian 32-bit words. They
        /// go to bytes 20 to 27 of the point's 64-byte slot in the analog write area, not to the
        /// 192-byte configuration structure.
        /// </summary>
        public int WriteAnalogLoadCellConfiguration4096(int i32PointNumber,
            UInt32 u32FastSettle,
            UInt32 u32FilterWeight)
        {
            // Critical Section - object
            lock (objLock)                          // Using lock(objLock) here means we will finish
            {                                       // this routine before any other thread can start.
                // Stays -1 for both guard failures.
                int i32ReturnCode = -1;
                // A closed object returns before any bytes are built.
                if (false == bIsOpen)   // Is Communications/Connection open?
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                    return i32ReturnCode;  // return code already initialized at failed index (-1).
                }

                // Valid points run from 0 to i32Rack4096Points - 1.
                if ((i32PointNumber < 0)                            // Check mismatch.
                    || (i32PointNumber > (i32Rack4096Points - 1)))      // Check index range.
                {
                    bArgumentFault = true;  // calling function index/range error
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Point number requested is out of range (0 to " + (i32Rack4096Points - 1).ToString() + "). "
                        + "i32PointNumber = " + i32PointNumber.ToString();
                    LogErrorInformation();
                    return i32ReturnCode;  // return code already initialized at failed index (-1).
                }
                // Create an 8-byte array for the fast settle and filter weight values.

                Int64 i64Address = 281474711027712 + (i32PointNumber * 64) + 20;   // 4096 point write area - 8 byte section at offset 20

                // Holds fast settle at bytes 0 to 3 and filter weight at bytes 4 to 7.
                byte[] byaryLoadCell = new byte[8];
                byte[] byaryTemp;

                // The cast to int keeps the bit pattern. 0xFFFFFFFF becomes -1 and is still sent
                // as FF FF FF FF, so the full UInt32 range arrives intact.
                byaryTemp = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder((int)u32FastSettle));

                Array.Copy(byaryTemp,
                    0,
                    byaryLoadCell,
                    0,
                    byaryTemp.Length);

                // Same bit-preserving cast for the filter weight.
                byaryTemp = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder((int)u32FilterWeight));

                Array.Copy(byaryTemp,
                    0,
                    byaryLoadCell,
                    4,
                    byaryTemp.Length);

                // Point 2 writes at byte 148 of the write area (2*64 + 20). All 8 bytes are sent
                // in a single transfer.
                i32ReturnCode = BlockWriteRequest(i64Address, byaryLoadCell, 0, 8);

                return i32ReturnCode;
            }   // end of lock 'critical section' area | sync | thread
        }

    }   // end of partial class JalvinixMMP
}   // end of namespace Pelsarix.TorneRix
