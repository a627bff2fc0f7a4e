using System;
using System.Net.Sockets;
using System.Net;
using System.Diagnostics;

namespace Pelsarix.TorneRix
{
    public partial class JalvinixMMP
    {
        //Public members are for public use so they are documented in detail.
        #region Public Members - Constructor, Class Properties, Data Read/Write Using Addresses, Error Handling Properties and Methods, Other Functions

        #region MMP3 addressing - 4096 point racks configs

        public int ReadAnalogLoadCellConfiguration4096(int i32PointNumber,
                                                        out UInt32 u32FastSettle,
                                                            out UInt32 u32FilterWeight)
        {
            //Used to store the response code from the called methods.
            int i32MmpErrorCode = -1; //IMIP2016.  Changed from SINT8 to int per IMIP 2016 Section 2.3.1
            // The outputs are zeroed before any check so that every early return still leaves both
            // out parameters assigned, with zero meaning no data.
            u32FastSettle = 0; //Per IMIP 2016 doc
            u32FilterWeight = 0; //Per IMIP2016 doc

            // Every public read and write holds objLock for the whole check, request and decode
            // sequence, so calls on one object run one at a time and the fault fields describe the
            // most recent failure.
            lock (objLock)
            {
                // A closed object is reported as a communication fault, and -1 is returned without
                // touching the device.
                if (bIsOpen == false)
                {
                    // Each failure path sets exactly one of the three fault flags and clears the
                    // other two. LogErrorInformation picks the first flag that is set, so leaving
                    // a stale flag would mislabel the logged fault.
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                    return i32MmpErrorCode;
                }
                // Valid points are 0 through i32Rack4096Points - 1, and anything outside that
                // range is an argument fault. This check also keeps i32PointNumber * 64 small
                // enough to stay inside int range before it is added to the Int64 base.
                if ((i32PointNumber < 0) || (i32PointNumber >= JalvinixMMP.i32Rack4096Points))
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Point number requested is out of range (0 to " +
                                        (JalvinixMMP.i32Rack4096Points - 1).ToString() +
                                            "). i32PointNumber = " + i32PointNumber.ToString();
                    LogErrorInformation();
                    return i32MmpErrorCode;
                }

                // Worked example for point 1: 281474711027712 + 1 * 64 + 20 = 281474711027796.
                // Point 0 gives 281474711027732.
                Int64 i64MmpAddress; //Used to specify how the rack is going to be communicated with.
                byte[] byaryBytes; //Buffer sized for the configuration data being read.
    

                //Calculate the starting location to retrieve the data
                //281474711027712 is the protocol adapter's analog formula for load cells
                //64 is the size of the configuration memory per I/O point
                //20 is the location for the easy filter register.  To get different data, change the size of the byaryBytes array and the 20
                i64MmpAddress = 281474711027712 + (i32PointNumber * 64) + 20;

                // Eight bytes cover the two 4-byte fields at offset 20 within the point's 64-byte
                // block. Reading a different field means changing both this size and the offset
                // together.
                byaryBytes = new byte[8];
                //Attempt the read operation.
                i32MmpErrorCode = this.BlockReadRequest(i64MmpAddress,//Starting MMP address for read.
                    8, //How many bytes to read starting with the address above.
                    false);//Read it as little-endian format.
                //If a transport layer error occurred get out of this method now.
                if (i32MmpErrorCode < 0)
                    return i32MmpErrorCode;

                //Reordering bytes in this family of functions.
                //Per IMIP 2015 Section 2.3.1 format is 4 bytes of fast settle + 4 bytes of filter weight.


                u32FastSettle = (UInt32) (System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.byaryRx, 0)));
                // The device sends each value most significant byte first. BitConverter reads the
                // host's little-endian order, so NetworkToHostOrder swaps the bytes back. The
                // signed result is then cast to UInt32, which keeps the bit pattern unchanged.
                u32FilterWeight = (UInt32)(System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.byaryRx, 4)));
                               

            }
            return i32MmpErrorCode;
        }

        /// <summary>
        /// Reads the four thermistor coefficients of a 4096-point rack point. It returns the
        /// access-layer response code, where a negative value means the read failed and the outputs
        /// stay at zero.
        /// </summary>
        public int ReadSteinhartHart4096(int i32PointNumber4096,
                                            out float f32CoefA,
                                                out float f32CoefB,
                                                    out float f32CoefC,
                                                        out float f32CoefSecond)
        {
            //Initialize output variables.
            f32CoefA = 0;
            f32CoefB = 0;
            f32CoefC = 0;
            f32CoefSecond = 0;

            //Used to store the response code from the called methods.
            int i32MmpErrorCode = -1;

            lock (objLock)
            {
                if (bIsOpen == false)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                    return i32MmpErrorCode;
                }
                if ((i32PointNumber4096 < 0) || (i32PointNumber4096 >= JalvinixMMP.i32Rack4096Points))
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Point number requested is out of range (0 to " +
                                        (JalvinixMMP.i32Rack4096Points - 1).ToString() +
                                            "). i32PointNumber = " + i32PointNumber4096.ToString();
                    LogErrorInformation();
                    return i32MmpErrorCode;
                }

                // Each point owns 192 bytes of configuration, and the coefficients start at the
                // beginning of that block. For example, point 2 is at 281474709323876 + 2 * 192 =
                // 281474709324260. The largest point, 4095, adds 786240, which still fits in int
                // before the widening.
                Int64 i64MmpAddress;             
                
                //Calculate the starting location to retrieve the data
                //281474709323876 is the protocol adapter's analog formula for Steinhart-Hart coefficients
                //192 is the size of the configuration memory per I/O point
                i64MmpAddress = 281474709323876 + (i32PointNumber4096 * 192);

                //Create an array for read data and valid data size is 16 bytes since only interested in
                //four coefficients at 4 bytes each.
                byte[] byaryBytes = new byte[16];

                //Attempt the read operation.
                i32MmpErrorCode = this.BlockReadRequest(i64MmpAddress,//Starting MMP address for read.
                    byaryBytes.Length, //How many bytes to read starting with the address above.
                    false);//Read it as little-endian format.
                //If a transport layer error occurred get out of this method now.
                if (i32MmpErrorCode < 0)
                    return i32MmpErrorCode;


                // A float cannot be byte-swapped directly. Its four bytes are taken as an Int32,
                // swapped from network order, and then reinterpreted as a float, so the bit
                // pattern survives unchanged.
                f32CoefA = BitConverter.ToSingle(BitConverter.GetBytes(System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.byaryRx, 0))), 0);                           
                f32CoefB = BitConverter.ToSingle(BitConverter.GetBytes(System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.byaryRx, 4))), 0); 
                // The device order is A, B, Second, C at offsets 0, 4, 8 and 12. This is why the
                // third slot fills f32CoefSecond and not f32CoefC. WriteSteinhartHart4096 uses the
                // same layout, so values read here can be written back unchanged.
                f32CoefSecond = BitConverter.ToSingle(BitConverter.GetBytes(System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.byaryRx, 8))), 0);
                f32CoefC = BitConverter.ToSingle(BitConverter.GetBytes(System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.byaryRx, 12))), 0);
                       
            }
            return i32MmpErrorCode;
        }

        /// <summary>
        /// Writes all four Steinhart-Hart coefficients for input into the accompanying equation
        ///  1/f32CoefA + f32CoefB * ln(n) + f32CoefC * [ln(n)]^3 + f32CoefSecond * [ln(n)]^n
        /// This function writes to 4096-point racks.
        /// </summary>
        /// <param name="i32PointNumber4096">Point number of thermistor that will use these coefficients. Range is 0 to 4095 for 4096-point racks.</param>
        /// <param name="f32CoefA">First coefficient for the function.</param>
        /// <param name="f32CoefB">Second coefficient for the function.</param>
        /// <param name="f32CoefC">Third coefficient for the function.</param>
        /// <param name="f32CoefSecond">Fourth coefficient for the function.</param>
        /// <returns>Any value less than zero means data access layer encountered a problem.
        /// For full description of errors possible with this function, please check the Access Layer Response Code section
        /// in the About section of this help file.
        /// </returns>
        public int WriteSteinhartHart4096( int i32PointNumber4096, 
                                            float f32CoefA, 
                                                float f32CoefB, 
                                                    float f32CoefC, 
                                                        float f32CoefSecond)
        {
            //Used to store the response code from the called methods.
            int i32MmpErrorCode = -1;

            lock (objLock)
            {
                if (bIsOpen == false)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                    return i32MmpErrorCode;
                }
                if ((i32PointNumber4096 < 0) || (i32PointNumber4096 >= JalvinixMMP.i32Rack4096Points))
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Point number requested is out of range (0 to " +
                                        (JalvinixMMP.i32Rack4096Points - 1).ToString() +
                                            "). i32PointNumber = " + i32PointNumber4096.ToString();
                    LogErrorInformation();
                    return i32MmpErrorCode;
                }
                
                // The coefficients go to the same 192-byte-per-point block that
                // ReadSteinhartHart4096 reads.
                Int64 i64MmpAddress;    
                //Create an array for write data and valid data size is 16 bytes since only sending
                //four coefficients at 4 bytes each.
                byte[] byaryBytes = new byte[16];
                byte[] byaryTemp = null;

                //Calculate the starting location to write the data
                //281474709323876 is the protocol adapter's analog formula for Steinhart-Hart coefficients
                //192 is the size of the configuration memory per I/O point
                i64MmpAddress = 281474709323876 + (i32PointNumber4096 * 192);

                //Reordering of bytes.
                byaryTemp = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(BitConverter.ToInt32(BitConverter.GetBytes(f32CoefA), 0)));
                Array.Copy(byaryTemp, 0, byaryBytes, 0, byaryTemp.Length);                              
                byaryTemp = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(BitConverter.ToInt32(BitConverter.GetBytes(f32CoefB), 0)));
                Array.Copy(byaryTemp, 0, byaryBytes, 4, byaryTemp.Length);                               
                byaryTemp = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(BitConverter.ToInt32(BitConverter.GetBytes(f32CoefSecond), 0)));
                Array.Copy(byaryTemp, 0, byaryBytes, 8, byaryTemp.Length);                              
                byaryTemp = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(BitConverter.ToInt32(BitConverter.GetBytes(f32CoefC), 0)));
                Array.Copy(byaryTemp, 0, byaryBytes, 12, byaryTemp.Length);  
                
                // All 16 bytes go out in one block write, so the four coefficients are sent
                // together in a single request.
                i32MmpErrorCode = this.BlockWriteRequest(i64MmpAddress, //Calculated starting MMP address from the i64MMPAddress
                                                        byaryBytes, //Data from temporary array
                                                        0, //Start with the first element of the array
                                                        byaryBytes.Length); //The number of elements from the temporary array - 16 bytes
                
            }
            return i32MmpErrorCode;
        }

        #endregion

        #region General Read/Write Functions

        #region MMP3 read/write functions

        /// <summary>
        /// Reads i32Length consecutive 32-bit signed values starting at i64MmpAddress. They are
        /// stored into i32aryInts beginning at i32StartingIndex. It returns 0 on success, the
        /// non-zero response code from BlockReadRequest on failure, or -1 for a closed object or
        /// bad arguments.
        /// </summary>
        public int ReadInts(Int64 i64MmpAddress,
                                                int i32Length,
                                                    Int32[] i32aryInts,
                                                        int i32StartingIndex)
        {
            //Used to store the response code from the called methods.
            int i32MmpErrorCode = -1; //IMIP2016.  Changed from SINT8 to int per IMIP 2016 Section 2.3.1
            int i32DataSize = 4;
            int i32BytesToRead = i32Length * i32DataSize;

            lock (objLock)
            {
                if (bIsOpen == false)
                {
                    sFaultMessage = "The object is closed.";
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    LogErrorInformation();
                    return i32MmpErrorCode;
                }
                // The count is limited to 1 through 361 values, which is at most 361 * 4 = 1444
                // bytes in one request.
                if ((i32Length < 1) || (i32Length > 361))
                {
                    sFaultMessage = "Length is out of bounds. 1 through 16383 is acceptable. i32Length = " +
                                        i32Length.ToString();
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    LogErrorInformation();
                    return i32MmpErrorCode;
                }

                // This only checks that the requested range fits at the end of the array.
                // i32StartingIndex itself is not range-checked here.
                if ((i32StartingIndex + i32Length) > i32aryInts.Length)
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Data table is too short. i32aryInts.Length = " +
                                        i32aryInts.Length.ToString() +
                                            " requested length of table = " + (i32StartingIndex + i32Length).ToString();
                    LogErrorInformation();
                    return i32MmpErrorCode;
                }
                
                int valIndex = 0;

                byte[] temp = new byte[i32BytesToRead]; //IMIP2016.  Changed from SINT8[] to byte[] so array would equal the data type of the function

                i32MmpErrorCode = this.BlockReadRequest(i64MmpAddress, //Calculated starting MMP address from the i64MMPAddress
                                                            temp.Length, //How many bytes to read starting with the address above.
                                                                false); //Read it as little-endian format

                //A read error occurred. Abort reading the correct data will be ensured.
                if (i32MmpErrorCode != 0)
                    return i32MmpErrorCode;

                      
                // Values are taken from byaryRx at 4-byte steps. Element z comes from offset z * 4
                // and lands at i32aryInts[i32StartingIndex + z].
                for (int z = 0; z < i32Length; z++)
                {
                    temp = BitConverter.GetBytes(IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, valIndex)));
                    i32aryInts[z + i32StartingIndex] = BitConverter.ToInt32(temp, 0);
                    valIndex = valIndex + i32DataSize;
                }
            }
            return i32MmpErrorCode;
        }

        /// <summary>
        /// Writes i32Length 32-bit signed values from i32aryInts, starting at i32StartingIndex, to
        /// consecutive device memory from i64MmpAddress. The length and array checks are the same
        /// as in ReadInts.
        /// </summary>
        public int WriteInts(Int64 i64MmpAddress,
                                                int i32Length,
                                                    Int32[] i32aryInts,
                                                        int i32StartingIndex)
        {
            int i32MmpErrorCode = -1; //IMIP2016.  Changed from SINT8 to int per IMIP 2016 Section 2.3.1

            lock (objLock)
            {
                if (bIsOpen == false)
                {
                    sFaultMessage = "The object is closed.";
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    LogErrorInformation();
                    return i32MmpErrorCode;
                }
                if ((i32Length < 1) || (i32Length > 361))
                {
                    sFaultMessage = "Length is out of bounds. 1 through 16383 is acceptable. i32Length = " +
                                        i32Length.ToString();
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    LogErrorInformation();
                    return i32MmpErrorCode;
                }
                if ((i32StartingIndex + i32Length) > i32aryInts.Length)
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Data table is too short. i32aryInts.Length = " +
                                        i32aryInts.Length.ToString() +
                                            " requested length of table = " + (i32StartingIndex + i32Length).ToString();
                    LogErrorInformation();
                    return i32MmpErrorCode;
                }

                int i32DataSize = 4; //4 bytes in a 32 bit value
                byte[] byaryTempBytes = new byte[i32Length * i32DataSize]; //Length * data size
                int valIndex = 0; //Index variable to locate location in array.

                // Every value is swapped to network order and packed into one contiguous buffer.
                // The whole range is then sent in a single write instead of one request per value.
                for (int z = 0; z < i32Length; z++)
                {
                    //Cast the data to whatever is needed here.  Keep in mind the data size.
                    //In this case we are looking at a 4 bytes = 32 bit integer.
                    //In case of HostToNetworkOrder which is the most common function
                    //we use an Int32 (C# signed 32 bit == 4 bytes)             
                    Array.Copy(BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(i32aryInts[z + i32StartingIndex])), 0, byaryTempBytes, valIndex, i32DataSize);
                    valIndex = valIndex + i32DataSize; //Increment by 4 bytes as that is data size is being talked about.
                }
                //Write the multi-element data type now that all the byte-order has been flipped and casting is done.
                i32MmpErrorCode = this.BlockWriteRequest(i64MmpAddress, //Calculated starting MMP address from the i64MMPAddress
                                                            byaryTempBytes, //Data from temporary array
                                                                0, //Start with the first element of the array
                                                                    byaryTempBytes.Length); //The number of elements from the temporary array.
            }
            return i32MmpErrorCode;
        }
     
        /// <summary>
        /// This is the unsigned version of ReadInts, with the same 1 through 361 count limit and
        /// the same 4-byte stride.
        /// </summary>
        public int ReadUints(Int64 i64MmpAddress,
                                                int i32Length,
                                                    UInt32[] u32aryInts,
                                                        int i32StartingIndex)
        {
            //Used to store the response code from the called methods.
            int i32MmpErrorCode = -1; //IMIP2016.  Changed from SINT8 to int per IMIP 2016 Section 2.3.1
            int i32DataSize = 4;
            int i32BytesToRead = i32Length * i32DataSize;

            lock (objLock)
            {
                if (bIsOpen == false)
                {
                    sFaultMessage = "The object is closed.";
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    LogErrorInformation();
                    return i32MmpErrorCode;
                }
                if ((i32Length < 1) || (i32Length > 361))
                {
                    sFaultMessage = "Length is out of bounds. 1 through 16383 is acceptable. i32Length = " +
                                        i32Length.ToString();
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    LogErrorInformation();
                    return i32MmpErrorCode;
                }

                if ((i32StartingIndex + i32Length) > u32aryInts.Length)
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Data table is too short. i32aryInts.Length = " +
                                        u32aryInts.Length.ToString() +
                                            " requested length of table = " + (i32StartingIndex + i32Length).ToString();
                    LogErrorInformation();
                    return i32MmpErrorCode;
                }

                int valIndex = 0;

                byte[] temp = new byte[i32BytesToRead]; //IMIP2016.  Changed from SINT8[] to byte[] so array would equal the data type of the function

                i32MmpErrorCode = this.BlockReadRequest(i64MmpAddress, //Calculated starting MMP address from the i64MMPAddress
                                                            temp.Length, //How many bytes to read starting with the address above.
                                                                false); //Read it as little-endian format

                //A read error occurred. Abort reading the correct data will be ensured.
                if (i32MmpErrorCode != 0)
                    return i32MmpErrorCode;


                for (int z = 0; z < i32Length; z++)
                {
                    temp = BitConverter.GetBytes(IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, valIndex)));
                    // The swap is done on the signed form, and ToUInt32 then reads the same four
                    // bytes as unsigned. For example, device bytes FF FF FF FF decode to
                    // 4294967295.
                    u32aryInts[z + i32StartingIndex] = BitConverter.ToUInt32(temp, 0);
                    valIndex = valIndex + i32DataSize;
                }
            }
            return i32MmpErrorCode;
        }
        /// <summary>
        /// This is the unsigned version of WriteInts.
        /// </summary>
        public int WriteUints(Int64 i64MmpAddress,
                                                int i32Length,
                                                    UInt32[] u32aryInts,
                                                        int i32StartingIndex)
        {
            int i32MmpErrorCode = -1; //IMIP2016.  Changed from SINT8 to int per IMIP 2016 Section 2.3.1

            lock (objLock)
            {
                if (bIsOpen == false)
                {
                    sFaultMessage = "The object is closed.";
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    LogErrorInformation();
                    return i32MmpErrorCode;
                }
                if ((i32Length < 1) || (i32Length > 361))
                {
                    sFaultMessage = "Length is out of bounds. 1 through 16383 is acceptable. i32Length = " +
                                        i32Length.ToString();
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    LogErrorInformation();
                    return i32MmpErrorCode;
                }
                if ((i32StartingIndex + i32Length) > u32aryInts.Length)
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Data table is too short. i32aryInts.Length = " +
                                        u32aryInts.Length.ToString() +
                                            " requested length of table = " + (i32StartingIndex + i32Length).ToString();
                    LogErrorInformation();
                    return i32MmpErrorCode;
                }

                int i32DataSize = 4; //4 bytes in a 32 bit value
                byte[] byaryTempBytes = new byte[i32Length * i32DataSize]; //Length * data size
                int valIndex = 0; //Index variable to locate location in array.

                for (int z = 0; z < i32Length; z++)
                {
                    //Cast the data to whatever is needed here.  Keep in mind the data size.
                    //In this case we are looking at a 4 bytes = 32 bit integer.
                    //In case of HostToNetworkOrder which is the most common function
                    //we use an Int32 (C# signed 32 bit == 4 bytes)                      
                    Array.Copy(BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder((Int32)u32aryInts[z + i32StartingIndex])), 0, byaryTempBytes, valIndex, i32DataSize);
                    valIndex = valIndex + i32DataSize; //Increment by 4 bytes as that is data size is being talked about.

                }
                //Write the multi-element data type now that all the byte-order has been flipped and casting is done.
                i32MmpErrorCode = this.BlockWriteRequest(i64MmpAddress, //Calculated starting MMP address from the i64MMPAddress
                                                            byaryTempBytes, //Data from temporary array
                                                                0, //Start with the first element of the array
                                                                    byaryTempBytes.Length); //The number of elements from the temporary array.
            }
            return i32MmpErrorCode;
        }      
        /// <summary>
        /// Reads i32Length 32-bit floats from consecutive device memory into f32arySingles,
        /// starting at i32StartingIndex.
        /// </summary>
        public int ReadSingles(Int64 i64MmpAddress,
                                                int i32Length,
                                                    float[] f32arySingles,
                                                        int i32StartingIndex)
        {
            //Used to store the response code from the called methods.
            int i32MmpErrorCode = -1; //IMIP2016.  Changed from SINT8 to int per IMIP 2016 Section 2.3.1

            lock (objLock)
            {
                if (bIsOpen == false)
                {
                    sFaultMessage = "The object is closed.";
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    LogErrorInformation();
                    return i32MmpErrorCode;
                }
                if ((i32Length < 1) || (i32Length > 361))
                {
                    sFaultMessage = "Length is out of bounds. 1 through 16383 is acceptable. i32Length = " +
                                        i32Length.ToString();
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    LogErrorInformation();
                    return i32MmpErrorCode;
                }
                if ((i32StartingIndex + i32Length) > f32arySingles.Length)
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Data table is too short. f32arySingles.Length = " +
                                        f32arySingles.Length.ToString() +
                                            " requested length of table = " + (i32StartingIndex + i32Length).ToString();
                    LogErrorInformation();
                    return i32MmpErrorCode;
                }


                int i32DataSize = 4; //4 bytes in a 32 bit value
                int i32ValIndex = 0; //Index variable to locate location in array.
                byte[] temp = new byte[i32Length * i32DataSize]; //Length * data size

                 i32MmpErrorCode = this.BlockReadRequest(i64MmpAddress, //Calculated starting MMP address from the i64MMPAddress
                                                            temp.Length, //How many bytes to read starting with the address above.
                                                                false); //Read it as little-endian format

                //A read error occurred. Abort reading the correct data will be ensured.
                if (i32MmpErrorCode != 0)
                    return i32MmpErrorCode;


                for (int z = 0; z < i32Length; z++)
                {
                    // Each float arrives in network order. The bytes are swapped as an Int32 first
                    // and then reinterpreted, so the value is never converted numerically.
                    temp = BitConverter.GetBytes(IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.byaryRx, i32ValIndex)));
                    f32arySingles[z + i32StartingIndex] = BitConverter.ToSingle(temp, 0);
                    i32ValIndex = i32ValIndex + i32DataSize; //Increment by 4 bytes as that is data size is being talked about.

                }
            }
            return i32MmpErrorCode;
        }
        /// <summary>
        /// Writes i32Length 32-bit floats to consecutive device memory, with at most 361 floats per
        /// call.
        /// </summary>
        public int WriteSingles(Int64 i64MmpAddress,
                                                int i32Length,
                                                    float[] f32arySingles,
                                                        int i32StartingIndex)
        {
            int i32MmpErrorCode = -1; //IMIP2016.  Changed from SINT8 to int per IMIP 2016 Section 2.3.1

            lock (objLock)
            {
                if (bIsOpen == false)
                {
                    sFaultMessage = "The object is closed.";
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    LogErrorInformation();
                    return i32MmpErrorCode;
                }
                if ((i32Length < 1) || (i32Length > 361))
                {
                    sFaultMessage = "Length is out of bounds. 1 through " +
                                    361.ToString()  + 
                                        " is acceptable. i32Length = " + i32Length.ToString();
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    LogErrorInformation();
                    return i32MmpErrorCode;
                }
                if ((i32StartingIndex + i32Length) > f32arySingles.Length)
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Data table is too short. f32arySingles.Length = " +
                                        f32arySingles.Length.ToString() +
                                            " requested length of table = " + (i32StartingIndex + i32Length).ToString();
                    LogErrorInformation();
                    return i32MmpErrorCode;
                }

                int i32DataSize = 4; //4 bytes in a 32 bit value
                byte[] byaryTempBytes = new byte[i32Length * i32DataSize]; //Length * data size
                int i32ValIndex = 0; //Index variable to locate location in array.

                for (int z = 0; z < i32Length; z++)
                {
                    //Cast the data to whatever is needed here.  Keep in mind the data size.
                    //In this case we are looking at a 4 bytes = 32 bit integer.
                    //In case of HostToNetworkOrder which is the most common function
                    //we use an Int32 (C# signed 32 bit == 4 bytes)                      
                    Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(
                                            BitConverter.ToInt32(BitConverter.GetBytes(f32arySingles[z + i32StartingIndex]), 0))),
                                        0,
                                            byaryTempBytes,
                                                i32ValIndex,
                                                    i32DataSize);

                    i32ValIndex = i32ValIndex + i32DataSize; //Increment by 4 bytes as that is data size is being talked about.

                }
                //Write the multi-element data type now that all the byte-order has been flipped and casting is done.
                i32MmpErrorCode = this.BlockWriteRequest(i64MmpAddress, //Calculated starting MMP address from the i64MMPAddress
                                                            byaryTempBytes, //Data from temporary array
                                                                0, //Start with the first element of the array
                                                                    byaryTempBytes.Length); //The number of elements from the temporary array.
            }

            return i32MmpErrorCode;
        }
       
        /// <summary>
        /// Reads i32Length 64-bit signed values. Because each value is 8 bytes, the count is
        /// limited to 1 through 180, which is at most 1440 bytes in one request.
        /// </summary>
        public int ReadLongs(Int64 i64MmpAddress,
                                                int i32Length,
                                                    Int64[] i64aryLongs,
                                                        int i32StartingIndex)
        {
            //Used to store the response code from the called methods.
            int i32MmpErrorCode = -1; //IMIP2016.  Changed from SINT8 to int per IMIP 2016 Section 2.3.1

            lock (objLock)
            {
                // Unlike the 32-bit methods, this closed-object path returns without calling
                // LogErrorInformation, so the fault is only available through
                // GetExtendedErrorInformation.
                if (bIsOpen == false)
                {
                    sFaultMessage = "The object is closed.";
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    return i32MmpErrorCode;
                }
                if ((i32Length < 1) || (i32Length > 180))
                {
                    sFaultMessage = "Length is out of bounds. 1 through 8191 is acceptable. i32Length = " +
                                        i32Length.ToString();
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    LogErrorInformation();
                    return i32MmpErrorCode;
                }

                if ((i32StartingIndex + i32Length) > i64aryLongs.Length)
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Data table is too short. i64aryLongs.Length = " +
                                        i64aryLongs.Length.ToString() +
                                            " requested length of table = " + (i32StartingIndex + i32Length).ToString();
                    LogErrorInformation();
                    return i32MmpErrorCode;
                }

                int i32DataSize = 8; //8 bytes in a 64 bit value
                int i32ValIndex = 0; //Index variable to locate location in array.
                byte[] temp = new byte[i32DataSize * i32Length]; //IMIP2016.  Changed SINT8 to byte.  Length * data size
                
                i32MmpErrorCode = this.BlockReadRequest(i64MmpAddress, //Calculated starting MMP address from the i64MMPAddress
                                                            temp.Length, //How many bytes to read starting with the address above.
                                                                false); //Read it as little-endian format

                //A read error occurred. Abort reading the correct data will be ensured.
                if (i32MmpErrorCode != 0)
                    return i32MmpErrorCode;

                
                for (int z = 0; z < i32Length; z++)
                {
                    // Each 8-byte value is read from offset z * 8 and swapped from network order
                    // in one step.
                    i64aryLongs[z + i32StartingIndex] = IPAddress.NetworkToHostOrder(BitConverter.ToInt64(byaryRx, i32ValIndex));
                    i32ValIndex = i32ValIndex + i32DataSize; //Increment by 8 bytes as that is data size is being talked about.
                }
            }
            return i32MmpErrorCode;
        }

        /// <summary>
        /// Writes i32Length 64-bit signed values in one block, with the same 1 through 180 count
        /// limit as ReadLongs.
        /// </summary>
        public int WriteLongs(Int64 i64MmpAddress,
                                                int i32Length,
                                                    Int64[] i64aryLongs,
                                                        int i32StartingIndex)
        {
            int i32MmpErrorCode = -1; //IMIP2016.  Changed from SINT8 to int per IMIP 2016 Section 2.3.1

            lock (objLock)
            {
                if (bIsOpen == false)
                {
                    sFaultMessage = "The object is closed.";
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    return i32MmpErrorCode;
                }
                if ((i32Length < 1) || (i32Length > 180))
                {
                    sFaultMessage = "Length is out of bounds. 1 through 8191 is acceptable. i32Length = " +
                                        i32Length.ToString();
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    LogErrorInformation();
                    return i32MmpErrorCode;
                }
                if ((i32StartingIndex + i32Length) > i64aryLongs.Length)
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Data table is too short. i64aryLongs.Length = " +
                                        i64aryLongs.Length.ToString() +
                                            " requested length of table = " + (i32StartingIndex + i32Length).ToString();
                    LogErrorInformation();
                    return i32MmpErrorCode;
                }

                int i32DataSize = 8; //8 bytes in a 64 bit value
                byte[] byaryTempBytes = new byte[i32Length * i32DataSize]; //Length * data size
                int i32ValIndex = 0; //Index variable to locate location in array.

                for (int z = 0; z < i32Length; z++)
                {
                    //Cast the data to whatever is needed here.  Keep in mind the data size.
                    //In this case we are looking at an 8 byte = 64 bit integer.
                    //In case of HostToNetworkOrder which is the most common function
                    //we use an Int64 (C# signed 64 bit == 8 bytes)                     
                    Array.Copy(BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(i64aryLongs[z + i32StartingIndex])), 0, byaryTempBytes, i32ValIndex, i32DataSize);

                    i32ValIndex = i32ValIndex + i32DataSize; //Increment by 8 bytes as that is data size is being talked about.

                }
                //Write the multi-element data type now that all the byte-order has been flipped and casting is done.
                i32MmpErrorCode = this.BlockWriteRequest(i64MmpAddress, //Calculated starting MMP address from the i64MMPAddress
                                                            byaryTempBytes, //Data from temporary array
                                                                0, //Start with the first element of the array
                                                                    byaryTempBytes.Length); //The number of elements from the temporary array.
            }
            return i32MmpErrorCode;
        }
        
        /// <summary>
        /// This is the unsigned 64-bit version of ReadLongs.
        /// </summary>
        public int ReadULongs(Int64 i64MmpAddress,
                                                int i32Length,
                                                    UInt64[] u64aryLongs,
                                                        int i32StartingIndex)
        {
            //Used to store the response code from the called methods.
            int i32MmpErrorCode = -1; //IMIP2016.  Changed from SINT8 to int per IMIP 2016 Section 2.3.1

            lock (objLock)
            {
                if (bIsOpen == false)
                {
                    sFaultMessage = "The object is closed.";
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    return i32MmpErrorCode;
                }
                if ((i32Length < 1) || (i32Length > 180))
                {
                    sFaultMessage = "Length is out of bounds. 1 through 8191 is acceptable. i32Length = " +
                                        i32Length.ToString();
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    LogErrorInformation();
                    return i32MmpErrorCode;
                }

                if ((i32StartingIndex + i32Length) > u64aryLongs.Length)
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Data table is too short. i64aryLongs.Length = " +
                                        u64aryLongs.Length.ToString() +
                                            " requested length of table = " + (i32StartingIndex + i32Length).ToString();
                    LogErrorInformation();
                    return i32MmpErrorCode;
                }

                int i32DataSize = 8; //8 bytes in a 64 bit value
                int i32ValIndex = 0; //Index variable to locate location in array.
                byte[] temp = new byte[i32DataSize * i32Length]; //IMIP2016.  Changed SINT8 to byte.  Length * data size

                i32MmpErrorCode = this.BlockReadRequest(i64MmpAddress, //Calculated starting MMP address from the i64MMPAddress
                                                            temp.Length, //How many bytes to read starting with the address above.
                                                                false); //Read it as little-endian format

                //A read error occurred. Abort reading the correct data will be ensured.
                if (i32MmpErrorCode != 0)
                    return i32MmpErrorCode;


                for (int z = 0; z < i32Length; z++)
                {
                    // The bytes are swapped in their signed form and then cast back to UInt64,
                    // which keeps all 64 bits. Values with the top bit set come back unchanged.
                    u64aryLongs[z + i32StartingIndex] = (UInt64)IPAddress.NetworkToHostOrder((Int64)BitConverter.ToUInt64(byaryRx, i32ValIndex));
                    i32ValIndex = i32ValIndex + i32DataSize; //Increment by 8 bytes as that is data size is being talked about.
                }
            }
            return i32MmpErrorCode;
        }

        /// <summary>
        /// This is the unsigned 64-bit version of WriteLongs.
        /// </summary>
        public int WriteULongs(Int64 i64MmpAddress,
                                                int i32Length,
                                                    UInt64[] u64aryLongs,
                                                        int i32StartingIndex)
        {
            int i32MmpErrorCode = -1; //IMIP2016.  Changed from SINT8 to int per IMIP 2016 Section 2.3.1

            lock (objLock)
            {
                if (bIsOpen == false)
                {
                    sFaultMessage = "The object is closed.";
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    return i32MmpErrorCode;
                }
                if ((i32Length < 1) || (i32Length > 180))
                {
                    sFaultMessage = "Length is out of bounds. 1 through 8191 is acceptable. i32Length = " +
                                        i32Length.ToString();
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    LogErrorInformation();
                    return i32MmpErrorCode;
                }
                if ((i32StartingIndex + i32Length) > u64aryLongs.Length)
                {
                    bArgumentFault = true;
                    bCommFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Data table is too short. i64aryLongs.Length = " +
                                        u64aryLongs.Length.ToString() +
                                            " requested length of table = " + (i32StartingIndex + i32Length).ToString();
                    LogErrorInformation();
                    return i32MmpErrorCode;
                }

                int i32DataSize = 8; //8 bytes in a 64 bit value
                byte[] byaryTempBytes = new byte[i32Length * i32DataSize]; //Length * data size
                int i32ValIndex = 0; //Index variable to locate location in array.

                for (int z = 0; z < i32Length; z++)
                {
                    //Cast the data to whatever is needed here.  Keep in mind the data size.
                    //In this case we are looking at an 8 byte = 64 bit integer.
                    //In case of HostToNetworkOrder which is the most common function
                    //we use an Int64 (C# signed 64 bit == 8 bytes)

                    Array.Copy(BitConverter.GetBytes(
                                    System.Net.IPAddress.HostToNetworkOrder(
                                            (Int64) u64aryLongs[z + i32StartingIndex])), 
                                                0, 
                                                    byaryTempBytes, 
                                                        i32ValIndex, 
                                                            i32DataSize);

                    i32ValIndex = i32ValIndex + i32DataSize; //Increment by 8 bytes as that is data size is being talked about.
                }
                //Write the multi-element data type now that all the byte-order has been flipped and casting is done.
                i32MmpErrorCode = this.BlockWriteRequest(i64MmpAddress, //Calculated starting MMP address from the i64MMPAddress
                                                            byaryTempBytes, //Data from temporary array
                                                                0, //Start with the first element of the array
                                                                    byaryTempBytes.Length); //The number of elements from the temporary array.
            }
            return i32MmpErrorCode;
        }
        
        #endregion

        #endregion

        #region Error Handling Properties and Methods
        /// <summary>
        /// Returns the last fault and then clears it, so a second call without a new failure gives
        /// an empty message and three false flags. The work is done under objLock so that no other
        /// call can set a new fault between the read and the clear.
        /// </summary>
        public void GetExtendedErrorInformation(out String strMessage, out bool bCommFault, out bool bProtocolFault, out bool bArgumentFault)
        {
            lock (objLock)
            {
                // A copy of the message is handed out before the field is reset, so the caller's
                // string is separate from the stored one.
                strMessage = String.Copy(this.sFaultMessage);
                bCommFault = this.bCommFault;
                bProtocolFault = this.bProtocolFault;
                bArgumentFault = this.bArgumentFault;
                // Clearing all three flags here means a later failure path always starts from a
                // clean set.
                this.sFaultMessage = "";
                this.bCommFault = false;
                this.bProtocolFault = false;
                this.bArgumentFault = false;
            }
        }

        /// <summary>
        /// Writes the current fault type and fault message to the Application event log.
        /// </summary>
        internal void LogErrorInformation()
        {
            // Logging is best-effort. Checking or creating the event source needs registry rights
            // the process may not have, and any exception from that or from writing is swallowed,
            // so a logging failure never changes a method's return code.
            try
            {
                String sEventSourceName = "Jalvinix 22 MMP Library";

                if (EventLog.SourceExists(sEventSourceName) == false)
                {
                    //Log does not exist and we have rights to make a new source
                    EventLog.CreateEventSource(sEventSourceName, "Application");
                }
                //Always successful logging is not required as well as not always having rights to create something 
                //in the registry.
                using EventLog myLog = new EventLog("Application");

                //Make the message that will be sent to the event viewer.
                String logMessage = "[DLL Version" + sAssembly + "]" + sThisHostname + ":" + i32ThisHostJalvinixMmpPort.ToString() + ";";
                // Only one fault kind is named, chosen in the order communication, protocol,
                // argument. This relies on the failure paths setting a single flag.
                if (bCommFault == true)
                    logMessage += "Communication Fault; ";
                else if (bProtocolFault == true)
                    logMessage += "Protocol Fault; ";
                else if (bArgumentFault == true)
                    logMessage += "Argument Fault; ";

                // The message is written as it is at the time of the call. The flags and text stay
                // set until GetExtendedErrorInformation clears them.
                logMessage += sFaultMessage;

                myLog.Source = sEventSourceName;
                myLog.WriteEntry(logMessage);
            }
            catch
            {
                //Intentionally doing nothing as this is not an important function.
            }
        }

        /// <summary>
        /// Writes a plain information line with the same source and header as LogErrorInformation
        /// but with no fault classification. It fails silently in the same way.
        /// </summary>
        internal void LogInformation(String sMessage)
        {
            try
            {
                String sEventSourceName = "Jalvinix 22 MMP Library";

                if (EventLog.SourceExists(sEventSourceName) == false)
                {
                    //Log does not exist and we have rights to make a new source
                    EventLog.CreateEventSource(sEventSourceName, "Application");
                }
                //Always successful logging is not required as well as not always having rights to create something 
                //in the registry.
                using EventLog myLog = new EventLog("Application");

                //Make the message that will be sent to the event viewer.
                String logMessage = "[DLL Version " + sAssembly + "]" + sThisHostname + ":" + i32ThisHostJalvinixMmpPort.ToString() + ";"
                    + sMessage;

                myLog.Source = sEventSourceName;
                myLog.WriteEntry(logMessage);
            }
            catch
            {
                //Intentionally doing nothing as this is not an important function.
            }            
        }

        #endregion

        #region Other Functions

        /// <summary>
        /// Converts temperature value from the inScale to an equal value in the out scale.
        /// 
        /// </summary>
        /// <param name="dInputTemp"></param>
        /// <param name="eInScale"></param>
        /// <param name="eOutScale"></param>
        /// <returns></returns>
        public static double ConvertTemperature(double dInputTemp, 
                                                    TemperatureScale eInScale,
                                                        TemperatureScale eOutScale)
        {
            double dIntermediateCelsius = 0;
            double dOutValue = 0;

            switch (eInScale)
            {
                case JalvinixMMP.TemperatureScale.Celsius:
                    {
                        dIntermediateCelsius = dInputTemp;
                    }
                    break;
                case JalvinixMMP.TemperatureScale.Kelvin:
                    {
                        // For example, 300 K gives 300 - 273.15 = 26.85 °C.
                        dIntermediateCelsius = dInputTemp - 273.15;
                    }
                    break;
                case JalvinixMMP.TemperatureScale.Fahrenheit:
                    {
                        // For example, 212 °F gives (212 - 32) * 5/9 = 100 °C.
                        dIntermediateCelsius = (dInputTemp - 32) * (5.0 / 9.0);
                    }
                    break;
                case JalvinixMMP.TemperatureScale.Rankine:
                    {
                        // Subtracting 459.67 first turns Rankine into Fahrenheit, and the
                        // Fahrenheit formula then follows. For example, 671.67 °R gives 212 °F,
                        // which gives 100 °C.
                        dIntermediateCelsius = (dInputTemp - 459.67 - 32) * (5.0 / 9.0);
                    }
                    break;
            }

            switch (eOutScale)
            {
                case JalvinixMMP.TemperatureScale.Celsius:
                    {
                        dOutValue = dIntermediateCelsius;
                    }
                    break;
                case JalvinixMMP.TemperatureScale.Kelvin:
                    {
                        dOutValue = dIntermediateCelsius + 273.15;
                    }
                    break;
                case JalvinixMMP.TemperatureScale.Fahrenheit:
                    {
                        // For example, 100 °C gives 100 * 9/5 + 32 = 212 °F.
                        dOutValue = (dIntermediateCelsius * 9.0 / 5.0) + 32;
                    }
                    break;
                case JalvinixMMP.TemperatureScale.Rankine:
                    {
                        // This is Celsius to Fahrenheit followed by the Rankine offset. For
                        // example, 100 °C gives 180 + 32 + 459.67 = 671.67 °R.
                        dOutValue = (dIntermediateCelsius * 1.8) + 32 + 459.67;
                    }
                    break;
            }

            return dOutValue;
        }

        /// <summary>
        /// Gets the point number for a module/channel pair on a 64-point rack.
        /// </summary>
        /// <param name="i32Module">The module number</param>
        /// <param name="i32Channel">The channel number on the module</param>
        /// <returns>Combined Module/Channel value</returns>
        public static int GetPointNumberFor64(int i32Module, int i32Channel)
        {
            //Formula was derived from table in IMIP Section 2.1.4
            return (i32Module * 4) + i32Channel;
        }
        /// <summary>
        /// Gets the point number for a module/channel pair on a 512-point rack.
        /// </summary>
        /// <param name="i32Module">The module number</param>
        /// <param name="i32Channel">The channel number on the module</param>
        /// <returns>Combined Module/Channel value</returns>
        public static int GetPointNumberFor512(int i32Module, int i32Channel)
        {
            //Formula was derived from table in IMIP Section 2.1.4.3
            return (i32Module * 32) + i32Channel;
        }

        /// <summary>
        /// Gets the point number for a module/channel pair on a 4096-point rack.
        /// </summary>
        /// <param name="i32Module">The module number</param>
        /// <param name="i32Channel">The channel number on the module</param>
        /// <returns>Combined Module/Channel value</returns>
        public static int GetPointNumberFor4096(int i32Module, int i32Channel)
        {
            //formula derived from the table for 4096 point racks.
            //IMIP Section 2.1.4.5
            return (i32Module * 64) + i32Channel;
        }

        /// <summary>
        /// This is the inverse of GetPointNumberFor64. For example, point 14 gives module 3 and
        /// channel 2. Integer division truncates toward zero, so a negative point gives a negative
        /// or zero module and channel.
        /// </summary>
        public static void GetModuleAndChannelFromPoint64(int i32Point, out int i32Module, out int i32Channel)
        {
            i32Module = i32Point / 4;
            i32Channel = i32Point % 4;
        }
        /// <summary>
        /// This is the inverse of GetPointNumberFor512. For example, point 69 gives module 2 and
        /// channel 5.
        /// </summary>
        public static void GetModuleAndChannelFromPoint512(int i32Point, out int i32Module, out int i32Channel)
        {
            i32Module = i32Point / 32;
            i32Channel = i32Point % 32;
        }
        /// <summary>
        /// This is the inverse of GetPointNumberFor4096. For example, point 643 gives module 10 and
        /// channel 3.
        /// </summary>
        public static void GetModuleAndChannelFromPoint4096(int i32Point, out int i32Module, out int i32Channel)
        {
            i32Module = i32Point / 64;
            i32Channel = i32Point % 64;
        }

        /// <summary>
        /// Modules 0 through 15 with channels 0 and 1 map to indexes 0 through 31. For example,
        /// module 7, channel 1 gives index 15. Any other input returns -1 instead of throwing an
        /// exception.
        /// </summary>
        public static int GetSerialOrSsiPortIndexFromModuleAndChannel(int i32Module, int i32Channel)
        {
            if (i32Module < 0)
                return -1;
            if (i32Module > 15)
                return -1;
            if (i32Channel < 0)
                return -1;
            if (i32Channel > 1)
                return -1;

            return (i32Module * 2) + i32Channel;
        }

        /// <summary>
        /// Function converts an MMP parameter firmware version number to a user firmware version string.
        /// The string is built from the kind letter, the major number, a period, the minor number and the level letter.
        /// </summary>
        /// <param name="i32Number">The raw number provided from the MMP parameter</param>
        /// <returns>Version string such as "B3.69A"</returns>
        public static String ConvertNumberToFirmwareVersion(int i32Number)
        {
            String sVersion;

            Byte byMajor;
            Byte byMinor;
            Byte byKind; //Changed from SINT8 to BYTE for range from 0 to 3.
            Byte byLevel;

            // The number is split into four bytes, from most to least significant: major, minor,
            // kind and level. For example, 0x03450100 gives major 3, minor 69, kind 1 and level 0,
            // which makes "B3.69A".
            byMajor = (Byte)((i32Number >> 24) & 0x000000ff);
            byMinor = (Byte)((i32Number >> 16) & 0x000000ff);
            byKind = (Byte)((i32Number >> 8) & 0x000000ff);
            byLevel = (Byte)(i32Number & 0x000000ff);
                       
                // Only kinds 0 through 3 have a letter, and any other kind gives "?". The string
                // is still built, so the caller always gets a value.
                switch (byKind)
                {
                    case 0x00:
                        sVersion = "A";
                        break;
                    case 0x01:
                        sVersion = "B";
                        break;
                    case 0x02:
                        sVersion = "R";
                        break;
                    case 0x03:
                        sVersion = "S";
                        break;
                    default:
                       sVersion = "?";
                        break;
                }
                            
            sVersion = sVersion + byMajor.ToString() + ".";
            // The minor number is printed as a plain decimal with no zero padding, so a minor of 5
            // shows as "3.5" rather than "3.05".
            sVersion = sVersion + byMinor.ToString();

            // Levels 0 through 25 map to the letters A through Z, and any higher level gives "?".
            switch (byLevel)
                    {
                        case 0x00:
                        sVersion = sVersion + "A";
                        break;
                        case 0x01:
                        sVersion = sVersion + "B";
                        break;
                        case 0x02:
                        sVersion = sVersion + "C";
                        break;
                        case 0x03:
                        sVersion = sVersion + "D";
                        break;
                        case 0x04:
                        sVersion = sVersion + "E";
                        break;
                        case 0x05:
                        sVersion = sVersion + "F";
                        break;
                        case 0x06:
                        sVersion = sVersion + "G";
                        break;
                        case 0x07:
                        sVersion = sVersion + "H";
                        break;
                        case 0x08:
                        sVersion = sVersion + "I";
                        break;
                        case 0x09:
                        sVersion = sVersion + "J";
                        break;
                        case 0x0A:
                        sVersion = sVersion + "K";
                        break;
                        case 0x0B:
                        sVersion = sVersion + "L";
                        break;
                        case 0x0C:
                        sVersion = sVersion + "M";
                        break;
                        case 0x0D:
                        sVersion = sVersion + "N";
                        break;
                        case 0x0E:
                        sVersion = sVersion + "O";
                        break;
                        case 0x0F:
                        sVersion = sVersion + "P";
                        break;
                        case 0x10:
                        sVersion = sVersion + "Q";
                        break;
                        case 0x11:
                        sVersion = sVersion + "R";
                        break;
                        case 0x12:
                        sVersion = sVersion + "S";
                        break;
                        case 0x13:
                        sVersion = sVersion + "T";
                        break;
                        case 0x14:
                        sVersion = sVersion + "U";
                        break;
                        case 0x15:
                        sVersion = sVersion + "V";
                        break;
                        case 0x16:
                        sVersion = sVersion + "W";
                        break;
                        case 0x17:
                        sVersion = sVersion + "X";
                        break;
                        case 0x18:
                        sVersion = sVersion + "Y";
                        break;
                        case 0x19:
                        sVersion = sVersion + "Z";
                        break;        
                        default:
                        sVersion = sVersion + "?";
                        break;
                        
                    }

            return sVersion;
        }

        public static void Readme_WhenErrorsOccur()
        {
        }

        public static void Readme_AboutIOModules()
        {
        }

        #endregion

        #endregion
    }
}
