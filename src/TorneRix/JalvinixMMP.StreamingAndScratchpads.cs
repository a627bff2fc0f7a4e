using System;
using System.Text;

namespace Pelsarix.TorneRix
{
    public partial class JalvinixMMP
    {



        /// <summary>
        /// Enables or disables streaming on the controller.
        /// </summary>
        /// <param name="bEnableStreaming">True to enable streaming, false to disable it.</param>
        /// <returns>A value of zero</returns>
        public int EnableBrainStreaming(bool bEnableStreaming)
        {



            byte[] byaryData;

            lock (objLock)
            {
                if (!bIsOpen)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                    // This path reports the fault through the flags and the log, but still returns
                    // 0, the same value as success. Callers must check bCommFault to tell the two
                    // apart.
                    return 0;
                }


                // The enable flag is sent as a 4-byte big-endian integer, 1 or 0, matching the
                // field layout read back in ReadBrainStreamingConfiguration.
                byaryData = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(
                        bEnableStreaming ? 1 : 0));

                // The enable flag sits 8 bytes into the streaming area, after the 4-byte address
                // and the 4-byte stream length fields.
                BlockWriteRequest(JalvinixMMP.i64cMMPStreamingAddress + 8, byaryData, 0, byaryData.Length);

            }

            // The status from BlockWriteRequest is not passed back, so this method returns 0
            // whether or not the write succeeded.
            return 0;
        }




        /// <summary>
        /// Requests the streaming configuration of the controller.
        /// </summary>
        /// <param name="bIsEnabled">[out] Returns the current status of whether streaming is enabled or not</param>
        /// <param name="i32IntervalMs">[out] Retturns the stream update scan interval in milliseconds.</param>
        /// <param name="i32UdpPortDestination">[out] Returns the UDP port number to connect to.</param>
        /// <param name="saryIpAddresses">[out] Returns the list of destination IP addresses that will receive the stream.</param>
        /// <param name="u32JalvinixMMPAddress">[out] Returns the controller address</param>
        /// <param name="i32LengthOfStream">[out] Returns the number of bytes of buffer streaming is using.</param>
        /// <returns>A negative value on error or 0 for successful</returns>
        public int ReadBrainStreamingConfiguration(
            out bool bIsEnabled,
            out int i32IntervalMs,
            out int i32UdpPortDestination,
            out string[] saryIpAddresses,
            out uint u32JalvinixMMPAddress,
            out int i32LengthOfStream)
        {

            int i32Status = -1;
            bIsEnabled = false;
            i32IntervalMs = 0;
            i32UdpPortDestination = 0;
            saryIpAddresses = null;
            u32JalvinixMMPAddress = 0;
            i32LengthOfStream = 0;
            int i32Index = 0;

            lock (objLock)
            {
                if (!bIsOpen)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                    return i32Status;
                }


                // The whole streaming area is read in one request, and the fields are then taken
                // from byaryRx at fixed offsets.
                i32Status = BlockReadRequest(JalvinixMMP.i64cMMPStreamingAddress, JalvinixMMP.i32cStreamingMMPAddressLength, false);
                if (i32Status < 0)
                    return i32Status;




                {
                    i32Index = 0;
                    // Layout in 4-byte big-endian fields: address, stream length, enable,
                    // interval, UDP port, client count, then 8 IPv4 addresses and a 4-byte spare.
                    u32JalvinixMMPAddress = (uint)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, i32Index));
                    i32Index += 4;
                    i32LengthOfStream = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, i32Index));
                    i32Index += 4;
                    // The enable flag only needs a zero or non-zero test, and byte order does not
                    // change that result, so no conversion is done here.
                    bIsEnabled = (BitConverter.ToInt32(byaryRx, i32Index) != 0) ? true : false;
                    i32Index += 4;
                    i32IntervalMs = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, i32Index));
                    i32Index += 4;
                    i32UdpPortDestination = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, i32Index));
                    i32Index += 4;
                    i32Index += 4; // skip the client count area.

                    // The controller always reports 8 destination slots, so exactly 8 strings are
                    // returned, including any slots that are unused.
                    saryIpAddresses = new string[8];

                    for (int i32IpAddresLoopCounter = 0; i32IpAddresLoopCounter < saryIpAddresses.Length; i32IpAddresLoopCounter++)
                    {
                        saryIpAddresses[i32IpAddresLoopCounter] = byaryRx[i32Index].ToString() + "." +
                            byaryRx[i32Index + 1].ToString() + "." +
                            byaryRx[i32Index + 2].ToString() + "." +
                            byaryRx[i32Index + 3].ToString();
                        i32Index += 4;
                    }

                    // This offset is advanced only to mirror the layout. Nothing is read after the
                    // spare field.
                    i32Index += 4; // skip 4 byte spare


                }


            }

            return i32Status;

        }




        /// <summary>
        /// Read all 64 bits of the bit scratchpad from the controller and return them in a 64-bit unsigned integer .
        /// </summary>
        /// <param name="u64ScratchpadBitmask">[out] Returned all 64 bit scratchpad states.</param>
        /// <returns>A negative value on error or 0 for successful</returns>
        public int ScratchpadBitsRead(out ulong u64ScratchpadBitmask)
        {

            int i32Status = -1;
            u64ScratchpadBitmask = 0;


            lock (objLock)
            {

                if (!bIsOpen)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                    return i32Status;
                }



                // The 64 scratchpad bits arrive as 8 bytes. Passing true asks BlockReadRequest for
                // the cached path, which is why the write methods invalidate this entry.
                i32Status = BlockReadRequest(i64cMMPScratchpadBitsRead, 8, true);
                if (0 != i32Status)
                    return i32Status;

                // extract data value from the packet
                u64ScratchpadBitmask = (ulong)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt64(this.byaryRx, 0));



            }
            return i32Status;
        }



        /// <summary>
        /// Reads the bit scratchpad from the controller starting at a specified array index (i32StartIndex) and copies it to the specified Boolean array. 
        /// </summary>
        /// <param name="baryScratchpad">The Boolean array to which the entire scratchpad will be copied.</param>
        /// <param name="i32StartIndex">The array index at which the copying begins.</param>
        /// <returns>A negative value on error or 0 for successful.</returns>
        public int ScratchpadBitsRead(bool[] baryScratchpad, int i32StartIndex)
        {

            int i32Status = -1;


            lock (objLock)
            {

                if (!bIsOpen)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                    return i32Status;
                }


                // make sure length of the Boolean array is at least i32StartIndex + 64
                if (baryScratchpad.Length < (i32StartIndex + 64))
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "ReadScratchpadBits(Boolean[]), Array baryScratchpad is not Int64 enough, expected " + (i32StartIndex + 64).ToString() + " elements but parameter only " + baryScratchpad.Length.ToString() + " elements long.";
                    LogErrorInformation();
                    return i32Status;
                }




                ulong u64Data; // value read from controller
                // The nested call takes objLock again on the same thread. Monitor locks are
                // reentrant, so this does not deadlock.
                i32Status = ScratchpadBitsRead(out u64Data);
                if (i32Status < 0)
                    return i32Status;

                for (int i = 0; i < 64; i++)
                {
                    // Element i32StartIndex + i receives scratchpad bit i. For example, with a
                    // start of 10, bit 0 lands at index 10.
                    baryScratchpad[i + i32StartIndex] = (0 != (u64Data & (1UL << i)));
                }
            }
            return i32Status;
        }




        /// <summary>
        /// Reads a single bit with the given index from the bit scratchpad on the controller.
        /// </summary>
        /// <param name="bState">[out] Reference Boolean to hold the state that was read from the controller. </param>
        /// <param name="i32Index">The zero-based index value of the bit being read.</param>
        /// <returns>A negative value on error or 0 for successful.</returns>
        public int ScratchpadBitRead(out bool bState, int i32Index)
        {

            int i32Status = -1;
            bState = false;

            lock (objLock)
            {

                if (!bIsOpen)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                    return i32Status;
                }
                // range check the index value provided to this class
                if (i32Index < 0 || i32Index >= 64)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "ReadScratchpadBit() the index provided is out of range. i32Index = " + i32Index.ToString();
                    LogErrorInformation();
                    return i32Status;
                }


                ulong u64Data; // value read from controller
                i32Status = ScratchpadBitsRead(out u64Data);
                if (i32Status < 0)
                    return i32Status;

                // The whole 64-bit word is read and the one bit is masked out, so reading a single
                // bit costs the same request as reading all 64.
                bState = (0 != (u64Data & (1UL << i32Index)));

                i32Index++;
            }

            return i32Status;

        }




        /// <summary>
        /// This method writes to the entire bit scratchpad using a total of two binary values to define the data written. The first 64-bit value expresses which bits are to be turned ON and the second 64-bit value expresses which bits are to be turned OFF. To leave a bit as it is currently, set that bit to zero in both the OnMask and OffMask values. 
        /// </summary>
        /// <param name="u64OnMask">A 64-bit value in which each bit describes a corresponding bit in the JalvinixMMP bit-scratchpad that will be set “ON”. Set to 0 to leave all ON bits as-is.</param>
        /// <param name="u64OffMask">A 64-bit value in which each bit describes a corresponding bit in the JalvinixMMP bit-scratchpad that will be set “OFF”. Set to 0 to leave all OFF bits as-is.</param>
        /// <returns>A negative value on error or 0 for successful.</returns>
        public int ScratchpadBitsWrite(ulong u64OnMask, ulong u64OffMask)
        {

            int i32Status = -1;


            lock (objLock)
            {

                if (!bIsOpen)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                    return i32Status;
                }


                // prep the request payload
                byte[] byaryData = new byte[16];

                // convert the on mask to binary 
                System.Array.Copy(
                    System.BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder((Int64)u64OnMask)),
                    0,
                    byaryData,
                    0,
                    8);
                // convert the off mask to binary 
                System.Array.Copy(
                    System.BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder((Int64)u64OffMask)),
                    0,
                    byaryData,
                    8,
                    8);


                // format MMP packet and send it
                i32Status = BlockWriteRequest(i64cMMPScratchpadBitsWrite, byaryData, 0, 16);

                // The read cache holds the last 8-byte bit read. Dropping it after a successful
                // write makes the next ScratchpadBitsRead go to the controller.
                if (i32Status >= 0)
                {
                    // invalidate the matching Read, since we just wrote to it and now the value used to be stale
                    InvalidateCacheEntry(i64cMMPScratchpadBitsRead, 8);
                }
            }
            return i32Status;
        }




        /// <summary>
        /// This method writes from a Boolean array, up to 64 new scratchpad bit values in a single request using two Boolean arrays to represent the data written. The starting index in the arrays is also specified so that the state of the scratchpad never has to be copied from the controller (there by reducing network traffic). Simply create two arrays and load them with data then specify which bit index to start copying from the arrays to the controller via the i32StartIndex parameter.
        /// </summary>
        /// <param name="baryOnStates">Pre-loaded Boolean array which contains at least 64 states that will be set “ON” in the controller scratchpad.</param>
        /// <param name="baryOffStates">Pre-loaded Boolean array which contains at least 64 states that will be set “OFF” in the controller scratchpad.</param>
        /// <param name="i32StartIndex">The array index at which the copying begins.</param>
        /// <returns>A negative value on error or 0 for successful.</returns>
        public int ScratchpadBitsWrite(bool[] baryOnStates, bool[] baryOffStates, int i32StartIndex)
        {

            int i32Status = -1;


            lock (objLock)
            {

                if (!bIsOpen)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                    return i32Status;
                }



                // make sure length of the on Boolean array is at least i32StartIndex + 64
                if (baryOnStates.Length < (i32StartIndex + 64))
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Array baryOnStates is not Int64 enough, expected " + (i32StartIndex + 64).ToString() + " elements but parameter only " + baryOnStates.Length.ToString() + " elements long.";
                    LogErrorInformation();
                    return i32Status;
                }


                // make sure length of the off Boolean array is at least i32StartIndex + 64
                if (baryOffStates.Length < (i32StartIndex + 64))
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Array baryOffStates is not Int64 enough, expected " + (i32StartIndex + 64).ToString() + " elements but parameter only " + baryOffStates.Length.ToString() + " elements long.";
                    LogErrorInformation();
                    return i32Status;
                }



                // convert the boolean arrays into a 64 bit on/off states for all 64 bits.
                ulong u64On = 0;
                ulong u64Off = 0;
                for (int i = 0; i < 64; i++)
                {
                    if (baryOnStates[i + i32StartIndex])
                    {
                        u64On |= (1UL << i);
                    }

                    if (baryOffStates[i + i32StartIndex])
                    {
                        u64Off |= (1UL << i);
                    }

                }


                // The work is handed to the mask overload, so the write and the cache invalidation
                // happen in one place. The reentrant lock allows the nested call.
                i32Status = ScratchpadBitsWrite(u64On, u64Off);




            }

            return i32Status;
        }




        /// <summary>
        /// Writes a single bit with the given index from the bit scratchpad on the controller.
        /// </summary>
        /// <param name="bState">The state of the bit being written.</param>
        /// <param name="i32Index">The zero-based index value of the bit being written.</param>
        /// <returns>A negative value on error or 0 for successful.</returns>
        public int ScratchpadBitWrite(bool bState, int i32Index)
        {

            int i32Status = -1;


            lock (objLock)
            {

                if (!bIsOpen)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                    return i32Status;
                }



                // range check the index value provided to this class
                if (i32Index < 0 || i32Index >= 64)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "ReadScratchpadBit() the index provided is out of range. i32Index = " + i32Index.ToString();
                    LogErrorInformation();
                    return i32Status;
                }



                // set/reset the target bit, leave all the other bits alone.
                ulong u64On = 0;
                ulong u64Off = 0;
                if (bState) u64On = (1UL << i32Index);
                else u64Off = (1UL << i32Index);


                i32Status = ScratchpadBitsWrite(u64On, u64Off);

            }

            return i32Status;

        }




        /// <summary>
        /// Returns the total number of 32-bit floating point scratchpad elements on the controller. 
        /// </summary>
        /// <returns>The element count.</returns>
        public int ScratchPadF32NumberofElements()
        {

            // These element counts match the bounds the read and write methods check: 10240
            // floats, 10240 32-bit integers, 1024 64-bit integers and 64 strings.
            return 10240;

        }




        /// <summary>
        /// This method is capable of reading multiple sequential elements from the JalvinixMMP floating-point (f32) scratchpad into a Single array. 
        /// </summary>
        /// <param name="fary">Array to which the data read from the controller is copied.</param>
        /// <param name="i32StartFaryIndex">Array index at which the copying begins.</param>
        /// <param name="i32Length">The total number of f32 elements to read from the controller.</param>
        /// <param name="i32StartScratchpadStartIndex">The scratchpad index at which the reading starts.</param>
        /// <returns>A negative value on error or 0 for successful.</returns>
        public int ScratchpadFloatRead(
            float[] fary,           // array to copy the data read from the contoller to
            int i32StartFaryIndex,  // starting index to copy the data to.
            int i32Length,          // total number of scratchpad elements to read from the controller.
            int i32StartScratchpadStartIndex      // starting scratchpad element to read from.
           )
        {


            int i32Status = -1;


            lock (objLock)
            {
                if (!bIsOpen)
                {
                    bCommFault = true;
                    bProtocolFault = false;
                    bArgumentFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                    return i32Status;
                }


                // make sure requested length does not exceed length of data table float scratchpad available in controller.
                if (i32StartScratchpadStartIndex > 10239 || (i32StartScratchpadStartIndex + i32Length) > 10240)
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "array index and/or the length is out of bounds (10240 elements in the float scratchpad, indices 0-10239). i32StartFaryIndex = " + i32StartFaryIndex.ToString() + " i32Length = " + i32Length.ToString();
                    LogErrorInformation();
                    return i32Status;
                }



                // make sure requested length does not exceed length of table being copied to
                if ((i32StartFaryIndex + i32Length) > fary.Length)
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Data table is too short. fary.Length = " + fary.Length.ToString() + " requested length of table = " + (i32StartFaryIndex + i32Length).ToString();
                    LogErrorInformation();
                    return i32Status;
                }

                int i32ElementByteCountF32 = 4;    // a Single/float is 32 bits.
                // Reads are always full 1024-byte blocks of 256 floats, aligned down from the
                // start. For example, a start of 300 reads from element 256 and skips 44 elements.
                int i32BlockLength = 1024;         // in bytes
                int i32BlockElementLength = 1024 / i32ElementByteCountF32;     // in elements


                // determine the byte offset addresses of the blocks to read from the controller.
                long i64TargetElementIndex = (long)(i32BlockElementLength * (i32StartScratchpadStartIndex / i32BlockElementLength));

                long i64TargetAddress = 0;

                // create a temporary data buffer and data container to prepare for reading from the controller.
                float[] fBuffer = new float[i32Length];

                int i32OutPutIndex = 0;  // that is with the Single[] array
                int i32InPutOffset = 0;
                bool bFirstBlock = (i64TargetElementIndex != i32StartScratchpadStartIndex);
                // A request of zero length never enters the loop, so no request is sent and -1 is
                // returned.
                while (i64TargetElementIndex < (i32StartScratchpadStartIndex + i32Length))
                {


                    // Elements 0 to 1023 live in the first area, and 1024 and above in the second
                    // area, counted from zero. For example, element 1030 is byte 24 of area 1.
                    if (i64TargetElementIndex < 1024)
                        i64TargetAddress = JalvinixMMP.i64cMMPF32Scratchpad0 + ((int)i64TargetElementIndex * i32ElementByteCountF32);
                    else
                        i64TargetAddress = JalvinixMMP.i64cMMPF32Scratchpad1 + (((int)i64TargetElementIndex - 1024) * i32ElementByteCountF32);


                    // If a later block fails, the method returns early, and fary is left untouched
                    // because the copy happens only at the end.
                    i32Status = BlockReadRequest(i64TargetAddress, i32BlockLength, true);
                    if (0 != i32Status) return i32Status;

                    // if we are reading a block including the desired i32StartIndex then
                    // we need to skip past stuff at the beginning by shifting the input
                    // port.

                    if (bFirstBlock)
                    {
                        // Only the first block can start mid-block. The skip is 4 bytes per
                        // element between the aligned start and the requested start.
                        i32InPutOffset = i32ElementByteCountF32 * (i32StartScratchpadStartIndex - (int)i64TargetElementIndex);
                        bFirstBlock = false;
                    }
                    else
                    {
                        i32InPutOffset = 0;
                    }

                    // extract elements and copy to data container.
                    do
                    {
                        // Each value is read as a big-endian 32-bit pattern, swapped to host
                        // order, and reinterpreted as a float without any numeric conversion, so
                        // the bits are preserved exactly.
                        fBuffer[i32OutPutIndex] = BitConverter.ToSingle(BitConverter.GetBytes(System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, i32InPutOffset))), 0);
                        i32InPutOffset += i32ElementByteCountF32;
                        i32OutPutIndex++;
                    }
                    while ((i32InPutOffset < i32BlockLength) && (i32OutPutIndex < fBuffer.Length));



                    i64TargetElementIndex += i32BlockElementLength;
                }




                // Results are staged in fBuffer and copied in one step, so fary changes only if
                // every block read succeeded.
                System.Array.Copy(
                    fBuffer,        // source array to copy from
                    0,              // starting index to copy from the source buffer
                    fary,           // target array to copy to
                    i32StartFaryIndex,       // start index in target buffer
                    fBuffer.Length);   // number of elements to copy from source buffer to the target buffer.

            }
            return i32Status;
        }




        /// <summary>
        /// This method writes multiple sequential elements into the JalvinixMMP floating-point(f32) scratchpad from a Single array. 
        /// </summary>
        /// <param name="fary">The Single array from which the copying begins.</param>
        /// <param name="i32StartFaryIndex">The array index at which the copying begins.</param>
        /// <param name="i32Length">The total number of elements to write to the controller.</param>
        /// <param name="i32StartScratchpadStartIndex">The scratchpad index at which writing to controller starts.</param>
        /// <returns>A negative value on error or 0 for successful.</returns>
        public int ScratchpadFloatWrite(
            float[] fary,           // array to copy from
            int i32StartFaryIndex,  // starting array index to copy from.
            int i32Length,          // total number of scratchpad elements to write to the controller.
            int i32StartScratchpadStartIndex      // starting scratchpad element to write to.
           )
        {


            int i32Status = -1;


            lock (objLock)
            {
                if (!bIsOpen)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                    return i32Status;
                }


                // make sure requested length does not exceed length of data table float scratchpad available in controller.
                if (i32StartScratchpadStartIndex > 10239 || (i32StartScratchpadStartIndex + i32Length) > 10240)
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "array index and/or the length is out of bounds (10240 elements in the float scratchpad, indices 0-10239). i32StartFaryIndex = " + i32StartFaryIndex.ToString() + " i32Length = " + i32Length.ToString();
                    LogErrorInformation();
                    return i32Status;
                }



                // make sure requested length does not exceed length of array being copied from
                if ((i32StartFaryIndex + i32Length) > fary.Length)
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Data table is too short. fary.Length = " + fary.Length.ToString() + " requested length of table = " + (i32StartFaryIndex + i32Length).ToString();
                    LogErrorInformation();
                    return i32Status;
                }



                int i32ElementByteCountF32 = 4;    // a Single/float is 32 bits.

                int i32BlockLength = 1024;         // in bytes
                int i32BlockElementLength = 1024 / i32ElementByteCountF32;     // in elements



                int i32TargetElementIndex = i32StartScratchpadStartIndex;        // the scratchpad index to write to on the controller.
                int i32NumElementsToWrite = 0;                                   // number of elements to write to controller.
                long i64TargetAddress = 0;                                     // MMP starting address on controller scratchpad to write the data to.


                // create a temporary data buffer to prepare for writing to the controller.
                int i32Remaining = i32Length;
                byte[] byaryBlock = new byte[i32BlockLength];
                int i32PosFAry = i32StartFaryIndex;      // position index for Single array to write float to controller.


                // iterate through all the elements to be written to the controller.
                do
                {

                    // determine correct mmp target address and how many elements to write to the controller.
                    if (i32TargetElementIndex < 1024)
                    {
                        if ((i32TargetElementIndex + i32Remaining) > 1024)
                        {
                            int i32ElementsRemainingAtPresentElementIndex = 1024 - i32TargetElementIndex;
                            if (i32ElementsRemainingAtPresentElementIndex > i32BlockElementLength)
                            {
                                i32NumElementsToWrite = i32BlockElementLength;
                            }
                            else
                            {
                                i32NumElementsToWrite = i32ElementsRemainingAtPresentElementIndex;
                            }
                        }
                        else
                        {
                            i32NumElementsToWrite = Math.Min(i32BlockElementLength, i32Remaining);
                        }
                        // The address is a byte offset of 4 bytes per element from the area base.
                        // In area 1, the element index is first rebased by subtracting 1024.
                        i64TargetAddress = JalvinixMMP.i64cMMPF32Scratchpad0 + (i32TargetElementIndex * i32ElementByteCountF32);

                    }
                    else
                    {
                        i32NumElementsToWrite = Math.Min(i32BlockElementLength, i32Remaining);
                        i64TargetAddress = JalvinixMMP.i64cMMPF32Scratchpad1 + (i32TargetElementIndex - 1024) * i32ElementByteCountF32;
                    }



                    int i32PosByaryBlock = 0;        // position index for binary array to copy the bytes to before sending it over.
                    byte[] byaryCurrentElement = new byte[i32ElementByteCountF32];

                    for (int i32CreatePacketLoopIndex = 0; i32CreatePacketLoopIndex < i32NumElementsToWrite; i32CreatePacketLoopIndex++)
                    {
                        // The float's raw bits are taken as an int and then byte-swapped to
                        // big-endian, which is the reverse of the read path.
                        byaryCurrentElement = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(BitConverter.ToInt32(BitConverter.GetBytes(fary[i32PosFAry]), 0)));
                        System.Array.Copy(byaryCurrentElement, 0, byaryBlock, i32PosByaryBlock, byaryCurrentElement.Length);
                        i32PosByaryBlock += i32ElementByteCountF32;
                        i32PosFAry++;
                    }



                    // Only the bytes filled in this pass are sent. byaryBlock is reused, so any
                    // bytes past that count are not written.
                    i32Status = BlockWriteRequest(i64TargetAddress, byaryBlock, 0, i32NumElementsToWrite * i32ElementByteCountF32);

                    // A failed chunk returns at once. Chunks already written stay on the
                    // controller, so a failed call can leave a partial update.
                    if (i32Status < 0) return i32Status;


                    i32Remaining -= i32NumElementsToWrite;
                    i32TargetElementIndex += i32NumElementsToWrite;

                }
                while (i32Remaining > 0);

            }
            return i32Status;
        }




        /// <summary>
        /// Returns the total number of 32-bit scratchpad elements on the controller.
        /// </summary>
        /// <returns>The element count.</returns>
        public int ScratchPadI32NumberofElements()
        {

            return 10240;

        }




        /// <summary>
        /// Reads multiple sequential elements from the JalvinixMMP integer scratchpad into an int[] array.
        /// </summary>
        /// <param name="i32ary">Array to which the data read from the controller is copied.</param>
        /// <param name="i32StartIaryIndex">Array index at which the copying begins.</param>
        /// <param name="i32Length">The total number of elements to be read from the controller.</param>
        /// <param name="i32StartScratchpadStartIndex">The scratchpad index at which the reading starts.</param>
        /// <returns>A negative value on error or 0 for successful.</returns>
        public int ScratchpadI32Read(
            int[] i32ary,           // array to copy the data read from the contoller to
            int i32StartIaryIndex,  // starting index to copy the data to
            int i32Length,          // total number of scratchpad elements to read from the controller.
            int i32StartScratchpadStartIndex      // starting scratchpad element to read from.
           )
        {



            int i32Status = -1;


            lock (objLock)
            {
                if (!bIsOpen)
                {
                    bArgumentFault = false;
                    bProtocolFault = false;
                    bCommFault = true;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                    return i32Status;
                }


                // make sure requested length does not exceed length of integer scratchpad available in controller.
                if (i32StartScratchpadStartIndex > 10239 || (i32StartScratchpadStartIndex + i32Length) > 10240)
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "array index and/or the length is out of bounds (10240 elements in the i32 scratchpad, indices 0-10239). i32StartIaryIndex = " + i32StartIaryIndex.ToString() + " i32Length = " + i32Length.ToString();
                    LogErrorInformation();
                    return i32Status;
                }



                // make sure requested length does not exceed length of table being copied to
                if ((i32StartIaryIndex + i32Length) > i32ary.Length)
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Data table is too short. i32ary.Length = " + i32ary.Length.ToString() + " requested length of table = " + (i32StartIaryIndex + i32Length).ToString();
                    LogErrorInformation();
                    return i32Status;
                }



                // Integer reads mirror the float read: 256-element aligned blocks of 1024 bytes,
                // split between two areas at element 1024.
                int i32BlockElementLength = 256;     // 1024 byte block / 4 bytes per element = 256



                // determine the byte offset addresses of the blocks to read from the controller.
                long i64TargetElementIndex = (long)(i32BlockElementLength * (i32StartScratchpadStartIndex / i32BlockElementLength));
                long i64TargetAddress = 0;

                // create a temporary data buffer and data container to prepare for reading from the controller.
                int[] i32Buffer = new int[i32Length];

                int i32OutPutIndex = 0;  // that is with the int[] array
                int i32InPutOffset = 0;
                bool bFirstBlock = (i64TargetElementIndex != i32StartScratchpadStartIndex);
                while (i64TargetElementIndex < (i32StartScratchpadStartIndex + i32Length))
                {


                    if (i64TargetElementIndex < 1024)
                        i64TargetAddress = JalvinixMMP.i64cMMPI32Scratchpad0 + (i64TargetElementIndex * 4);
                    else
                        i64TargetAddress = JalvinixMMP.i64cMMPI32Scratchpad1 + ((i64TargetElementIndex - 1024) * 4);



                    // The read is always a full 1024 bytes. The aligned ranges end at a multiple
                    // of 256 and the area holds 10240 elements, so reads stay within the
                    // scratchpad.
                    i32Status = BlockReadRequest(i64TargetAddress, 1024, true);
                    if (0 != i32Status) return i32Status;



                    // if we are reading a block including the desired i32StartIndex then
                    // we need to skip past stuff at the beginning by shifting the input
                    // port.
                    if (bFirstBlock)
                    {
                        i32InPutOffset = 4 * (i32StartScratchpadStartIndex - (int)i64TargetElementIndex);
                        bFirstBlock = false;
                    }
                    else
                    {
                        i32InPutOffset = 0;
                    }

                    // extract elements and copy to data container.
                    do
                    {
                        // Each element is converted from big-endian to host order.
                        i32Buffer[i32OutPutIndex] = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, i32InPutOffset));
                        i32InPutOffset += 4;
                        i32OutPutIndex++;
                    }
                    while ((i32InPutOffset < 1024) && (i32OutPutIndex < i32Buffer.Length));



                    i64TargetElementIndex += i32BlockElementLength;
                }




                // The destination is written only after all blocks are read, so a mid-way failure
                // leaves i32ary unchanged.
                System.Array.Copy(
                    i32Buffer,        // source array to copy from
                    0,              // starting index to copy from the source buffer
                    i32ary,           // target array to copy to
                    i32StartIaryIndex,       // start index in target buffer
                    i32Buffer.Length);   // number of elements to copy from source buffer to the target buffer.


            }
            return i32Status;
        }




        /// <summary>
        /// Writes multiple sequential elements into the JalvinixMMP integer scratchpad from an int[] array.
        /// </summary>
        /// <param name="i32ary">Array from which the data is copied to the controller.</param>
        /// <param name="i32StartIaryIndex">The array index at which the copying starts.</param>
        /// <param name="i32Length">The total number of elements to write to the controller.</param>
        /// <param name="i32StartScratchpadStartIndex">The scratchpad index at which the writing to controller starts.</param>
        /// <returns>A negative value on error or 0 for successful.</returns>
        public int ScratchpadI32Write(
            int[] i32ary,           // array to copy from
            int i32StartIaryIndex,  // starting index to copy from
            int i32Length,          // total number of array elements to write to the controller.
            int i32StartScratchpadStartIndex      // starting scratchpad element to write to.
           )
        {


            int i32Status = -1;


            lock (objLock)
            {
                if (!bIsOpen)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                    return i32Status;
                }


                // make sure requested length does not exceed length of i32 scratchpad available in controller.
                if (i32StartScratchpadStartIndex > 10239 || (i32StartScratchpadStartIndex + i32Length) > 10240)
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "array index and/or the length is out of bounds (10240 elements in the i32 scratchpad, indices 0-10239). i32StartIaryIndex = " + i32StartIaryIndex.ToString() + " i32Length = " + i32Length.ToString();
                    LogErrorInformation();
                    return i32Status;
                }



                // make sure requested length does not exceed length of array being copied from
                if ((i32StartIaryIndex + i32Length) > i32ary.Length)
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Data table is too short. i32ary.Length = " + i32ary.Length.ToString() + " requested length of table = " + (i32StartIaryIndex + i32Length).ToString();
                    LogErrorInformation();
                    return i32Status;
                }



                int i32NumElementsToWrite = 0;         // number of elements to write to controller.
                long i64TargetAddress = 0;        // MMP starting address on controller scratchpad to write the data to.



                int i32TargetElementIndex = i32StartScratchpadStartIndex;       // the element index to write to on the controller.
                int i32Remaining = i32Length;
                byte[] byaryBlock = new byte[1024];
                int i32PosIAry = i32StartIaryIndex;      // array element index to retrieve from the buffer and write to controller.



                do
                {



                    // determine correct mmp target address and how many elements to write to the controller.
                    if (i32TargetElementIndex < 1024)
                    {
                        // This caps the chunk at the end of area 0, so one request never crosses
                        // into area 1. It follows the same rule as the float write.
                        if ((i32TargetElementIndex + i32Remaining) > 1024)
                        {
                            int i32ElementsRemainingAtPresentElementIndex = 1024 - i32TargetElementIndex;
                            if (i32ElementsRemainingAtPresentElementIndex > 256)
                            {
                                i32NumElementsToWrite = 256;
                            }
                            else
                            {
                                i32NumElementsToWrite = i32ElementsRemainingAtPresentElementIndex;
                            }
                        }
                        else
                        {
                            i32NumElementsToWrite = Math.Min(256, i32Remaining);
                        }
                        // The multiply is done in int before widening to long. With indices below
                        // 1024, the product stays well within range.
                        i64TargetAddress = JalvinixMMP.i64cMMPI32Scratchpad0 + (long)(i32TargetElementIndex * 4);

                    }
                    else
                    {
                        i32NumElementsToWrite = Math.Min(256, i32Remaining);
                        i64TargetAddress = JalvinixMMP.i64cMMPI32Scratchpad1 + ((long)(i32TargetElementIndex - 1024) * 4);
                    }




                    int i32PosByaryBlock = 0;        // position index for binary array to copy the bytes to before sending it over.
                    byte[] byaryCurrentElement = new byte[4];

                    for (int i32CreatePacketLoopIndex = 0; i32CreatePacketLoopIndex < i32NumElementsToWrite; i32CreatePacketLoopIndex++)
                    {

                        byaryCurrentElement = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(i32ary[i32PosIAry]));
                        System.Array.Copy(byaryCurrentElement, 0, byaryBlock, i32PosByaryBlock, byaryCurrentElement.Length);
                        i32PosByaryBlock += 4;
                        i32PosIAry++;
                    }



                    // Only the bytes for this chunk are sent, 4 per element.
                    i32Status = BlockWriteRequest(i64TargetAddress, byaryBlock, 0, i32NumElementsToWrite * 4);

                    // Earlier chunks remain written when a later one fails.
                    if (i32Status < 0) return i32Status;


                    i32Remaining -= i32NumElementsToWrite;
                    i32TargetElementIndex += i32NumElementsToWrite;

                }
                while (i32Remaining > 0);


            }
            return i32Status;
        }




        /// <summary>
        /// Returns the total number of 64-bit scratchpad elements on the controller. 
        /// </summary>
        /// <returns>The element count.</returns>
        public int ScratchPadI64NumberofElements()
        {

            return 1024;

        }




        /// <summary>
        /// This method is capable of reading multiple sequential elements from the JalvinixMMP integer (i64) scratchpad into an Int64[] array. 
        /// </summary>
        /// <param name="i64ary">Array to which the data read from the controller is copied.</param>
        /// <param name="i32StartIaryIndex">Array index at which the copying begins.</param>
        /// <param name="i32Length">The total number of i64 elements to be read from the controller.</param>
        /// <param name="i32StartScratchpadStartIndex">The scratchpad index at which the reading starts.</param>
        /// <returns>A negative value on error or 0 for successful.</returns>
        public int ScratchpadI64Read(
            Int64[] i64ary,              // array to copy the data read from the contoller to
            int i32StartIaryIndex,  // starting index to copy the data to.
            int i32Length,          // total number of scratchpad elements to read from the controller.
            int i32StartScratchpadStartIndex      // starting scratchpad element to read from.
           )
        {


            int i32Status = -1;


            lock (objLock)
            {
                if (!bIsOpen)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                    return i32Status;
                }


                // make sure requested length does not exceed length of i64 scratchpad available in controller.
                if (i32StartScratchpadStartIndex > 1023 || (i32StartScratchpadStartIndex + i32Length) > 1024)
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "array index and/or the length is out of bounds (1024 elements in the i64 scratchpad, indices 0-1023). i32StartIaryIndex = " + i32StartIaryIndex.ToString() + " i32Length = " + i32Length.ToString();
                    LogErrorInformation();
                    return i32Status;
                }



                // make sure requested length does not exceed length of table being copied to
                if ((i32StartIaryIndex + i32Length) > i64ary.Length)
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Data table is too short. i64ary.Length = " + i64ary.Length.ToString() + " requested length of table = " + (i32StartIaryIndex + i32Length).ToString();
                    LogErrorInformation();
                    return i32Status;
                }



                int i32ElementByteCountI64 = 8;    // a Int64/int64 is 64 bits.
                int i32BlockLength = 1024;         // in bytes
                // With 8 bytes per element, a 1024-byte block holds 128 elements. Starts align
                // down to a multiple of 128; for example, a start of 200 reads from 128 and skips
                // 72 elements, which is 576 bytes.
                int i32BlockElementLength = 1024 / 8;     // in elements = 128



                // determine the byte offset addresses of the blocks to read from the controller.
                Int64 i64TargetElementIndex = (Int64)(i32BlockElementLength * (i32StartScratchpadStartIndex / i32BlockElementLength));

                Int64 i64TargetAddress = 0;

                // create a temporary data buffer and data container to prepare for reading from the controller.
                Int64[] i64Buffer = new Int64[i32Length];

                int i32OutPutIndex = 0;  // that is with the Int64[] array
                int i32InPutOffset = 0;
                bool bFirstBlock = (i64TargetElementIndex != i32StartScratchpadStartIndex);
                while (i64TargetElementIndex < (i32StartScratchpadStartIndex + i32Length))
                {

                    // The maximum aligned start is 896, which reads elements 896 to 1023, the
                    // exact end of the area.
                    i64TargetAddress = JalvinixMMP.i64cMMPI64Scratchpad0 + (i64TargetElementIndex * 8);

                    i32Status = BlockReadRequest(i64TargetAddress, i32BlockLength, true);
                    if (0 != i32Status) return i32Status;

                    // if we are reading a block including the desired i32StartIndex then
                    // we need to skip past stuff at the beginning by shifting the input
                    // port.

                    if (bFirstBlock)
                    {
                        i32InPutOffset = i32ElementByteCountI64 * (i32StartScratchpadStartIndex - (int)i64TargetElementIndex);
                        bFirstBlock = false;
                    }
                    else
                    {
                        i32InPutOffset = 0;
                    }

                    // extract elements and copy to data container.
                    do
                    {
                        // Each element is a big-endian 64-bit value converted to host order.
                        i64Buffer[i32OutPutIndex] = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt64(byaryRx, i32InPutOffset));
                        i32InPutOffset += i32ElementByteCountI64;
                        i32OutPutIndex++;
                    }
                    while ((i32InPutOffset < i32BlockLength) && (i32OutPutIndex < i64Buffer.Length));



                    i64TargetElementIndex += i32BlockElementLength;
                }




                // Results are copied only after every block succeeds.
                System.Array.Copy(
                    i64Buffer,        // source array to copy from
                    0,              // starting index to copy from the source buffer
                    i64ary,           // target array to copy to
                    i32StartIaryIndex,       // start index in target buffer
                    i64Buffer.Length);   // number of elements to copy from source buffer to the target buffer.

            }
            return i32Status;
        }




        /// <summary>
        /// This method is capable of writing multiple sequential elements into the JalvinixMMP integer scratchpad from an Int64[] array. 
        /// </summary>
        /// <param name="i64ary">The Int64[] array from which the copying begins.</param>
        /// <param name="i32StartIaryIndex">The array index at which the copying begins.</param>
        /// <param name="i32Length">The total number of elements to write to the controller.</param>
        /// <param name="i32StartScratchpadStartIndex">The scratchpad index at which the writing to controller starts.</param>
        /// <returns>A negative value on error or 0 for successful.</returns>
        public int ScratchpadI64Write(
            Int64[] i64ary,          // array to copy from
            int i32StartIaryIndex,  // starting index to copy from.
            int i32Length,          // total number of array elements to write to the controller.
            int i32StartScratchpadStartIndex      // starting scratchpad element to write to.
           )
        {


            int i32Status = -1;


            lock (objLock)
            {
                if (!bIsOpen)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                    return i32Status;
                }

                // make sure requested length does not exceed length of i64 scratchpad available in controller.
                if (i32StartScratchpadStartIndex > 1023 || (i32StartScratchpadStartIndex + i32Length) > 1024)
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "array index and/or the length is out of bounds (1024 elements in the i64 scratchpad, indices 0-1023). i32StartIaryIndex = " + i32StartIaryIndex.ToString() + " i32Length = " + i32Length.ToString();
                    LogErrorInformation();
                    return i32Status;
                }



                // make sure requested length does not exceed length of array being copied from
                if ((i32StartIaryIndex + i32Length) > i64ary.Length)
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Data table is too short. i64ary.Length = " + i64ary.Length.ToString() + " requested length of table = " + (i32StartIaryIndex + i32Length).ToString();
                    LogErrorInformation();
                    return i32Status;
                }



                int i32ElementByteCountI64 = 8;    // a Int64/int64 is 64 bits.

                int i32BlockLength = 1024;         // in bytes
                int i32BlockElementLength = 1024 / i32ElementByteCountI64;     // in elements


                int i32TargetElementIndex = i32StartScratchpadStartIndex;       // the scratchpad index to write to on the controller.
                int i32NumElementsToWrite = 0; // number of elements to write to controller.
                Int64 i64TargetAddress = 0;    // MMP starting address on controller scratchpad to write the data to.


                // create a temporary data buffer to prepare for writing to the controller.
                int i32Remaining = i32Length;
                byte[] byaryBlock = new byte[i32BlockLength];
                int i32PosI64Ary = i32StartIaryIndex;      // position index for Int64 array to write int64 to controller.


                // iterate through all the elements to be written to the controller.
                do
                {


                    // Writes are chunked at 128 elements, which is 1024 bytes, matching the block
                    // size used for reads.
                    i32NumElementsToWrite = Math.Min(i32BlockElementLength, i32Remaining);    // number of elements to write to controller in each loop iteration
                    i64TargetAddress = JalvinixMMP.i64cMMPI64Scratchpad0 + (long)(i32TargetElementIndex * i32ElementByteCountI64);


                    int i32PosByaryBlock = 0;        // position index for binary array to copy the bytes to before sending it over.
                    byte[] byaryCurrentElement = new byte[i32ElementByteCountI64];

                    // convert the int64 to byte array 
                    for (int i32CreatePacketLoopIndex = 0; i32CreatePacketLoopIndex < i32NumElementsToWrite; i32CreatePacketLoopIndex++)
                    {
                        // Each value is stored big-endian into the reused block buffer. Bytes past
                        // the chunk length are not sent.
                        byaryCurrentElement = System.BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(i64ary[i32PosI64Ary]));
                        System.Array.Copy(byaryCurrentElement, 0, byaryBlock, i32PosByaryBlock, byaryCurrentElement.Length);
                        i32PosByaryBlock += i32ElementByteCountI64;
                        i32PosI64Ary++;
                    }



                    i32Status = BlockWriteRequest(i64TargetAddress, byaryBlock, 0, i32NumElementsToWrite * i32ElementByteCountI64);

                    // A failed chunk returns at once, and earlier chunks stay written.
                    if (i32Status < 0) return i32Status;


                    i32Remaining -= i32NumElementsToWrite;
                    i32TargetElementIndex += i32NumElementsToWrite;

                }
                while (i32Remaining > 0);
            }
            return i32Status;
        }




        /// <summary>
        /// Returns the total number of String scratchpad elements on the controller.
        /// </summary>
        /// <returns>The element count.</returns>
        public int ScratchPadStringNumberofElements()
        {

            return 64;

        }




        /// <summary>
        /// Reads multiple sequential elements from the JalvinixMMP string scratchpad into a string[] array.
        /// </summary>
        /// <param name="strary">Array to which the data read from the controller is copied.</param>
        /// <param name="i32StartStraryIndex">Array index at which the copying begins.</param>
        /// <param name="i32Length">The total number of string elements to be read from the controller.</param>
        /// <param name="i32StartScratchpadStartIndex">The scratchpad index at which the reading starts.</param>
        /// <returns>A negative value on error or 0 for successful.</returns>
        public int ScratchpadStringRead(
            string[] strary,        // array to copy the data read from the contoller to
            int i32StartStraryIndex,  // starting index to copy the data to.
            int i32Length,          // total number of scratchpad elements to read from the controller.
            int i32StartScratchpadStartIndex      // starting scratchpad element to read from.
           )
        {


            int i32Status = -1;


            lock (objLock)
            {
                if (!bIsOpen)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                    return i32Status;
                }


                // make sure requested length does not exceed length of String scratchpad available in controller.
                if (i32StartScratchpadStartIndex > 63 || (i32StartScratchpadStartIndex + i32Length) > 64)
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "String array index and/or the length is out of bounds (64 elements in the string scratchpad, indices 0-63). i32StartStraryIndex = " + i32StartStraryIndex.ToString() + " i32Length = " + i32Length.ToString();
                    LogErrorInformation();
                    return i32Status;
                }



                // make sure requested length does not exceed length of table being copied to
                if ((i32StartStraryIndex + i32Length) > strary.Length)
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Data table is too short. strary.Length = " + strary.Length.ToString() + " requested length of table = " + (i32StartStraryIndex + i32Length).ToString();
                    LogErrorInformation();
                    return i32Status;
                }




                System.Text.Encoding encAscii = System.Text.Encoding.ASCII;
                int i32BlockCenterStartGlobalStringIndex = 0;     // this index just remembers the starting offset of whatever the one packet factors out to start at.
                int i32BlockCenterEndGlobalStringIndex = 0;       // just remembers what the last index we conerned ourself with.
                long i64TargetAddress = 0;
                int i32GlobalScratchpadStringIndex = i32StartScratchpadStartIndex;



                for (int i32StringLoopIndex = 0; i32StringLoopIndex < i32Length; i32StringLoopIndex++)
                {

                    // make sure that we always read the MMP data block that contains the currently requested String array element.
                    if (i32BlockCenterEndGlobalStringIndex == i32BlockCenterStartGlobalStringIndex || i32GlobalScratchpadStringIndex < i32BlockCenterStartGlobalStringIndex || i32GlobalScratchpadStringIndex > i32BlockCenterEndGlobalStringIndex)
                    {

                        // if here, we are outside the MMP block of 8 Strings that was read previously or we just need to grab the next block.

                        int i32NaturalBlockBottomIndex = 8 * (i32GlobalScratchpadStringIndex / 8);    // this gets the starting global index of the block containing 8 strings at a time
                        // Blocks are aligned to multiples of 8 strings, so the start of a
                        // requested range can land in the middle of a block. For example, a start
                        // of 5 reads block 0 to 7 and skips slots 0 to 4.
                        i32BlockCenterStartGlobalStringIndex = i32NaturalBlockBottomIndex;
                        i32BlockCenterEndGlobalStringIndex = i32BlockCenterStartGlobalStringIndex + 8 - 1;

                        // determine the byte offset addresses of the blocks to read from the controller.
                        i64TargetAddress = JalvinixMMP.i64cMMPStringAddressBase + (i32NaturalBlockBottomIndex * 130);

                        // Each string slot is 130 bytes, a 2-byte length followed by the character
                        // bytes, so one 1040-byte read holds exactly 8 slots. For example, global
                        // index 13 gives block bottom 8, address base + 8 * 130 = base + 1040, and
                        // slot offset (13 - 8) * 130 = 650 within byaryRx.
                        i32Status = BlockReadRequest(i64TargetAddress, 1040, true);


                        if (i32Status < 0)
                        {
                            return i32Status;
                        }


                    }



                    // note: currentString index represents the index the array as it is being populated.
                    // globabalString index is the target from the controller.


                    // determine the global target index to start with.  If the block is located near the front
                    // of the full scratchpad the requested index will be in the middle of the block.



                    int i32StringIndexInBlock = i32GlobalScratchpadStringIndex - i32BlockCenterStartGlobalStringIndex;    // this is the index to adjust in the center array of 8 strings.


                    // use the diffences in starting address and address to start reading at to factor out an index offset
                    // that accounts for just the single string in question at this time in the loop.
                    short i16Length = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(byaryRx, (130 * i32StringIndexInBlock) + 0));
                    // The length prefix is big-endian and is converted before use. The bytes are
                    // decoded as ASCII, and only i16Length bytes are taken, so any padding after
                    // the text is never part of the result.
                    strary[i32StartStraryIndex] = encAscii.GetString(byaryRx, (130 * i32StringIndexInBlock) + (0 + 2), (int)i16Length);




                    // The destination index and the scratchpad index advance together, so element
                    // k of the request lands at strary[start + k].
                    i32StartStraryIndex++;
                    i32GlobalScratchpadStringIndex++;
                }



            }
            return i32Status;
        }




        /// <summary>
        /// Writes multiple sequential elements into the JalvinixMMP string scratchpad from a String[] array.
        /// </summary>
        /// <param name="strary">The String[] array from which the copying begins.</param>
        /// <param name="i32StartStraryIndex">The array index at which the copying begins.</param>
        /// <param name="i32Length">The total number of elements to write to the controller.</param>
        /// <param name="i32StartScratchpadStartIndex">The scratchpad index at which the writing to controller starts.</param>
        /// <returns>A negative value on error or 0 for successful.</returns>
        public int ScratchpadStringWrite(
            string[] strary,          // array to copy from
            int i32StartStraryIndex,  // starting index to copy from.
            int i32Length,          // total number of array elements to write to the controller.
            int i32StartScratchpadStartIndex      // starting scratchpad element to write to.
           )
        {


            int i32Status = -1;


            lock (objLock)
            {
                if (!bIsOpen)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                    return i32Status;
                }


                // make sure requested length does not exceed length of String scratchpad available in controller.
                if (i32StartScratchpadStartIndex > 63 || (i32StartScratchpadStartIndex + i32Length) > 64)
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "String array index and/or the length is out of bounds (64 elements in the string scratchpad, indices 0-63). i32StartStraryIndex = " + i32StartStraryIndex.ToString() + " i32Length = " + i32Length.ToString();
                    LogErrorInformation();
                    return i32Status;
                }



                // make sure requested length does not exceed length of array being copied from
                if ((i32StartStraryIndex + i32Length) > strary.Length)
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Data table is too short. strary.Length = " + strary.Length.ToString() + " requested length of table = " + (i32StartStraryIndex + i32Length).ToString();
                    LogErrorInformation();
                    return i32Status;
                }



                int i32ElementLength = 130;           // each string element on controller is 130 bytes long
                int i32BlockElementLength = 4;           // number of strings written per request
                int i32TargetElementIndex = i32StartScratchpadStartIndex;         // the scratchpad index to write to on the controller.
                int i32NumElementsToWrite = 0;         // number of elements to write to controller.
                long i64TargetAddress = 0;    // MMP starting address on controller scratchpad to write the data to.


                // create a temporary data buffer to prepare for writing to the controller.
                int i32Remaining = i32Length;
                byte[] byaryBlock = new byte[1024];
                int i32PosStrAry = i32StartStraryIndex;      // position index for String array to write the string bytes to the controller.


                // iterate through all the elements to be written to the controller.
                do
                {


                    i32NumElementsToWrite = Math.Min(i32BlockElementLength, i32Remaining);    // number of elements to write to controller in each loop iteration
                    // Strings are written 4 at a time. 4 * 130 = 520 bytes fits in the 1024-byte
                    // byaryBlock, and the address advances by 130 bytes per slot from the string
                    // base.
                    i64TargetAddress = JalvinixMMP.i64cMMPStringAddressBase + ((long)i32TargetElementIndex * (long)130);



                    int i32PosByaryBlock = 0;        // position index for binary array to copy the bytes to before sending it over.
                    byte[] byaryString = new byte[128];
                    byte[] byaryCurrentRawStringElementInit = null;

                    // convert the string to byte array 
                    for (int i32CreatePacketLoopIndex = 0; i32CreatePacketLoopIndex < i32NumElementsToWrite; i32CreatePacketLoopIndex++)
                    {
                        // ASCII encoding gives one byte per character, so the byte count equals
                        // the character count. Any character outside ASCII is replaced by the
                        // encoder's substitute byte.
                        byaryCurrentRawStringElementInit = System.Text.Encoding.ASCII.GetBytes(strary[i32PosStrAry]);
                        // A string longer than the slot is cut to the slot's 128 bytes.
                        if (byaryCurrentRawStringElementInit.Length > 128)
                        {
                            System.Array.Resize(ref byaryCurrentRawStringElementInit, 128);
                        }
                        System.Array.Copy(
                                    byaryCurrentRawStringElementInit,
                                    0,
                                    byaryString,
                                    0,
                                    byaryCurrentRawStringElementInit.Length);



                        // zero pad rest of string byte array is viewed as 0x00 : 0x00, 0x00, 0x00...
                        for (int i32PadIndex = byaryCurrentRawStringElementInit.Length; i32PadIndex < 128; i32PadIndex++)
                        {
                            byaryString[i32PadIndex] = 0;
                        }



                        // write the string length as a ushort
                        System.Array.Copy(
                            System.BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder((Int16)byaryCurrentRawStringElementInit.Length)), // this is a 2-byte number that says how many bytes to look at in the buffer for just this string in particular
                            0,                     // array index of buffer to copy from
                            byaryBlock,                       // destination array
                            i32PosByaryBlock,                 // starting index of target byte array
                            2);                    // how many bytes to copy.

                        i32PosByaryBlock += 2;



                        // write the string bytes with zero padding bytes after the string byte values to fill out the length.
                        System.Array.Copy(
                            byaryString,                  // source to copy from
                            0,                         // source index to start with
                            byaryBlock,                       // destination array
                            i32PosByaryBlock,                 // destination array that is temp to target
                            128);                      // how many bytes to copy to target.


                        i32PosByaryBlock += 128;

                        i32PosStrAry++;
                    }


                    // Only the bytes for the strings filled in this pass are sent, 130 per
                    // element. For example, 3 remaining strings send 390 bytes even though
                    // byaryBlock is 1024 long.
                    i32Status = BlockWriteRequest(i64TargetAddress, byaryBlock, 0, i32NumElementsToWrite * i32ElementLength);

                    if (i32Status < 0) return i32Status;


                    // The loop ends when i32Remaining reaches zero. A request of zero length still
                    // makes one pass, which sends a zero-byte write.
                    i32Remaining -= i32NumElementsToWrite;
                    i32TargetElementIndex += i32NumElementsToWrite;

                }
                while (i32Remaining > 0);


            }
            return i32Status;
        }




        /// <summary>
        /// Requests current reading of digital input and output bank, constituting the 64 least significant digital I/O points on the controller, in a 64-bit signed integer. These points include all 64 channels of the MicroBrick Iobank IOB104 and IOB104D modules and the least signficant 64 points of all high-density digital modules, including the SNAP-IAO-32, SNAP-IDC64, SNAP-IDC-32, SNAP-ODC-32, SNAP-IDC64-AC, SNAP-OAC16 and SNAP-OAC32C-FA. 
        /// </summary>
        /// <param name="i64DigitalStatesBitmask">[out] Returns the 64-bit signed integer that represents the digital states of the lowest 64 high-density digital i/O points on the controller.</param>
        /// <returns>A negative value on error or 0 for successful</returns>
        public int ReadDigitalStates64(out Int64 i64DigitalStatesBitmask)
        {

            int i32Status = -1;
            i64DigitalStatesBitmask = 0;


            lock (objLock)
            {

                if (!bIsOpen)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                    return i32Status;
                }




                // The length comes from i32cMMPLowDensityDigitalBankLength. Only the first 8 bytes
                // of the reply are used for the 64 points.
                i32Status = BlockReadRequest(i64cMMPLowDensityDigitalBankArea64, i32cMMPLowDensityDigitalBankLength, true);

                if (0 != i32Status)
                    return i32Status;

                // extract data value from the packet
                i64DigitalStatesBitmask = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt64(byaryRx, 0));


            }
            return i32Status;
        }




        /// <summary>
        /// Requests current reading of digital input and output bank, constituting the 64 least significant digital I/O points on the controller, in a 64-bit unsigned integer. These points include all 64 channels of the MicroBrick Iobank IOB104 and IOB104D modules and the least signficant 64 points of all high-density digital modules, including the SNAP-IAO-32, SNAP-IDC64, SNAP-IDC-32, SNAP-ODC-32, SNAP-IDC64-AC, SNAP-OAC16 and SNAP-OAC32C-FA. 
        /// </summary>
        /// <param name="u64DigitalStatesBitmask">[out] Returns the 64-bit unsigned integer that represents the digital states of the lowest 64 high-density digital i/O points on the controller.</param>
        /// <returns>A negative value on error or 0 for successful</returns>
        public int ReadDigitalStates64(out UInt64 u64DigitalStatesBitmask)
        {

            Int64 i64DigitalStatesBitmask = 0;

            // Open and fault handling happen in the signed overload, so this wrapper takes no lock
            // of its own.
            int i32Status = ReadDigitalStates64(out i64DigitalStatesBitmask);
            // The unchecked cast keeps the bit pattern unchanged, so point 63 becomes the top bit
            // rather than a sign. On failure the value is 0.
            u64DigitalStatesBitmask = (UInt64)i64DigitalStatesBitmask;
            return i32Status;

        }


    }
}
