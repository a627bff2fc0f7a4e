/*
 * Listens for UDP datagrams on one port and passes each to a caller-supplied callback from a
 * background thread, with static helpers that decode fixed big-endian payload layouts. Open only
 * records the port and handler and marks the object open. Start binds the socket and launches the
 * thread. Stop raises a flag and waits for the thread to exit before closing the socket, and Close
 * runs Stop if needed and clears the open mark. The boolean flags are shared between the caller's
 * thread and the listener thread.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;
namespace Pelsarix.StreamsHelper {
    /// <summary>
    /// Receive JalvinixMMP Stream protocols from a StrategyServer instance.
    /// </summary>
    public class JalvinixMMPStream
    {
        /// <summary>
        /// Receive handler.  Called when a new stream message is received.
        /// </summary>
        /// <param name="Message">The received stream message</param>
        public delegate void ProcessStream(StreamMessage Message);
        

        /// <summary>
        /// Created once with the object, then bound by each Start and closed by each Stop, so Start
        /// and Stop can cycle repeatedly.
        /// </summary>
        internal Udp Server = new Udp();
        internal int i32Port;
        internal bool bIsOpen;
        /// <summary>
        /// BackgroundThread checks this each pass. Stop clears it again after the thread ends so
        /// that a later Start gets a running loop.
        /// </summary>
        internal bool bStopThread;
        /// <summary>
        /// True from Start until Stop finishes; Start refuses to launch a second thread while it is
        /// set.
        /// </summary>
        internal bool bThreadRunning;
        internal Thread Background;

        internal ProcessStream MessageHandler;
        /// <summary>
        /// Constructor for a stream listener.
        /// </summary>
        public JalvinixMMPStream() { } 
        /// <summary>
        /// Sets the callback method, udp port, and flags that indicate when parameters exist.
        /// </summary>
        /// <param name="i32UdpPort">udp port number to bind the listener</param>
        /// <param name="MessageHandler">Callback method to receive Stream Messages</param>
        public void Open(int i32UdpPort, ProcessStream MessageHandler)
        {
            // Once open, further Open calls change nothing, so a new port or handler needs Close
            // first.
            if (!bIsOpen)
            {
                if (!bThreadRunning)
                {

                    this.i32Port = i32UdpPort;
                    this.MessageHandler = MessageHandler;
                    this.bIsOpen = true;
                }
            }
        }
        /// <summary>
        /// Opens a udp listener and starts a thread awaiting Stream Messages
        /// </summary>
        /// <returns>0 on success, -1 if the udp port could not be bound</returns>
        public int Start()
        {
            int i32Result = 0;
            if (this.bIsOpen && !this.bThreadRunning)
            {
                i32Result = this.Server.Open(i32Port);
                Background = new Thread(BackgroundThread);
                Background.Start();
                this.bThreadRunning = true;


            }
            return i32Result;

        }
        /// <summary>
        /// Kills the listner thread
        /// </summary>
        public void Stop()
        {


            if (this.bIsOpen && this.bThreadRunning)
            {
                this.bStopThread = true;
                // BackgroundThread waits at most about 1 ms per receive, so the stop flag is seen
                // and the thread ends shortly after it is raised.
                while (Background.IsAlive)
                {
                    Thread.Sleep(1);
                }
                this.bStopThread = false;
                Background = null;
                // The socket is closed only after the thread has ended, so no Receive runs against
                // it during or after Close.
                Server.Close();
                this.bThreadRunning = false;

            }
        }
        /// <summary>
        /// Stops the Background Thread and closes the ports
        /// </summary>
        public void Close()
        {
            if (this.bIsOpen)
            {
                if (this.bThreadRunning)
                {
                    this.Stop();
                }
                this.bIsOpen = false;

            }

        }


    #region Protocol helpers

    /// <summary>
    /// 4 digitals, 64 filtered analogs, 64 unfiltered counters
    /// </summary>
        public static bool ProcessMessageasBrainStream(StreamMessage Message, out EndPoint endpoint, out Int16 i16SequenceId, out float[] faryAnalog, out UInt32[] u32aryCounters, out UInt64 u64DigitalStates, out UInt64 u64OnLatches, out UInt64 u64OffLatches, out UInt64 u64ActiveCounters)
    {
        //ignore payload length
        faryAnalog = new float[64];
        // Every out value is set before the size check, so a false return still leaves zeros,
        // 64-element arrays and an any-address endpoint.
        i16SequenceId = 0;
        u32aryCounters = new UInt32[64];
        u64DigitalStates = 0;
        u64OnLatches = 0;
        u64OffLatches = 0;
        u64ActiveCounters = 0;
        endpoint = new IPEndPoint(IPAddress.Any, 0);
        byte[] byary = null;
            Message.Get(out endpoint, out byary);
            // Get returns a copy of exactly the received bytes, so its length equals the datagram
            // size. Only 548 bytes (4 header, 256 analog, 256 counter, 32 bitmask) are decoded,
            // and the bytes after offset 547 are not read.
            if (byary.Length != 604)
        {
            return (false);
        }
        Int16 i16ExpectedLength = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(byary, 0));
        if (byary.Length != 604)
        {
            return (false);
        }
            // Keeps only the low 4 bits of the second big-endian word, so the result is 0 to 15;
            // 0x1234 gives 4.
            i16SequenceId = (Int16)(IPAddress.NetworkToHostOrder(BitConverter.ToInt16(byary, 2)) & 0xf);
        for (int I = 0; I < faryAnalog.Length; I++)
        {
            
            faryAnalog[I] = BitConverter.ToSingle(BitConverter.GetBytes(IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byary, 4 + (4 * I)))), 0);
        }
        for (int I = 0; I < u32aryCounters.Length; I++)
        {
            u32aryCounters[I] = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byary, 2 + 2 + (4 * faryAnalog.Length) + (4 * I)));
        }
        // The four 64-bit masks start at 260 + 256 = 516: states at 516, on latches at 524, off
        // latches at 532 and active counters at 540.
        u64DigitalStates = (UInt64)IPAddress.NetworkToHostOrder(BitConverter.ToInt64(byary, 2 + 2 + (4 * faryAnalog.Length) + (4 * u32aryCounters.Length) + 0));
        u64OnLatches = (UInt64)IPAddress.NetworkToHostOrder(BitConverter.ToInt64(byary, 2 + 2 + (4 * faryAnalog.Length) + (4 * u32aryCounters.Length) + 8));
        u64OffLatches = (UInt64)IPAddress.NetworkToHostOrder(BitConverter.ToInt64(byary, 2 + 2 + (4 * faryAnalog.Length) + (4 * u32aryCounters.Length) + 16));
        u64ActiveCounters = (UInt64)IPAddress.NetworkToHostOrder(BitConverter.ToInt64(byary, 2 + 2 + (4 * faryAnalog.Length) + (4 * u32aryCounters.Length) + 24));
        return (true);
    }

    /// <summary>
    /// The layout is a 2-byte length, a 2-byte sequence, a 4-byte address and 4 bytes per value.
    /// For 10 values, the datagram size and its embedded length must both equal 48.
    /// </summary>
    public static bool ProcessMessageasBrainStreamUint32Array(StreamMessage Message, out EndPoint endpoint, out Int16 i16SequenceId, out UInt32 u32ExpectedMmpAddress, int i32ExpectedU32Ints, out UInt32[] u32aryValues)
    {
                i16SequenceId = 0;
            u32ExpectedMmpAddress = 0;
            // Allocated before the checks, so a false return still gives a zeroed array of the
            // requested size; a negative count throws here.
            u32aryValues = new UInt32[i32ExpectedU32Ints];
            endpoint = new IPEndPoint(IPAddress.Any, 0);
            byte[] byary = null;
            Message.Get(out endpoint, out byary);

            int i32ExpectedPayloadLength = 2 + 2 + 4 + 4 * i32ExpectedU32Ints;
            if (byary.Length != i32ExpectedPayloadLength)
            {
                    return (false);
            }
            if (IPAddress.NetworkToHostOrder(BitConverter.ToInt16(byary, 0)) != i32ExpectedPayloadLength)
            {
                return (false);
            }
                i16SequenceId = (Int16)(IPAddress.NetworkToHostOrder(BitConverter.ToInt16(byary, 2)) & 0xf);
                u32ExpectedMmpAddress = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byary, 4));
            for (int I = 0; I < i32ExpectedU32Ints; I++)
            {
                u32aryValues[I] = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byary, 8 + (4 * I)));
            }
            return (true);
    }

    /// <summary>
    /// Same layout as the UInt32 variant, but each value is reinterpreted as float bits, and the
    /// values array stays null when either length check fails.
    /// </summary>
    public static bool ProcessMessageasBrainStreamSingleArray(StreamMessage Message, out EndPoint endpoint, out Int16 i16SequenceId, out Int32 i32ExpectedMmpAddress, int i32ExpectedSingles, out float[] f32aryValues)
    {
                i16SequenceId = 0;
            i32ExpectedMmpAddress = 0;
            f32aryValues = null;
            endpoint = new IPEndPoint(IPAddress.Any, 0);
            byte[] byary = null;
            Message.Get(out endpoint, out byary);

            int i32ExpectedPayloadLength = 2 + 2 + 4 + 4 * i32ExpectedSingles;
            if (byary.Length != i32ExpectedPayloadLength)
            {
                return (false);
            }
            if (IPAddress.NetworkToHostOrder(BitConverter.ToInt16(byary, 0)) != i32ExpectedPayloadLength)
            {
                return (false);
            }
                i16SequenceId = (Int16)(IPAddress.NetworkToHostOrder(BitConverter.ToInt16(byary, 2)) & 0xf);
            i32ExpectedMmpAddress = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byary, 4));
            // Math.Max keeps the array size at zero or above when the requested count is negative.
            f32aryValues = new float[Math.Max(0, i32ExpectedSingles)];
            for (int I = 0; I < i32ExpectedSingles; I++)
            {
                f32aryValues[I] = BitConverter.ToSingle(BitConverter.GetBytes(IPAddress.NetworkToHostOrder(BitConverter.ToInt32(byary, 8 + (4 * I)))), 0);
            }
            return (true);
    }

    /// <summary>
    /// Never rejects a message; it hands back a copy of the whole datagram and its size.
    /// </summary>
    public static bool ProcessMessageasBrainStreamRawBytes(StreamMessage Message, out EndPoint endpoint, out int i32DataLength, out byte[] byary)
    {
            endpoint = new IPEndPoint(IPAddress.Any, 0);
            byary = null;
            Message.Get(out endpoint, out byary);
            i32DataLength = byary.Length;
            return (true);
    }
        #endregion

        /// <summary>
        /// Runs on the thread created by Start and calls the handler synchronously on that thread,
        /// so a slow handler delays the next receive.
        /// </summary>
        internal void BackgroundThread()
        {
            EndPoint RemoteEP = new IPEndPoint(IPAddress.Any, 0);
            var byary = new byte[2048];
            int i32Rx_Length = 0;
            var message = new StreamMessage();
            while (!this.bStopThread)
            {
                // The 1 ms timeout bounds how long the stop flag goes unchecked. A 0 (no data) or
                // -1 (empty datagram) result skips the handler.
                i32Rx_Length = Server.Receive(byary, 1, ref RemoteEP);
                if (i32Rx_Length > 0)
                {
                    // The message only refers to this shared buffer, which the next receive
                    // overwrites; the handler keeps stable data only through Get, which copies.
                    message.Set(RemoteEP, byary, i32Rx_Length);
                    MessageHandler(message);
                }
            }


        }
    }
}
