using System;
using System.IO.Ports;
using System.Threading;
using System.Diagnostics;
namespace Pelsarix.SerialCommunications {
    
    
    /// <summary>
    /// A Collection of utility methods to support serial communications.
    /// </summary>
    internal class O22Serial {
        
        internal SerialPort port;
        internal string sExceptionMessage = "";
        internal bool bIsUsb;



        /// <summary>
        /// Estimate the time for a byte to transmit
        /// Formula is based on a 1 start, 8 data, 1 stop bits per byte
        /// 10 / 2, 400 = 4.1666 ms
        /// 10 / 4, 800 = 2.0833 ms
        /// 10 / 9, 600 = 1.0417 ms
        /// 10 / 19,200 = 0.5208 ms
        /// 10 / 28,800 = 0.3472 ms
        /// 10 / 38,400 = 0.2604 ms
        /// 10 / 57,600 = 0.1736 ms
        /// 10 / 115,200= 0.0868 ms
        /// </summary>
        /// <param name="i32BaudRate">Value of the Baud Rate</param>
        /// <returns>Time for one byte in seconds</returns>
        internal static double AnticipatedByteTimeSeconds(int i32BaudRate) {
           
            // The 10 bits are one start, eight data and one stop bit; at 9600 baud this gives 10 /
            // 9600 = 0.00104 s. A baud rate of zero would divide by zero.
            return (10.0 / (double)i32BaudRate);
        }


        
        /// <summary>
        /// Return the exception message when an exception has occurred.
        /// </summary>
        internal string ExceptionMessage {
            get {
                return (this.sExceptionMessage);
            }
        }


        /// <summary>
        /// Gets the open/closed state of the serial port.
        /// </summary>
        internal bool IsOpen
        {
            get
            {
                // A null port means closed or never opened; the catch below also reports false
                // instead of throwing.
                if (this.port == null) {
                    return (false);
                }

                try {
                    return (this.port.IsOpen);
                }
                catch {
                    return (false);
                }  
            }
        }


        /// <summary>
        /// Returns the number of bytes in the receive buffer.
        /// Return -1 if the serial port is closed or has an unrecoverable error,
        /// and closes the port on error
        /// </summary>
        internal int Available
        {
            get {
                int i32Result;



                // Check if the port is open.
                if (this.port == null) {
                    return (-1);
                }


                // Try to get the number of bytes available in the receive buffer.
                try {
                    // Any failure here is treated as unrecoverable: the port is closed and nulled,
                    // so later calls return -1 until it is reopened.
                    i32Result = this.port.BytesToRead;
                }
                catch {
                    // Close the port.
                    try {
                        port.Close();
                    }
                    catch {
                        
                    }
                    this.port = null;
                    i32Result = -1;
                }
                return (i32Result);
            }
        }
        

        /// <summary>
        /// Opens a serial port.
        /// </summary>
        /// <param name="sPort">COM port such as "COM1".</param>
        /// <param name="i32BaudRate">Bits per second</param>
        /// <param name="i32DataBits">8 unless otherwise instructed</param>
        /// <param name="eStopbits">StopBits.1 unless otherwise instructed</param>
        /// <param name="eHandshake">Handshake.None unless otherwise instructed</param>
        /// <param name="eParity">Parity.Space for main protocol, Parity.Mark for high priority ost</param>
        /// <param name="i32ReadTimeout">Read timeout in milliseconds</param>
        /// <param name="bIsUsb">True if the port is a USB device</param>
        /// <returns>True upon success</returns>
        internal bool OpenBinaryOst(string sPort, int i32BaudRate, int i32DataBits, StopBits eStopbits, Handshake eHandshake, Parity eParity, int i32ReadTimeout, Boolean bIsUsb)
        {
            // A non-null port blocks reopening, so Close must run first even if the port failed
            // while open.
            if (this.port != null) {
                this.sExceptionMessage = "Trying to open a port that is already open.";
                return false;
            }
            


            try {
                this.port = new SerialPort();
                this.port.PortName = sPort;
                this.port.BaudRate = i32BaudRate;
                this.port.DataBits = i32DataBits;
                this.port.StopBits = eStopbits;
                this.port.DiscardNull = false;
                this.port.Handshake = eHandshake;
                // Parity is always set to Space here, whatever value eParity has, because
                // SendNinthBit switches between Mark and Space on each send. ReadTimeout is
                // likewise always infinite, whatever i32ReadTimeout holds.
                this.port.Parity = Parity.Space;
                this.port.ReadTimeout = -1;
                port.Open();
            }
            catch (Exception x) {
                // The port is nulled after a failed open so that a later open attempt is not
                // rejected as already open.
                try {
                    port.Close();
                }
                catch { ; }
                port = null;

                // Grab the exception message.
                this.sExceptionMessage = x.Message;
                return false;
            }
            return true;
        }


        /// <summary>
        /// Closes up shop on the serial port.
        /// </summary>
        /// <returns>Nothing.</returns>
        internal void Close()
        {
            if (this.port == null) {
                return;
            }
            try {
                // The inner catch lets the port be nulled even when Close throws, so the object
                // can always be reopened.
                try {
                    this.port.Close();
                }
                catch {
                    ;
                }
                this.port = null;
            }
            catch (Exception x) {
                // Grab the exception message.
                this.sExceptionMessage = x.Message;
            }
        }


       
        


        /// <summary>
        /// Empties the receive buffer.  Useful when trying to re-synch with the host.
        /// </summary>
        internal void EmptyReceiveBuffer()
        {
            if (this.port == null) {
                this.sExceptionMessage = "Trying to use a port that is closed.";
                return;
            }
            try
            {
                port.DiscardInBuffer();
            }
            catch (Exception x)
            {
                try
                {
                    // A failed discard is handled like any other port fault: the port is closed
                    // and nulled.
                    port.Close();
                }
                catch { ; }
                this.port = null;
                this.sExceptionMessage = x.Message;
            }
        }


        internal enum OstProtocolTypes {
            JalvinixMmp = 2
        }
        /// <summary>
        /// Wrap the tx outgoing buffer in a preamble and send it:
        ///   1) Populate the [0] index of the binary buffer with the destination id
        ///   2) Populate the [1] index with the Protocol Type
        ///   3) Populate [4] and [5] with the message length, network order (high, low)
        ///   4) Compute the CRC with [2] and [3] initialized to zero
        ///   5) Populate [2] and [3] with the CRC, network order (high, low)
        /// </summary>
        /// <param name="byaryTx">Payload to send</param>
        /// <returns>True upon success</returns>
        internal bool SendOst(byte byDestId, OstProtocolTypes eOstType, byte[] byaryTx, int i32TransmitLength)
        {
            if (this.port == null)
            {
                return (false);
            }

            // Six header bytes come before the payload: destination id, protocol type, a two-byte
            // CRC and a two-byte length.
            var i32BufferLength = i32TransmitLength + 6;
            var byaryFrame = new byte[i32BufferLength];
            // Negative lengths are rejected only after the array is sized. A length of zero still
            // allocates the six-byte header but sends nothing.
            if (i32TransmitLength <= 0)
            {
                return (false);
            }
            if (i32TransmitLength > byaryTx.Length)
            {
                // If the length is clamped here, the buffer keeps its larger size, and the unused
                // tail stays zero but is still covered by the CRC and sent.
                i32TransmitLength = byaryTx.Length;
            }    
            byaryFrame[0] = byDestId;
            byaryFrame[1] = (byte)eOstType;
            // The CRC bytes must be zero while the CRC is computed, since the receiver zeroes the
            // same positions before it checks.
            byaryFrame[2] = 0;
            byaryFrame[3] = 0;
            byaryFrame[4] = (byte)((i32TransmitLength >> 8) & 0xff);
            byaryFrame[5] = (byte)((i32TransmitLength >> 0) & 0xff);
            Array.Copy(byaryTx, 0, byaryFrame, 6, i32TransmitLength);

            var oCrc = new Pelsarix.Crc.Crc(Crc.Crc.eCrcMethod.Crc16Reverse);
            ushort u16Result = 0;
            // The CRC spans the whole buffer, header included. The result is stored high byte
            // first.
            oCrc.GenerateCrc(byaryFrame, 0, i32BufferLength, ref u16Result);
            byaryFrame[2] = (byte)((u16Result >> 8) & 0xff);
            byaryFrame[3] = (byte)((u16Result >> 0) & 0xff);
            return SendNinthBit(byaryFrame, i32BufferLength);
            

        }

        internal bool SendNinthBit(byte[] byaryTx, int i32TransmitLength)
        {


            if (this.port == null)
            {
                return (false);
            }
            if (i32TransmitLength <= 0)
            {
                return (false);
            }
            if (i32TransmitLength > byaryTx.Length)
            {
                i32TransmitLength = byaryTx.Length;
            }
            try
            {
                
                // SendNinth bit
                this.port.Parity = Parity.Mark;
                Thread.Sleep(0);
                this.port.Write(byaryTx, 0, 1);
                Thread.Sleep(0);
                // Parity must not be switched back until the address byte has left the wire. Above
                // 9600 baud the wait spins on the stopwatch for the whole frame's byte time,
                // because Thread.Sleep resolution is too coarse.
                if (this.port.BaudRate > 9600)
                {
                    if (Stopwatch.IsHighResolution)
                    {
                        var oStopWatch = new Stopwatch();
                        // This is the tick count for i32TransmitLength bytes. For example, 20
                        // bytes at 115200 baud take 20 * 0.0000868 s, which is about 1.7 ms in
                        // ticks.
                        var i64TransmitTicks = (long)((double)Stopwatch.Frequency * i32TransmitLength * AnticipatedByteTimeSeconds(port.BaudRate));
                        oStopWatch.Reset();
                        oStopWatch.Start();
                        while (oStopWatch.ElapsedTicks < i64TransmitTicks)
                        {
                            Thread.Sleep(0);
                        }
                    }
                    else
                    {
                        Thread.Sleep(1);
                    }
                }
                else
                {
                    // This sleeps for one byte time in milliseconds: at 9600 baud, 1 / (9600 /
                    // 1000 / 10) is about 1.04, which truncates to 1 ms.
                    Thread.Sleep((int)(1 / ((double)this.port.BaudRate / 1000 / 10)));
                }

                this.port.Parity = Parity.Space;
                Thread.Sleep(0);
                this.port.Write(byaryTx, 1, i32TransmitLength - 1);
                Thread.Sleep(0);

                // This waits roughly until the frame has been transmitted before returning, so the
                // caller does not start reading early. For example, 26 bytes at 9600 baud give
                // 1000 * 260 / 9600, about 27 ms.
                double dOstDelay = 1000 * ((double)i32TransmitLength * 10) / (double)this.port.BaudRate;
                if (dOstDelay < 1)
                {
                    Thread.Sleep(0);
                }
                else
                {
                    Thread.Sleep((int)dOstDelay);
                }
                return (true);

                }
            catch (Exception x)
            {
                
                this.sExceptionMessage = x.Message;
                try
                {
                    port.Close();
                }
                catch { ; }
                this.port = null;
            }



            return (false);
        }

        internal bool Send(byte[] byaryTx, int i32TransmitLength)
        {


            if (this.port == null)
            {
                return (false);
            }
            if (i32TransmitLength <= 0)
            {
                return (false);
            }
            if (i32TransmitLength > byaryTx.Length)
            {
                i32TransmitLength = byaryTx.Length;
            }
            try
            {

                // Unlike the other senders, a failure here records the message but leaves the port
                // open.
                this.port.Write(byaryTx, 0, i32TransmitLength);
                Thread.Sleep(0);

                double dOstDelay = 1000 * ((double)i32TransmitLength * 10) / (double)this.port.BaudRate;
                if (dOstDelay < 1)
                {
                    Thread.Sleep(0);
                }
                else
                {
                    Thread.Sleep((int)dOstDelay);
                }
                return (true);
                
               }
            catch (Exception x)
            {
                this.sExceptionMessage = x.Message;
            }
            return (false);
        }


        /// <summary>
        /// Checks for data at the serial port.  Use the Available property to determine
        /// if there is data to read.  -1 indicates a closed condition
        ///
        /// </summary>
        /// <param name="byaryRx">Buffer for the incoming data.</param>
        /// <returns>The number of bytes read into the array.</returns>
        internal int Receive(byte[] byaryRx)
        {
            int i32ReceiveLength = 0;
            if (this.port == null) {
                return -1;
            }
            try
            {
                // Available closes and nulls the port itself on error, returning -1, which the
                // check for greater than zero skips.
                int i32BytesReady = Available;
                if (i32BytesReady > 0)
                {
                    if (i32BytesReady > byaryRx.Length)
                    {
                        i32ReceiveLength = byaryRx.Length;
                    }
                    else
                    {
                        i32ReceiveLength = i32BytesReady;
                    }
                    port.Read(byaryRx, 0, i32ReceiveLength);
                }
                

            }
            catch (Exception x)
            {
                this.sExceptionMessage = x.Message;
                try {
                    port.Close();
                }
                catch { ; }
                this.port = null;
            }
            return (i32ReceiveLength);
        }
        


        /// <summary>
        /// Wait for a response in OST Protocol. 
        /// </summary>
        /// <param name="eOstType">Expected protocol type</param>
        /// <param name="byaryRx">Buffer for the incoming data</param>
        /// <param name="i32TimeoutMs">Amount of time to wait for the response</param>
        /// <returns>Payload length, 0 on timeout or mismatch, -1 on error, -2 on CRC failure</returns>
        internal int ReceiveOst(OstProtocolTypes eOstType, byte[] byaryRx, int i32TimeoutMs)
        {
            if (this.port == null)
            {
                return -1;
            }
            int i32ReceiveLength = 0;
                
            try
            {
                UInt16 u16Crc = 0;

                // Clear out our receive buffer
                for (int i = 0; i < byaryRx.Length; i++) byaryRx[i] = 0xff;


                var oStopWatch = new Stopwatch();
                oStopWatch.Reset();
                oStopWatch.Start();
                int i32BytesReady = 0;

                // Wait for the header from doc. 15.5.4.5: Transmitting OST packet on Stacked Serial
                for (; ; ) {
                    if (oStopWatch.ElapsedMilliseconds >= i32TimeoutMs) {
                        EmptyReceiveBuffer();
                        this.sExceptionMessage = "Timeout waiting for header " + i32BytesReady.ToString() + " bytes received, expected at least 5 bytes.";
                        return 0;
                    }
                    
                    i32BytesReady = this.port.BytesToRead;
                    // The received header is 5 bytes: protocol type, CRC high, CRC low, length
                    // high and length low. There is no destination id, unlike the frame that
                    // SendOst sends.
                    if (i32BytesReady >= 5) {
                        this.port.Read(byaryRx, 0, 5);
                        break;
                    }
                    Thread.Sleep(1);

                }
                


                // The payload length is read high byte first. The wait below uses the same
                // stopwatch, so the timeout covers header and payload together.
                UInt16 u16PayloadLength = (UInt16)((byaryRx[3] << 8) | (byaryRx[4] << 0));

                for (; ; ) {

                    i32ReceiveLength = this.port.BytesToRead;
                    if (i32ReceiveLength >= u16PayloadLength ) {
                        break;
                    }
                    if (oStopWatch.ElapsedMilliseconds >= i32TimeoutMs) {
                        EmptyReceiveBuffer();
                        this.sExceptionMessage = "Timeout waiting for payload; " + i32ReceiveLength.ToString() + " bytes received of an expected " + u16PayloadLength.ToString() + " bytes expected."; 
                        return 0;
                    }
                    Thread.Sleep(1);
                
                }

                // Only the announced payload is read, so bytes of a following frame stay waiting.
                // A payload past the buffer's size makes Read throw, which ends in -1.
                i32ReceiveLength = u16PayloadLength;
                this.port.Read(byaryRx, 5, i32ReceiveLength);

                if (byaryRx[0] != (int)eOstType) {
                    this.EmptyReceiveBuffer();
                    this.sExceptionMessage = "Invalid Response, ID Mismatch";
                    return 0;
                }

                // doc page 133
                // Zero out the Preamble check-sum while we compute the check-sum for the given bytes received
                // Be sure we are updating byaryRx[] since we exit with byaryRx[].
                u16Crc = (UInt16)((byaryRx[1] << 8) | (byaryRx[2] << 0));
                byaryRx[1] = 0;
                byaryRx[2] = 0;

                var oCrc = new Crc.Crc(Crc.Crc.eCrcMethod.Crc16Reverse);
                UInt16 computedCrc = 0;
                oCrc.GenerateCrc(byaryRx, 0, u16PayloadLength + 5, ref computedCrc);

                if( computedCrc != u16Crc)
                {
                    this.sExceptionMessage = "Invalid CRC";
                    return -2; //Hard failure, not an environmental timeout
                }


                // Remove the OST wrapper since upper level protocol has no knowledge of the wrapper
                // Protocol Type, Checksum, Packet Length, Upper Protocol
                // | 1 byte            |       2 bytes     | 2 bytes    | n bytes
                Array.Copy(byaryRx, 5, byaryRx, 0, i32ReceiveLength);

            }
            catch (Exception x)
                {
                try {
                    port.Close();
                }
                catch { ; }
                this.port = null;
			    this.sExceptionMessage = x.Message;
                return -1;
            }
          
            return (i32ReceiveLength);
            
        }

        /// <summary>
        /// Wait for a length-prefixed response. 
        /// </summary>
        /// <param name="byaryRx">Buffer for the incoming data; byte 0 holds the length</param>
        /// <param name="i32TimeoutMs">Amount of time to wait for the response</param>
        /// <param name="i64ElapsedTicks">Stopwatch ticks until the message was complete</param>
        /// <returns>Number of bytes received, 0 on timeout, -1 on error, -2 if the buffer is exhausted</returns>
        internal int ReceiveMistic(byte[] byaryRx, int i32TimeoutMs, out Int64 i64ElapsedTicks)
        {
            Int32 i32BytesRx = 0;
            var oStopWatch = new Stopwatch();
            bool bBufferExhasted = false;
            bool bTimeout = false;
            bool bMessageComplete= false;
            i64ElapsedTicks = 0;
            if (this.port == null)
            {
                return -1;
            }
                
            try
            {

                oStopWatch.Reset();
                oStopWatch.Start();
                // The loop exits once byte 0 plus one bytes have arrived; byte 0 counts the bytes
                // after itself. For example, if byte 0 is 3, the message is 4 bytes.
                while(!bBufferExhasted && !bTimeout && !bMessageComplete)
                {
                    int i32Available = Available;
                    if (i32Available > 0)
                    {
                        int I;
                        for(I = 0; I < i32Available; I ++)
                        {
                            if (i32BytesRx >= byaryRx.Length)
                            {
                                bBufferExhasted = true;
                                break;
                            }
                            // Bytes are read one at a time so that no byte past the end of the
                            // message is consumed.
                            port.Read(byaryRx, i32BytesRx, 1);
                            ++i32BytesRx;
                            if (i32BytesRx == byaryRx[0] + 1)
                            {
                                bMessageComplete = true;
                                i64ElapsedTicks = oStopWatch.ElapsedTicks;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // The timeout is checked only when no bytes are waiting, so a steady
                        // trickle of bytes can run past i32TimeoutMs.
                        if (oStopWatch.ElapsedMilliseconds >= i32TimeoutMs)
                        {
                            bTimeout = true;
                            break;
                        }
                        Thread.Sleep(1);
                    }
                }
                if (bBufferExhasted)
                {
                    return -2;
                }
                else if (bTimeout)
                {
                    return 0;
                }

            }
            catch (Exception x)
            {
                try {
                    port.Close();
                }
                catch { 
                    ; 
                }
                this.port = null;
			    this.sExceptionMessage = x.Message;
                return -1;
            }

            return (i32BytesRx);
            
        }

    }
}
