/*
 * Reads diagnostic reports and PID loop records from a controller's memory map and writes PID
 * settings back, using block read and write requests at fixed 64-bit addresses. Each public method
 * holds objLock for its whole exchange and starts by checking bIsOpen. A failed check sets the
 * shared fault flags and message and calls LogErrorInformation before returning a negative status.
 * Every read is decoded from the shared byaryRx buffer before the next request is sent. A PID
 * record spans two memory regions, and ReadPid and WritePid use matching byte offsets within each.
 * The converters at the end build big-endian byte arrays for outgoing values.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Pelsarix.TorneRix
{
    public partial class JalvinixMMP
    {
        /// <summary>
        /// Read brain diagnostic information from V4-series processors
        /// </summary>
        /// <param name="info">stuructBrainDiagnosticInformation - contains device type,
        /// hardware address, network address, firmware version, and other information
        /// </param>
        /// <returns> 0 for success or <0 for failure
        /// </returns>
        public int ReadBrainDiagnosticInformation(out structBrainDiagnosticInformation info)
        {
            // Starts at -1 so an early exit on a closed object reports failure; after that, each
            // report's status replaces it.
            int i32Status = -1;

            // Held for the whole sequence because each reply is decoded from byaryRx, which the
            // next request overwrites. The goto jumps leave this block, and the lock statement
            // still releases the monitor on the way out.
            lock (objLock)
            {
                info = new structBrainDiagnosticInformation(); //initialize outputs so nothing is null when this is called
                // Sixteen slots, one for each 4-byte counter in the 0x40-byte report decoded last.
                info.u32aryModulesTimesDiscovered = new UInt32[16];
                // Only the 64-bit uptime branch fills this, so every other path leaves it empty
                // rather than null.
                info.sUpTime = "";

                // With the object closed, no report is requested and the caller gets -1 with only
                // the defaults above filled in.
                if (bIsOpen == false)
                {
                    bCommFault = true;
                    bProtocolFault = false;
                    bArgumentFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                    goto ExitReadBrain;
                }

                // First of a fixed sequence of reports, each with its own address and byte count.
                // Any negative status other than -10 ends the method with that status, and every
                // later field keeps its default.
                i32Status = BlockReadRequest(0xFFFFF0300080, 0x20, false);

                if (i32Status >= 0)
                {
                    //find null terminator
                    int i;
                    // Scans at most the 32 bytes requested. If no zero byte appears, i ends at 32
                    // and the whole block becomes the string.
                    for (i = 0; i < 32; i++)
                    {
                        if (byaryRx[i] == 0)
                            break;
                    }

                    info.sDevice = Encoding.ASCII.GetString(byaryRx, 0, i);
                }
                else if (i32Status == -10) //this report is not supported
                {
                    // A missing report still leaves a readable placeholder in the output.
                    info.sDevice = "Unknown";
                    // Cleared so the missing report is absorbed and the remaining reports are
                    // still read.
                    i32Status = 0;
                }
                else
                    goto ExitReadBrain;

                // A 16-byte text report, decoded the same way up to its first zero byte.
                i32Status = BlockReadRequest(0xFFFFF03000A0, 0x10, false);

                if (i32Status >= 0)
                {
                    //find null terminator
                    int i;
                    for (i = 0; i < 16; i++)
                    {
                        if (byaryRx[i] == 0)
                            break;
                    }

                    info.sFirmwareDate = Encoding.ASCII.GetString(byaryRx, 0, i);
                }
                else if (i32Status == -10) //this report is not supported
                {
                    info.sFirmwareDate = "Unknown";
                    i32Status = 0;
                }
                else
                    goto ExitReadBrain;

                //firmware time string
                i32Status = BlockReadRequest(0xFFFFF03000B0, 0x10, false);

                if (i32Status >= 0)
                {
                    //find null terminator
                    int i;
                    for (i = 0; i < 16; i++)
                    {
                        if (byaryRx[i] == 0)
                            break;
                    }

                    info.sFirmwareTime = Encoding.ASCII.GetString(byaryRx, 0, i);
                }
                else if (i32Status == -10) //this report is not supported
                {
                    info.sFirmwareTime = "Unknown";
                    i32Status = 0;
                }
                else
                    goto ExitReadBrain;

                //firmware version
                i32Status = BlockReadRequest(0xFFFFF030001C, 0x4, false);
                // NetworkToHostOrder applied to BitConverter.ToInt32 reads the four bytes as
                // big-endian on any host. For example, bytes 00 00 01 2C give 300.
                if (i32Status >= 0)
                    info.u32FirmwareVersion = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 0));
                else if (i32Status == -10) //this report is not supported
                {
                    // A zero version formats further down as "A0.0A".
                    info.u32FirmwareVersion = 0;
                    i32Status = 0;
                }
                else
                    goto ExitReadBrain;

                //IP Address
                i32Status = BlockReadRequest(0xFFFFF0300034, 0x4, false);
                // Stored as a big-endian number here; it is formatted as dotted text once all
                // counters are read.
                if (i32Status >= 0)
                    info.u32IpAddress = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 0));
                else if (i32Status == -10) //this report is not supported
                {
                    info.u32IpAddress = 0;
                    i32Status = 0;
                }
                else
                    goto ExitReadBrain;

                //Subnetwork Address
                i32Status = BlockReadRequest(0xFFFFF0300038, 0x4, false);
                if (i32Status >= 0)
                    info.u32SubnetworkAddress = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 0));
                else if (i32Status == -10) //this report is not supported
                {
                    info.u32SubnetworkAddress = 0;
                    i32Status = 0;
                }
                else
                    goto ExitReadBrain;

                //Scanner Flags
                i32Status = BlockReadRequest(i64cMMPScannerFlagRead, 0x4, false);
                // This report's address comes from a named constant rather than a literal, but it
                // is handled the same way as the others.
                if (i32Status >= 0)
                    info.u32ScannerFlags = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 0));
                else if (i32Status == -10) //this report is not supported
                {
                    info.u32ScannerFlags = 0;
                    i32Status = 0;
                }
                else
                    goto ExitReadBrain;

                //Channel 4 Digital Scan Count
                i32Status = BlockReadRequest(0xFFFFF030005C, 0x4, false);
                if (i32Status >= 0)
                    info.u324ChannelDigitalScanCount = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 0));
                else if (i32Status == -10) //this report is not supported
                {
                    info.u324ChannelDigitalScanCount = 0;
                    i32Status = 0;
                }
                else
                    goto ExitReadBrain;

                //Analog High Density Scan Count
                i32Status = BlockReadRequest(0xFFFFF0300060, 0x4, false);
                if (i32Status >= 0)
                    info.u32AnalogHighDensityScanCount = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 0));
                else if (i32Status == -10) //this report is not supported
                {
                    info.u32AnalogHighDensityScanCount = 0;
                    i32Status = 0;
                }
                else
                    goto ExitReadBrain;

                //Smart Modules Present
                i32Status = BlockReadRequest(0xFFFFF030007C, 0x4, false);
                if (i32Status >= 0)
                    info.u32SmartModulesPresent = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 0));
                else if (i32Status == -10) //this report is not supported
                {
                    info.u32SmartModulesPresent = 0;
                    i32Status = 0;
                }
                else
                    goto ExitReadBrain;

                //Errors
                //Ethernet Errors -  Late Collisions
                i32Status = BlockReadRequest(0xFFFFF0300070, 0x4, false);
                if (i32Status >= 0)
                    info.u32EthernetErrorsLateCollisions = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 0));
                else if (i32Status == -10) //this report is not supported
                {
                    info.u32EthernetErrorsLateCollisions = 0;
                    i32Status = 0;
                }
                else
                    goto ExitReadBrain;

                //Ethernet Errors -  Excessive Collisions
                i32Status = BlockReadRequest(0xFFFFF0300074, 0x4, false);
                if (i32Status >= 0)
                    info.u32EthernetErrorsExcessiveCollisions = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 0));
                else if (i32Status == -10) //this report is not supported
                {
                    info.u32EthernetErrorsExcessiveCollisions = 0;
                    i32Status = 0;
                }
                else
                    goto ExitReadBrain;

                //Ethernet Errors -  Others
                i32Status = BlockReadRequest(0xFFFFF0300078, 0x4, false);
                if (i32Status >= 0)
                    info.u32EthernetErrorsOthers = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 0));
                else if (i32Status == -10) //this report is not supported
                {
                    info.u32EthernetErrorsOthers = 0;
                    i32Status = 0;
                }
                else
                    goto ExitReadBrain;

                //generate firmware version string
                ASCIIEncoding oAsciiEncoding = new ASCIIEncoding();
                // Splits the version into bytes, least significant first, so index 0 is the low
                // byte and index 3 the high byte.
                Byte[] byaryVersion = new Byte[4];
                byaryVersion[0] = (Byte)(info.u32FirmwareVersion & 0xff);
                byaryVersion[1] = (Byte)((info.u32FirmwareVersion >> 8) & 0xff);
                byaryVersion[2] = (Byte)((info.u32FirmwareVersion >> 16) & 0xff);
                byaryVersion[3] = (Byte)((info.u32FirmwareVersion >> 24) & 0xff);

                // The second-lowest byte selects the stage letter; any value above 3 gives "X".
                switch (byaryVersion[1])
                {
                    case 0:
                        info.sFirmwareVersion = "A";  //alpha
                        break;
                    case 1:
                        info.sFirmwareVersion = "B";  //beta
                        break;
                    case 2:
                        info.sFirmwareVersion = "R";  //release candidate
                        break;
                    case 3:
                        info.sFirmwareVersion = "S";  //standard
                        break;
                    default:
                        info.sFirmwareVersion = "X";  //non-standard
                        break;
                }
                // High byte, then next byte, as major.minor. For 0x04020301, byte 1 is 3, giving
                // "S", then "4.2", and the build byte 1 becomes 'B', for "S4.2B".
                info.sFirmwareVersion += byaryVersion[3].ToString() + "." + byaryVersion[2].ToString();
                // Compound addition on a byte wraps modulo 256, and ASCIIEncoding turns bytes
                // above 0x7F into '?'. So 0 gives 'A' and 25 gives 'Z', but large build numbers do
                // not give letters.
                byaryVersion[0] += 65;  //ASCII 'A' for "build number"
                info.sFirmwareVersion += oAsciiEncoding.GetString(byaryVersion, 0, 1);

                //ip address
                Byte[] byaryIp = new Byte[4];
                byaryIp[0] = (Byte)(info.u32IpAddress & 0xff);
                byaryIp[1] = (Byte)((info.u32IpAddress >> 8) & 0xff);
                byaryIp[2] = (Byte)((info.u32IpAddress >> 16) & 0xff);
                byaryIp[3] = (Byte)((info.u32IpAddress >> 24) & 0xff);
                // Printed most significant byte first, the same order the value arrived in on the
                // wire.
                info.sIpAddress = byaryIp[3].ToString() + "." + byaryIp[2].ToString() + "." +
                    byaryIp[1].ToString() + "." + byaryIp[0].ToString();

                //subnetwork address
                Byte[] byarySub = new Byte[4];
                byarySub[0] = (Byte)(info.u32SubnetworkAddress & 0xff);
                byarySub[1] = (Byte)((info.u32SubnetworkAddress >> 8) & 0xff);
                byarySub[2] = (Byte)((info.u32SubnetworkAddress >> 16) & 0xff);
                byarySub[3] = (Byte)((info.u32SubnetworkAddress >> 24) & 0xff);
                info.sSubnetworkAddress = byarySub[3].ToString() + "." + byarySub[2].ToString() + "." +
                    byarySub[1].ToString() + "." + byarySub[0].ToString();

                //milliseconds since power up
                i32Status = BlockReadRequest(0xFFFFF0300228, 0x8, false);
                if (i32Status >= 0)
                {
                    // Eight bytes decoded through the Int64 overload, then reinterpreted as
                    // unsigned.
                    info.u64MsSincePowerup = (UInt64)IPAddress.NetworkToHostOrder(BitConverter.ToInt64(byaryRx, 0));

                    //Compute Days / Hours / Minutes / Seconds
                    UInt64 u64ms = info.u64MsSincePowerup;
                    // One day is 86,400,000 ms. Each following step subtracts the whole units
                    // already counted and divides the remainder by the next smaller unit.
                    UInt64 u64Days = u64ms / (1000ul * 60ul * 60ul * 24ul);

                    // Trace for 90,061,001 ms: 1 day leaves 3,661,001; 1 hour leaves 61,001; 1
                    // minute leaves 1,001; 1 second leaves a residual of 1.
                    UInt64 u64diff = u64ms - u64Days * 1000ul * 60ul * 60ul * 24ul;
                    UInt64 u64Hours = u64diff / (1000ul * 60ul * 60ul);

                    u64diff = u64diff - u64Hours * 1000ul * 60ul * 60ul;
                    UInt64 u64Minutes = u64diff / (1000ul * 60ul);

                    u64diff = u64diff - u64Minutes * 1000ul * 60ul;
                    // Whatever remains below 1000 ms becomes the fractional part of the seconds.
                    UInt64 u64Seconds = u64diff / 1000ul;

                    //compute residual
                    UInt64 u64resid = u64diff - u64Seconds * 1000ul;

                    //format string
                    string sElaps = "";
                    // Output starts at the largest nonzero unit. For example, 61,001 ms prints as
                    // "1 minutes 1.001 seconds", and 90,061,001 ms prints as "1 days 1 hours 1
                    // minutes 1.001 seconds".
                    if (u64Days != 0)
                    {
                        // Format "d03" pads the residual to three digits, so 5 ms prints as ".005"
                        // rather than ".5".
                        sElaps = u64Days.ToString() + " days " +
                            u64Hours.ToString() + " hours " +
                            u64Minutes.ToString() + " minutes " +
                            u64Seconds.ToString() + "." + u64resid.ToString("d03") + " seconds";
                    }
                    else if (u64Hours != 0)
                    {
                        sElaps = u64Hours.ToString() + " hours " +
                            u64Minutes.ToString() + " minutes " +
                            u64Seconds.ToString() + "." + u64resid.ToString("d03") + " seconds";
                    }
                    else if (u64Minutes != 0)
                    {
                        sElaps = u64Minutes.ToString() + " minutes " +
                            u64Seconds.ToString() + "." + u64resid.ToString("d03") + " seconds";
                    }
                    else
                    {
                        // With under a minute of uptime, only seconds are shown; 0 ms prints
                        // "0.000 seconds".
                        sElaps = u64Seconds.ToString() + "." + u64resid.ToString("d03") + " seconds";
                    }

                    //assign text elaspsed to string
                    info.sUpTime = sElaps;

                    //estimate time of last restart (will be off by time to transfer this report to controller)
                    DateTime dt = DateTime.Now;
                    // The cast to double is required because C# has no unary minus for ulong. The
                    // result is taken from the local clock.
                    DateTime dtRestart = dt.AddMilliseconds(-(double)info.u64MsSincePowerup);
                    // Formatted with the current culture's default date and time pattern.
                    info.sEstimatedRestartTime = dtRestart.ToString();
                }
                else if (i32Status == -10)  //older reports only have a 1 second granularity
                {
                    // Fallback 4-byte counter. This branch sets only u32MsSincePowerup, so sUpTime
                    // stays empty and no restart estimate is made from it.
                    i32Status = BlockReadRequest(0xFFFFF030010C, 0x4, false);
                    if (i32Status >= 0)
                    {
                        // Read as a 32-bit count; u64MsSincePowerup keeps its default of zero on
                        // this path.
                        info.u32MsSincePowerup = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 0));
                    }
                    else if (i32Status == -10)  //guess this report doesn't exist either...
                    {
                        // Neither uptime report exists, so every uptime field is explicitly reset
                        // and the sequence continues.
                        info.u64MsSincePowerup = 0;
                        info.u32MsSincePowerup = 0;
                        info.sUpTime = "";
                        info.sEstimatedRestartTime = "";
                        i32Status = 0;
                    }
                    else
                        goto ExitReadBrain;
                }
                else
                    goto ExitReadBrain;

                // Read regardless of which uptime report succeeded. When this one is supported,
                // its restart estimate replaces any estimate made from the millisecond count
                // above.
                i32Status = BlockReadRequest(0xFFFFF0300160, 0x4, false);
                if (i32Status >= 0)
                {
                    info.u32SecondsSincePowerup = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 0));

                    //estimate time of last restart (will be off by time to transfer this report to controller)
                    DateTime dt = DateTime.Now;
                    // Unary minus on a uint yields a long in C#, so the count becomes a negative
                    // offset instead of wrapping.
                    DateTime dtRestart = dt.AddSeconds(-info.u32SecondsSincePowerup);
                    info.sEstimatedRestartTime = dtRestart.ToString();
                }
                else if (i32Status == -10)  //this report is not supported
                {
                    info.u32SecondsSincePowerup = 0;
                    i32Status = 0;
                }
                else
                    goto ExitReadBrain;

                // One 8-byte read holds two 32-bit counters, at byte offsets 0 and 4.
                i32Status = BlockReadRequest(0xFFFFF0300100, 0x8, false);
                if (i32Status >= 0)
                {
                    // The second counter of the pair comes from bytes 4 to 7 of the same reply.
                    info.u32ArcnetReconfigsDetected = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 0));
                    info.u32ArcnetReconfigInitatedbyIoUnit = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 4));
                }
                else if (i32Status == -10)  //this report is not supported
                {
                    info.u32ArcnetReconfigsDetected = 0;
                    info.u32ArcnetReconfigInitatedbyIoUnit = 0;
                    i32Status = 0;
                }
                else
                    goto ExitReadBrain;

                //Ethernet Errors -  MAC Resets
                i32Status = BlockReadRequest(0xFFFFF0300110, 0x4, false);
                if (i32Status >= 0)
                    info.u32EthernetMACResets = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 0));
                else if (i32Status == -10)  //this report is not supported
                {
                    info.u32EthernetMACResets = 0;
                    i32Status = 0;
                }
                else
                    goto ExitReadBrain;

                // Two more 32-bit counters packed into one 8-byte report, at offsets 0 and 4.
                i32Status = BlockReadRequest(0xFFFFF0300114, 0x8, false);
                if (i32Status >= 0)
                {
                    info.u32DigitalOutputResets = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 0));
                    info.u32DigitalInterruptFailures = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 4));
                }
                else if (i32Status == -10)  //this report is not supported
                {
                    info.u32DigitalOutputResets = 0;
                    info.u32DigitalInterruptFailures = 0;
                    i32Status = 0;
                }
                else
                    goto ExitReadBrain;

                // Twelve bytes decode as three 32-bit counters at offsets 0, 4 and 8.
                i32Status = BlockReadRequest(0xFFFFF0300120, 0xc, false);

                if (i32Status >= 0)
                {
                    info.u32ArcnetTransmitAttempts = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 0));
                    info.u32ArcnetOther = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 4));
                    info.u32ArcnetAcks = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 8));
                }
                else if (i32Status == -10)  //this report is not supported
                {
                    info.u32ArcnetTransmitAttempts = 0;
                    info.u32ArcnetOther = 0;
                    info.u32ArcnetAcks = 0;
                    i32Status = 0;
                }
                else
                    goto ExitReadBrain;

                // Same three-counter layout at offsets 0, 4 and 8.
                i32Status = BlockReadRequest(0xFFFFF0300130, 0xc, false);
                if (i32Status >= 0)
                {
                    info.u32ArcnetTimeoutValue = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 0));
                    info.u32ArcnetTimeouts = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 4));
                    info.u32ArcnetReceiveInterrupts = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, 8));
                }
                else if (i32Status == -10)  //this report is not supported
                {
                    info.u32ArcnetTimeoutValue = 0;
                    info.u32ArcnetTimeouts = 0;
                    info.u32ArcnetReceiveInterrupts = 0;
                    i32Status = 0;
                }
                else
                    goto ExitReadBrain;

                // 0x40 bytes are 16 counters of 4 bytes each, matching the array allocated at the
                // start.
                i32Status = BlockReadRequest(0xFFFFF03000C0, 0x40, false);

                if (i32Status >= 0)
                {
                    // Slot i comes from bytes i*4 to i*4+3; for example, slot 3 uses bytes 12 to
                    // 15.
                    for (int i = 0; i < info.u32aryModulesTimesDiscovered.Length; i++)
                        info.u32aryModulesTimesDiscovered[i] = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byaryRx, i * 4));
                }
                else if (i32Status == -10)  //this report is not supported
                {
                    // Zeros the slots explicitly so the absence of the report is visible as
                    // all-zero counts.
                    for (int i = 0; i < info.u32aryModulesTimesDiscovered.Length; i++)
                        info.u32aryModulesTimesDiscovered[i] = 0;
                    i32Status = 0;
                }
                else
                    goto ExitReadBrain;

                // Reached only after every report succeeded or was absorbed, so any positive
                // status from the last read is reported as exactly 0.
                i32Status = 0;
            }
        // The label lies outside the lock, so every goto path above releases objLock before
        // returning.
        ExitReadBrain:
            return i32Status;
        }

        //--------------------------
        //PID Control
        //--------------------------

        /// <summary>
        /// Reads the number of PIDs present in the controller
        /// </summary>
        /// <param name="i32PidQuantity">int - quantity of PIDs present in the controller
        /// </param>
        /// <returns> 0 for success or <0 for failure
        /// </returns>
        public int ReadPidQuantity(out int i32PidQuantity)
        {
            // Stays -1 on the closed-object path.
            int i32Status = -1;
            // Assigned before any exit, so callers see 0 whenever the read does not complete.
            i32PidQuantity = 0;

            lock (objLock)
            {

                //check class wide variables
                if (bIsOpen == false)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                    goto ExitReadPidQuantity;
                }

                // Reads one 32-bit value.
                i32Status = BlockReadRequest(i64cMmpPidQuantityAddress, sizeof(int), true);

                // Unlike the diagnostic reads, any nonzero status here counts as failure,
                // including a positive one.
                if (i32Status != 0)
                    goto ExitReadPidQuantity;

                // Taken from the first four bytes of the reply.
                i32PidQuantity = NetworkBytesToInt32(byaryRx, 0);
            }

        ExitReadPidQuantity:
            return i32Status;
        }

        /// <summary>
        /// Reads the data for a particular PID in the controller
        /// </summary>
        /// <param name="i32PidIndex"> 0-based index of PID to read
        /// </param>
        /// <param name="PidData">stPid - stucture with PidData
        /// </param>
        /// <returns> 0 for success or <0 for failure
        /// </returns>
        public int ReadPid(int i32PidIndex, out stPid PidData)
        {
            int i32Status = -1;
            // Created before any exit so the out parameter is always assigned, even on failure.
            PidData = new stPid();

            lock (objLock)
            {
                //check class wide variables
                if (bIsOpen == false)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                    goto ExitReadPid;
                }

                // Rejected here because the division and remainder below would otherwise produce
                // negative groups and slots.
                if (i32PidIndex < 0)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "A negative PID index.";
                    LogErrorInformation();
                    goto ExitReadPid;
                }

                // PIDs are read in groups of eight records. For example, index 10 gives group 1
                // and slot 2.
                int i32BlockIndex = i32PidIndex / 8;
                int i32SubIndex = i32PidIndex % 8;

                // The group's start plus the slot offset computed below equals base + index *
                // size. For index 10 that is base + 8*size + 2*size = base + 10*size, the same
                // per-index address WritePid uses.
                Int64 i64Pid1Address = i32BlockIndex * 8 * i32cMmpPid1BlockSize + i64cMmpPid1Base;
                // The whole group of eight records is read, and the wanted record is then picked
                // out at its slot offset.
                int i32Pid1Length = i32cMmpPid1BlockSize * 8;
                int i32Pid1Offset = i32SubIndex * i32cMmpPid1BlockSize;

                Int64 i64Pid2Address = i32BlockIndex * 8 * i32cMmpPid2BlockSize + i64cMmpPid2Base;
                int i32Pid2Length = i32cMmpPid2BlockSize * 8;
                int i32Pid2Offset = i32SubIndex * i32cMmpPid2BlockSize;

                //first batch of information from memory block 0
                i32Status = BlockReadRequest(i64Pid1Address, i32Pid1Length, true);

                if (i32Status != 0)
                    goto ExitReadPid;

                // First-region layout from the slot start: error at 0, gain contribution at 4,
                // integral contribution at 8, derivative contribution at 12, current integral at
                // 16.
                PidData.f32Error = NetworkBytesToSingle(byaryRx, i32Pid1Offset);
                i32Pid1Offset += sizeof(float);

                PidData.f32GainContribution = NetworkBytesToSingle(byaryRx, i32Pid1Offset);
                i32Pid1Offset += sizeof(float);

                PidData.f32IntegralContribution = NetworkBytesToSingle(byaryRx, i32Pid1Offset);
                i32Pid1Offset += sizeof(float);

                PidData.f32DerivativeContribution = NetworkBytesToSingle(byaryRx, i32Pid1Offset);
                i32Pid1Offset += sizeof(float);

                PidData.f32CurrentIntegral = NetworkBytesToSingle(byaryRx, i32Pid1Offset);
                // Moves 20 bytes: the current integral's own 4 bytes plus 16 bytes not decoded
                // here. This puts the scan counter at slot byte 36 and the status bits at 40.
                i32Pid1Offset += 20;

                PidData.u32ScanCounter = (UInt32)NetworkBytesToInt32(byaryRx, i32Pid1Offset);
                i32Pid1Offset += sizeof(UInt32);

                UInt32 u32bits = (UInt32)NetworkBytesToInt32(byaryRx, i32Pid1Offset);
                // Only bits 0 to 2 are interpreted; all other bits of the word are ignored.
                PidData.bInputBelowLowScale = (u32bits & 0x01) != 0;
                PidData.bInputAboveHighScale = (u32bits & 0x02) != 0;
                PidData.bOutputForced = (u32bits & 0x04) != 0;

                // WritePid stores the supervisory input at offset 56 of the slot.
                PidData.f32SupervisoryInputToPid = NetworkBytesToSingle(byaryRx, i32SubIndex * i32cMmpPid1BlockSize + 56);

                //second batch of information from memory block 1
                i32Status = BlockReadRequest(i64Pid2Address, i32Pid2Length, true);

                // byaryRx now holds the second region's group, so every first-region field must
                // already have been decoded.
                if (i32Status != 0)
                    goto ExitReadPid;

                // Second-region layout: these floats sit at 0, 4, 8 and so on up to 64, in the
                // same order WritePid packs them.
                PidData.f32ProcessVariableOrInput = NetworkBytesToSingle(byaryRx, i32Pid2Offset);
                i32Pid2Offset += sizeof(float);

                PidData.f32Setpoint = NetworkBytesToSingle(byaryRx, i32Pid2Offset);
                i32Pid2Offset += sizeof(float);

                PidData.f32CurrentFeedForwardContribution = NetworkBytesToSingle(byaryRx, i32Pid2Offset);
                i32Pid2Offset += sizeof(float);

                PidData.f32CurrentOutput = NetworkBytesToSingle(byaryRx, i32Pid2Offset);
                i32Pid2Offset += sizeof(float);

                PidData.f32GainParameter = NetworkBytesToSingle(byaryRx, i32Pid2Offset);
                i32Pid2Offset += sizeof(float);

                PidData.f32IntegralParameter = NetworkBytesToSingle(byaryRx, i32Pid2Offset);
                i32Pid2Offset += sizeof(float);

                PidData.f32DerivativeParameter = NetworkBytesToSingle(byaryRx, i32Pid2Offset);
                i32Pid2Offset += sizeof(float);

                PidData.f32FeedForwardGainParameter = NetworkBytesToSingle(byaryRx, i32Pid2Offset);
                i32Pid2Offset += sizeof(float);

                PidData.f32MaximumOutputChange = NetworkBytesToSingle(byaryRx, i32Pid2Offset);
                i32Pid2Offset += sizeof(float);

                PidData.f32MinimumOutputChange = NetworkBytesToSingle(byaryRx, i32Pid2Offset);
                i32Pid2Offset += sizeof(float);

                PidData.f32InputLowRange = NetworkBytesToSingle(byaryRx, i32Pid2Offset);
                i32Pid2Offset += sizeof(float);

                PidData.f32InputHighRange = NetworkBytesToSingle(byaryRx, i32Pid2Offset);
                i32Pid2Offset += sizeof(float);

                PidData.f32OutputLowerClamp = NetworkBytesToSingle(byaryRx, i32Pid2Offset);
                i32Pid2Offset += sizeof(float);

                PidData.f32OutputUpperClamp = NetworkBytesToSingle(byaryRx, i32Pid2Offset);
                i32Pid2Offset += sizeof(float);

                PidData.f32PidScanTimeSeconds = NetworkBytesToSingle(byaryRx, i32Pid2Offset);
                i32Pid2Offset += sizeof(float);

                PidData.f32InputLowOutputForceValue = NetworkBytesToSingle(byaryRx, i32Pid2Offset);
                i32Pid2Offset += sizeof(float);

                PidData.f32InputHighOutputForceValue = NetworkBytesToSingle(byaryRx, i32Pid2Offset);
                i32Pid2Offset += sizeof(float);

                // Three 32-bit address words at slot bytes 68, 72 and 76, then the algorithm at
                // 80.
                PidData.u32InputSourceJalvinixMmpAddress = (UInt32)NetworkBytesToInt32(byaryRx, i32Pid2Offset);
                i32Pid2Offset += sizeof(UInt32);

                PidData.u32SetpointSourceJalvinixMmpAddress = (UInt32)NetworkBytesToInt32(byaryRx, i32Pid2Offset);
                i32Pid2Offset += sizeof(UInt32);

                PidData.u32OutputDestinationJalvinixMmpAddress = (UInt32)NetworkBytesToInt32(byaryRx, i32Pid2Offset);
                i32Pid2Offset += sizeof(UInt32);

                // The raw integer is cast directly, so a value outside the enum's defined members
                // still comes through unchanged.
                PidData.eAlgorithm = (ePidAlgorithm)NetworkBytesToInt32(byaryRx, i32Pid2Offset);
                i32Pid2Offset += sizeof(Int32);

                u32bits = (UInt32)NetworkBytesToInt32(byaryRx, i32Pid2Offset);
                i32Pid2Offset += sizeof(Int32);
                // Only exactly 1 counts as manual; any other value reads as automatic.
                PidData.bInManualMode = (u32bits == 1);

                // The flags word is at byte 92, four bytes past the current position of 88. The
                // offset then jumps 12 bytes to 100, also skipping the complement word at 96 that
                // WritePid writes.
                u32bits = (UInt32)NetworkBytesToInt32(byaryRx, i32Pid2Offset + sizeof(Int32));
                i32Pid2Offset += sizeof(Int32) + sizeof(Int32) + sizeof(Int32);
                PidData.bSquareRootOfInput = (u32bits & 0x01) != 0;
                PidData.bForceOutputWhenInputOutOfRange = (u32bits & 0x02) != 0;
                PidData.bSwitchToManualWhenInputOutOfRange = (u32bits & 0x04) != 0;

                // Current input at slot byte 100 and current setpoint at 104 close the record.
                PidData.f32CurrentInput = NetworkBytesToSingle(byaryRx, i32Pid2Offset);
                i32Pid2Offset += sizeof(float);

                PidData.f32CurrentSetpoint = NetworkBytesToSingle(byaryRx, i32Pid2Offset);
            }

        ExitReadPid:
            return i32Status;
        }

        /// <summary>
        /// Writes the data for a particular PID in the controller
        /// </summary>
        /// <param name="i32PidIndex"> 0-based index of PID to read
        /// </param>
        /// <param name="PidData">stPid - stucture with PidData
        /// </param>
        /// <param name="eWriteOption"> ePidWriteOptions - allows writing single variables or entire structure
        /// </param>
        /// <returns> 0 for success or <0 for failure
        /// </returns>
        public int WritePid(int i32PidIndex, stPid PidData, ePidWriteOptions eWriteOption)
        {
            int i32Status = -1;

            lock (objLock)
            {
                //check class wide variables
                if (bIsOpen == false)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "Object is not open.";
                    LogErrorInformation();
                    goto ExitWritePid;
                }

                if (i32PidIndex < 0)
                {
                    bCommFault = true;
                    bArgumentFault = false;
                    bProtocolFault = false;
                    sFaultMessage = "A negative PID index.";
                    LogErrorInformation();
                    goto ExitWritePid;
                }

                //generate block 2 address (a.k.a. Block 1 since there is no 0)
                Int64 i64WriteAddress = i32PidIndex * i32cMmpPid2BlockSize + i64cMmpPid2Base;

                //generate block 1 address (false 0)
                Int64 i64SupervisorAddress = i32PidIndex * i32cMmpPid1BlockSize + i64cMmpPid1Base;

                //allocate write buffer
                Byte[] byaryPidBlock = new Byte[i32cMmpPid2BlockSize];

                //variables just to prepare for transfers
                Byte[] byaryData = null;
                // Every field is copied at the same offset it occupies in the controller's second
                // region. This lets each case below use one offset for both the device address and
                // the slice of this buffer.
                int i32Offset = 0;


                //all this has to be done because the controller memory layout is different than the PC structure.
                //the blocks have to be put together piece by piece and line up with the controller layout.

                byaryData = SingleToNetworkBytes(PidData.f32ProcessVariableOrInput);
                // Each float becomes four big-endian bytes, so the offsets run 0, 4, 8 and onward
                // in step with ReadPid's decoding.
                Array.Copy(byaryData, 0, byaryPidBlock, i32Offset, byaryData.Length);
                i32Offset += byaryData.Length;

                byaryData = SingleToNetworkBytes(PidData.f32Setpoint);
                Array.Copy(byaryData, 0, byaryPidBlock, i32Offset, byaryData.Length);
                i32Offset += byaryData.Length;

                byaryData = SingleToNetworkBytes(PidData.f32CurrentFeedForwardContribution);
                Array.Copy(byaryData, 0, byaryPidBlock, i32Offset, byaryData.Length);
                i32Offset += byaryData.Length;

                byaryData = SingleToNetworkBytes(PidData.f32CurrentOutput);
                Array.Copy(byaryData, 0, byaryPidBlock, i32Offset, byaryData.Length);
                i32Offset += byaryData.Length;

                byaryData = SingleToNetworkBytes(PidData.f32GainParameter);
                Array.Copy(byaryData, 0, byaryPidBlock, i32Offset, byaryData.Length);
                i32Offset += byaryData.Length;

                byaryData = SingleToNetworkBytes(PidData.f32IntegralParameter);
                Array.Copy(byaryData, 0, byaryPidBlock, i32Offset, byaryData.Length);
                i32Offset += byaryData.Length;

                byaryData = SingleToNetworkBytes(PidData.f32DerivativeParameter);
                Array.Copy(byaryData, 0, byaryPidBlock, i32Offset, byaryData.Length);
                i32Offset += byaryData.Length;

                byaryData = SingleToNetworkBytes(PidData.f32FeedForwardGainParameter);
                Array.Copy(byaryData, 0, byaryPidBlock, i32Offset, byaryData.Length);
                i32Offset += byaryData.Length;

                byaryData = SingleToNetworkBytes(PidData.f32MaximumOutputChange);
                Array.Copy(byaryData, 0, byaryPidBlock, i32Offset, byaryData.Length);
                i32Offset += byaryData.Length;

                byaryData = SingleToNetworkBytes(PidData.f32MinimumOutputChange);
                Array.Copy(byaryData, 0, byaryPidBlock, i32Offset, byaryData.Length);
                i32Offset += byaryData.Length;

                byaryData = SingleToNetworkBytes(PidData.f32InputLowRange);
                Array.Copy(byaryData, 0, byaryPidBlock, i32Offset, byaryData.Length);
                i32Offset += byaryData.Length;

                byaryData = SingleToNetworkBytes(PidData.f32InputHighRange);
                Array.Copy(byaryData, 0, byaryPidBlock, i32Offset, byaryData.Length);
                i32Offset += byaryData.Length;

                byaryData = SingleToNetworkBytes(PidData.f32OutputLowerClamp);
                Array.Copy(byaryData, 0, byaryPidBlock, i32Offset, byaryData.Length);
                i32Offset += byaryData.Length;

                byaryData = SingleToNetworkBytes(PidData.f32OutputUpperClamp);
                Array.Copy(byaryData, 0, byaryPidBlock, i32Offset, byaryData.Length);
                i32Offset += byaryData.Length;

                byaryData = SingleToNetworkBytes(PidData.f32PidScanTimeSeconds);
                Array.Copy(byaryData, 0, byaryPidBlock, i32Offset, byaryData.Length);
                i32Offset += byaryData.Length;

                byaryData = SingleToNetworkBytes(PidData.f32InputLowOutputForceValue);
                Array.Copy(byaryData, 0, byaryPidBlock, i32Offset, byaryData.Length);
                i32Offset += byaryData.Length;

                byaryData = SingleToNetworkBytes(PidData.f32InputHighOutputForceValue);
                Array.Copy(byaryData, 0, byaryPidBlock, i32Offset, byaryData.Length);
                i32Offset += byaryData.Length;

                // The unsigned address words are cast to int only to reuse the Int32 converter;
                // the bit pattern is unchanged.
                byaryData = Int32ToNetworkBytes((int)PidData.u32InputSourceJalvinixMmpAddress);
                Array.Copy(byaryData, 0, byaryPidBlock, i32Offset, byaryData.Length);
                i32Offset += byaryData.Length;

                byaryData = Int32ToNetworkBytes((int)PidData.u32SetpointSourceJalvinixMmpAddress);
                Array.Copy(byaryData, 0, byaryPidBlock, i32Offset, byaryData.Length);
                i32Offset += byaryData.Length;

                byaryData = Int32ToNetworkBytes((int)PidData.u32OutputDestinationJalvinixMmpAddress);
                Array.Copy(byaryData, 0, byaryPidBlock, i32Offset, byaryData.Length);
                i32Offset += byaryData.Length;

                byaryData = Int32ToNetworkBytes((int)PidData.eAlgorithm);
                Array.Copy(byaryData, 0, byaryPidBlock, i32Offset, byaryData.Length);
                i32Offset += byaryData.Length;

                // Stored as 1 or 0, matching ReadPid's test for exactly 1.
                int i32Temp = PidData.bInManualMode ? 1 : 0;
                byaryData = Int32ToNetworkBytes(i32Temp);
                Array.Copy(byaryData, 0, byaryPidBlock, i32Offset, byaryData.Length);
                i32Offset += byaryData.Length;

                // Bytes 88 to 91 are skipped and stay zero from the array allocation, so
                // InitializeAll writes zero there.
                i32Offset += 4;

                i32Temp = 0;
                // Flag bits 0x01, 0x02 and 0x04 match the masks ReadPid applies to the word at
                // byte 92.
                i32Temp |= (PidData.bSquareRootOfInput) ? 0x01 : 0;
                i32Temp |= (PidData.bForceOutputWhenInputOutOfRange) ? 0x02 : 0;
                i32Temp |= (PidData.bSwitchToManualWhenInputOutOfRange) ? 0x04 : 0;
                byaryData = Int32ToNetworkBytes(i32Temp);
                Array.Copy(byaryData, 0, byaryPidBlock, i32Offset, byaryData.Length);
                i32Offset += byaryData.Length;

                // The bitwise complement of the flags goes at byte 96. For example, flags 0x05 are
                // followed by 0xFFFFFFFA.
                byaryData = Int32ToNetworkBytes(~i32Temp);
                Array.Copy(byaryData, 0, byaryPidBlock, i32Offset, byaryData.Length);
                i32Offset += byaryData.Length;

                // Current input at 100 and current setpoint at 104 complete a 108-byte layout.
                byaryData = SingleToNetworkBytes(PidData.f32CurrentInput);
                Array.Copy(byaryData, 0, byaryPidBlock, i32Offset, byaryData.Length);
                i32Offset += byaryData.Length;

                byaryData = SingleToNetworkBytes(PidData.f32CurrentSetpoint);
                Array.Copy(byaryData, 0, byaryPidBlock, i32Offset, byaryData.Length);
                i32Offset += byaryData.Length;

                //check which option chosen by user
                Int64 i64Offset = 0;

                //now write data to controller
                switch (eWriteOption)
                {
                    // Writes the whole assembled block in one request, including every field and
                    // the zero gap.
                    case ePidWriteOptions.InitializeAll:
                        i32Status = BlockWriteRequest(i64WriteAddress + i64Offset, byaryPidBlock, 0, i32cMmpPid2BlockSize);
                        break;

                    case ePidWriteOptions.ProcessVariable:
                        i64Offset = 0;
                        // Each single-field option writes only its slice, starting at the same
                        // offset in the buffer and in the device record. The rest of the assembled
                        // block is not sent.
                        i32Status = BlockWriteRequest(i64WriteAddress + i64Offset, byaryPidBlock, (int)i64Offset, sizeof(float));
                        break;

                    case ePidWriteOptions.Setpoint:
                        i64Offset = 4;
                        i32Status = BlockWriteRequest(i64WriteAddress + i64Offset, byaryPidBlock, (int)i64Offset, sizeof(float));
                        break;

                    case ePidWriteOptions.PCoefficient:
                        i64Offset = 16;
                        i32Status = BlockWriteRequest(i64WriteAddress + i64Offset, byaryPidBlock, (int)i64Offset, sizeof(float));
                        break;

                    case ePidWriteOptions.ICoefficient:
                        i64Offset = 20;
                        i32Status = BlockWriteRequest(i64WriteAddress + i64Offset, byaryPidBlock, (int)i64Offset, sizeof(float));
                        break;

                    case ePidWriteOptions.DCoefficient:
                        i64Offset = 24;
                        i32Status = BlockWriteRequest(i64WriteAddress + i64Offset, byaryPidBlock, (int)i64Offset, sizeof(float));
                        break;

                    case ePidWriteOptions.FFGain:
                        i64Offset = 28;
                        i32Status = BlockWriteRequest(i64WriteAddress + i64Offset, byaryPidBlock, (int)i64Offset, sizeof(float));
                        break;

                    case ePidWriteOptions.OutputChangesAllowed:
                        i64Offset = 32;
                        // Eight bytes: the maximum output change at 32, then the minimum at 36.
                        i32Status = BlockWriteRequest(i64WriteAddress + i64Offset, byaryPidBlock, (int)i64Offset, 2 * sizeof(float));
                        break;

                    case ePidWriteOptions.ProcessVariableClamps:
                        i64Offset = 40;
                        // Input low range at 40 and input high range at 44.
                        i32Status = BlockWriteRequest(i64WriteAddress + i64Offset, byaryPidBlock, (int)i64Offset, 2 * sizeof(float));
                        break;

                    case ePidWriteOptions.OutputClamps:
                        i64Offset = 48;
                        i32Status = BlockWriteRequest(i64WriteAddress + i64Offset, byaryPidBlock, (int)i64Offset, 2 * sizeof(float));
                        break;

                    case ePidWriteOptions.Scantime:
                        i64Offset = 56;
                        // Second region's byte 56. This is a different location from
                        // SupervisorPidInput's byte 56, which lives in the first region.
                        i32Status = BlockWriteRequest(i64WriteAddress + i64Offset, byaryPidBlock, (int)i64Offset, sizeof(float));
                        break;

                    case ePidWriteOptions.OutputForceValuesWhenInputOutOfRange:
                        i64Offset = 60;
                        // Force values for input below range at 60 and above range at 64.
                        i32Status = BlockWriteRequest(i64WriteAddress + i64Offset, byaryPidBlock, (int)i64Offset, 2 * sizeof(float));
                        break;

                    case ePidWriteOptions.ProcessVariableJalvinixMmpAddress:
                        i64Offset = 68;
                        i32Status = BlockWriteRequest(i64WriteAddress + i64Offset, byaryPidBlock, (int)i64Offset, sizeof(Int32));
                        break;

                    case ePidWriteOptions.SetpointJalvinixMmpAddress:
                        i64Offset = 72;
                        i32Status = BlockWriteRequest(i64WriteAddress + i64Offset, byaryPidBlock, (int)i64Offset, sizeof(Int32));
                        break;

                    case ePidWriteOptions.OutputJalvinixMmpAddress:
                        i64Offset = 76;
                        i32Status = BlockWriteRequest(i64WriteAddress + i64Offset, byaryPidBlock, (int)i64Offset, sizeof(Int32));
                        break;

                    case ePidWriteOptions.PidAlgorithm:
                        i64Offset = 80;
                        i32Status = BlockWriteRequest(i64WriteAddress + i64Offset, byaryPidBlock, (int)i64Offset, sizeof(Int32));
                        break;

                    case ePidWriteOptions.PidAutoManualMode:
                        i64Offset = 84;
                        i32Status = BlockWriteRequest(i64WriteAddress + i64Offset, byaryPidBlock, (int)i64Offset, sizeof(Int32));
                        break;

                    case ePidWriteOptions.ConfigurationFlags:
                        i64Offset = 92;
                        // Covers both the flags word at 92 and its complement at 96, so the pair
                        // is updated together.
                        i32Status = BlockWriteRequest(i64WriteAddress + i64Offset, byaryPidBlock, (int)i64Offset, 2 * sizeof(Int32));
                        break;

                    case ePidWriteOptions.SupervisorPidInput:
                        //this one is a member of block 0
                        i64Offset = 56;
                        // Encoded on its own and written from offset 0 of its own four bytes,
                        // since this field is not part of the assembled second-region buffer.
                        byaryData = SingleToNetworkBytes(PidData.f32SupervisoryInputToPid);
                        i32Status = BlockWriteRequest(i64SupervisorAddress + i64Offset, byaryData, 0, sizeof(float));
                        break;

                    default:
                        // An unrecognised option returns -1 directly, skipping the fault flags and
                        // logging below.
                        i32Status = -1;
                        goto ExitWritePid;
                }

                // Any nonzero result is logged with the PID index and option name, then returned
                // to the caller as is.
                if (i32Status != 0)
                {
                    bCommFault = false;
                    bArgumentFault = true;
                    bProtocolFault = false;
                    sFaultMessage = "Writing PID Index " + i32PidIndex.ToString() +
                        " option " + eWriteOption.ToString() + " failed.";
                    LogErrorInformation();
                }
            }

        // The label sits outside the lock, so every exit path releases objLock.
        ExitWritePid:
            return i32Status;
        }

        /// <summary>
        /// Reinterprets the float's IEEE 754 bits as an int and puts them in network order. For
        /// example, 1.0f (bits 0x3F800000) becomes bytes 3F 80 00 00 on any host.
        /// </summary>
        internal Byte[] SingleToNetworkBytes(float f32Value)
        {
            return BitConverter.GetBytes(
                IPAddress.HostToNetworkOrder(
                    BitConverter.ToInt32(
                        BitConverter.GetBytes(f32Value), 0)));
        }

        /// <summary>
        /// Returns four bytes, most significant first; for example, 1 becomes 00 00 00 01.
        /// </summary>
        internal Byte[] Int32ToNetworkBytes(Int32 i32Value)
        {
            return BitConverter.GetBytes(
                IPAddress.HostToNetworkOrder(i32Value));
        }

        internal Byte[] UInt32ToNetworkBytes(UInt32 u32Value)
        {
            // The casts keep the bit pattern in the default unchecked context. For example,
            // 0xFFFFFFFE becomes FE reversed into FF FF FF FE.
            return BitConverter.GetBytes(
                (UInt32)IPAddress.HostToNetworkOrder(
                    (int)u32Value));
        }

        /// <summary>
        /// Returns eight bytes, most significant first; for example, 1 becomes seven 00 bytes
        /// followed by 01.
        /// </summary>
        internal Byte[] Int64ToNetworkBytes(Int64 i64Value)
        {
            return BitConverter.GetBytes(
                    IPAddress.HostToNetworkOrder(i64Value));
        }
    }
}
