/*
 * Wraps one TCP socket held in m_ClientSocket, which is null whenever no connection is open. A
 * connection comes from one of the Open overloads, which create and connect a new IPv4 or IPv6
 * socket, or from adopting an already accepted socket such as the one Tcp_Server.Accept hands out.
 * Receive and Send then work on that socket until Close shuts it down and clears the field.
 * Failures return -1 and leave a message in strError, and Receive returns a byte count, or 0 when
 * nothing arrived within the timeout.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using System.Threading;

namespace Pelsarix.Ip4
{
    public class Tcp_Client
    {
        internal Socket m_ClientSocket = null;
        /// <summary>
        /// Holds the message of the most recent failure. It is overwritten on each failure and
        /// never cleared on success, so it is only meaningful right after a -1 return.
        /// </summary>
        public string strError = "";

        public Tcp_Client()
        {

        }

        /// <summary>
        /// Adopts a socket that is already connected, for example one returned by
        /// Tcp_Server.Accept. Any socket held before is shut down and closed first so that it is
        /// not left open behind the new one.
        /// </summary>
        internal void Open(Socket ClientSocket, EndPoint RemoteEndpoint)
        {
            if (m_ClientSocket != null)
            {
                m_ClientSocket.Shutdown(SocketShutdown.Both);
                m_ClientSocket.Close();
            }
            m_ClientSocket = ClientSocket;
            m_ClientSocket.NoDelay = true;
        }

        /// <summary>
        /// Blocking connect with no timeout of its own. It returns 0 once connected, or returns -1
        /// with strError set and the field cleared when resolving or connecting throws.
        /// </summary>
        internal int Open6(string sHost, int iPort)
        {
            // This Socket is IPv6, but will connect to IPv4 Sockets if IPv6Only off in accept only.
            m_ClientSocket = new Socket(AddressFamily.InterNetworkV6, SocketType.Stream, ProtocolType.IP);
            try
            {
                m_ClientSocket.Connect(sHost, iPort);
                m_ClientSocket.DontFragment = true;
                // Both buffers are 256 * 1024 = 262144 bytes, the same sizes Tcp_Server.Accept
                // applies to accepted sockets.
                m_ClientSocket.ReceiveBufferSize = 256 * 1024;
                m_ClientSocket.SendBufferSize = 256 * 1024;
                m_ClientSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
                m_ClientSocket.NoDelay = true;
            }
            catch (System.Exception exi)
            {
                strError = exi.Message;
                m_ClientSocket = null;
                return -1;
            }
            return 0;
        }

        internal int Open(string sHost, int i32Port)
        {
            m_ClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);
            try
            {
                m_ClientSocket.Connect(sHost, i32Port);
                m_ClientSocket.DontFragment = true;
                m_ClientSocket.ReceiveBufferSize = 256 * 1024;
                m_ClientSocket.SendBufferSize = 256 * 1024;
                m_ClientSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
                m_ClientSocket.NoDelay = true;
            }
            catch (System.Exception exi)
            {
                strError = exi.Message;
                m_ClientSocket = null;
                return -1;
            }
            return 0;
        }

        //
        // Open an IPv4 Connection Non Blocking with Connect Timeout.
        //
        public int Open(string sHost, int i32Port, int i32TimeoutMs)
        {
            // Bounds the connect by i32TimeoutMs. The socket is made non-blocking, Connect is
            // started and its completion is polled until the deadline, and on success the socket
            // is made blocking again for Send and Receive.
            m_ClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);

            try
            {
                // In non-blocking mode Connect returns at once by throwing, instead of waiting for
                // the handshake to finish.
                m_ClientSocket.Blocking = false;
                try
                {
                    m_ClientSocket.Connect(sHost, i32Port);
                }
                catch (System.Exception exi)
                {
                    // WouldBlock or InProgress means the connect is still in progress rather than
                    // failed.
                    SocketException socketException = exi as SocketException;
                    // Any other socket error, or an exception that is not a SocketException, ends
                    // the attempt here with the full exception text in strError.
                    if (socketException == null || (socketException.SocketErrorCode != SocketError.WouldBlock && socketException.SocketErrorCode != SocketError.InProgress))
                    {
                        strError = exi.ToString();
                        return -1;
                    }
                }

                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Reset();
                stopwatch.Start();

                // The socket is checked every 25 ms, so a 1000 ms timeout allows about 40 checks.
                // With a timeout of 0 or less the loop never runs, the elapsed time is already at
                // the limit, and the call returns the timeout error.
                while (stopwatch.ElapsedMilliseconds < i32TimeoutMs)
                {
                    Thread.Sleep(25);

                    // The connect counts as complete only when there is no pending error and the
                    // socket has become writable. While the error check is true the loop does not
                    // stop early, so a failed connect is reported as a timeout once the deadline
                    // passes.
                    if (m_ClientSocket.Poll(0, SelectMode.SelectError) == false && m_ClientSocket.Poll(0, SelectMode.SelectWrite) == true)
                    {
                        break;
                    }
                }

                if (stopwatch.ElapsedMilliseconds >= i32TimeoutMs)
                {
                    strError = "Timeout connecting to host";
                    // Make sure the connection is closed on the embedded device as well.
                    m_ClientSocket.Close();
                    m_ClientSocket = null;
                    return -1;
                }

            }
            catch (System.Exception exc)
            {
                strError = "Failed Attempting to Connect " + exc.Message;
                m_ClientSocket = null;
                return -1;
            }

            // Now Leave Connect Mode, put it back into Connected Mode.
            try
            {
                // Options are applied only after the connect has completed. Setting Blocking back
                // to true last makes later Send and Receive calls wait instead of throwing
                // WouldBlock.
                m_ClientSocket.DontFragment = true;
                m_ClientSocket.ReceiveBufferSize = 256 * 1024;
                m_ClientSocket.SendBufferSize = 256 * 1024;
                m_ClientSocket.NoDelay = true;
                m_ClientSocket.Blocking = true;
            }
            catch (System.Exception exc)
            {
                strError = "Setting socket options" + exc.Message;
                m_ClientSocket = null;
                return -1;
            }

            return 0;
        }

        //
        // Open an IPv6 Connection Non Blocking with Connect Timeout
        //
        public int Open6(string sHost, int i32Port, int i32TimeoutMs)
        {
            // Follows the same steps as the timed IPv4 Open but uses an IPv6 socket, and after
            // connecting it sets KeepAlive where the IPv4 version sets DontFragment.
            m_ClientSocket = new Socket(AddressFamily.InterNetworkV6, SocketType.Stream, ProtocolType.IP);

            try
            {
                m_ClientSocket.Blocking = false;
                try
                {
                    m_ClientSocket.Connect(sHost, i32Port);
                }
                catch (System.Exception exi)
                {
                    SocketException socketException = exi as SocketException;
                    if (socketException == null || (socketException.SocketErrorCode != SocketError.WouldBlock && socketException.SocketErrorCode != SocketError.InProgress))
                    {
                        strError = exi.ToString();
                        return -1;
                    }
                }

                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Reset();
                stopwatch.Start();

                while (stopwatch.ElapsedMilliseconds < i32TimeoutMs)
                {
                    Thread.Sleep(25);

                    if (m_ClientSocket.Poll(0, SelectMode.SelectError) == false && m_ClientSocket.Poll(0, SelectMode.SelectWrite) == true)
                    {
                        break;
                    }
                }

                if (stopwatch.ElapsedMilliseconds >= i32TimeoutMs)
                {
                    strError = "Timeout connecting to host";
                    // Make sure the connection is closed on the embedded device as well.
                    m_ClientSocket.Close();
                    m_ClientSocket = null;
                    return -1;
                }

            }
            catch (System.Exception exc)
            {
                strError = "Failed Attempting to Connect " + exc.Message;
                m_ClientSocket = null;
                return -1;
            }

            // Now Leave Connect Mode, put it back into Connected Mode.
            try
            {
                m_ClientSocket.ReceiveBufferSize = 256 * 1024;
                m_ClientSocket.SendBufferSize = 256 * 1024;
                m_ClientSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
                m_ClientSocket.NoDelay = true;
                m_ClientSocket.Blocking = true;
            }
            catch (System.Exception exc)
            {
                strError = "Setting socket options" + exc.Message;
                m_ClientSocket = null;
                return -1;
            }

            return 0;
        }

        public bool IsOpen()
        {
            if (m_ClientSocket == null)
            {
                return false;
            }
            // A zero-timeout Poll returns at once. A connected socket normally reports as
            // writable, so this is a quick check of local state rather than proof that the peer is
            // still there.
            return m_ClientSocket.Poll(0, SelectMode.SelectWrite);
        }

        public int Close()
        {
            int i32Value = 0;
            // A second Close returns -1, because the first call cleared the field.
            if (m_ClientSocket == null)
            {
                strError = "Socket already closed.";
                return -1;
            }

            // Shutdown is attempted only on a connected socket. If it throws, the socket is still
            // closed and cleared below, and the call returns -1 with the message.
            if (m_ClientSocket.Connected == true)
            {
                try
                {
                    m_ClientSocket.Shutdown(SocketShutdown.Both);
                }
                catch (System.Exception exd)
                {
                    strError = exd.Message;
                    i32Value = -1;
                }
            }
            m_ClientSocket.Close();
            m_ClientSocket = null;
            return i32Value;
        }

        /// <summary>
        /// Waits up to i32Timeout_Ms for data and reads whatever has arrived into the whole buffer
        /// from index 0. The result is a positive byte count, 0 on a quiet timeout, or -1 on any
        /// failure.
        /// </summary>
        public int Receive(byte[] byary, int i32Timeout_Ms)
        {
            // --------------------------------------------
            // Check to see if the socket still exists.
            // --------------------------------------------
            if (m_ClientSocket == null)
            {
                strError = "TCP/IP Client socket is closed.";
                return -1;
            }
            // ------------------------------------------
            // Check to see if the socket is still valid.
            // ------------------------------------------
            if (m_ClientSocket.Connected == false)
            {
                strError = "TCP/IP Client socket is not connected.";
                return -1;
            }
            int i32Value;

            ArrayList ReadList = new ArrayList();
            ReadList.Add(m_ClientSocket);

            ArrayList ErrorList = new ArrayList();
            ErrorList.Add(m_ClientSocket);

            // Select takes microseconds, so 500 ms becomes 500000, and the int product limits the
            // timeout to 2147483 ms. Select removes sockets that are not ready from the lists it
            // is given, so a non-empty list afterwards means the socket is in that state.
            Socket.Select(ReadList, null, ErrorList, i32Timeout_Ms * 1000);

            // The error state is checked before readable data, so a pending error wins even when
            // bytes are waiting.
            if (ErrorList.Count > 0)
            {
                strError = "An Exception was raised on the TCP/IP socket.";
                return -1;
            }
            if (ReadList.Count > 0)
            {
                try
                {
                    i32Value = m_ClientSocket.Receive(byary, byary.Length, SocketFlags.None);

                    // A socket that selected as readable but yields 0 bytes means the peer has
                    // finished its side of the connection. This is reported as -1 rather than as
                    // an empty read.
                    if (i32Value == 0)
                    {
                        ReadList = null;
                        ErrorList = null;
                        strError = "TCP/IP Client receive did not return data. It appears the socket was closed.";
                        return -1;
                    }
                }
                catch (System.Exception exr)
                {
                    strError = exr.Message;
                    i32Value = -1;
                }

                return i32Value;
            }

            // --------------------------
            // Nothing available.
            // --------------------------
            if (ReadList.Count == 0 && m_ClientSocket.Connected == false)
            {
                // Reached when the wait ended without data and Connected has turned false.
                // Otherwise the 0 below tells the caller that nothing arrived and to try again.
                ReadList = null;
                ErrorList = null;
                strError = "TCP/IP Client receive did not return data. It appears the socket was closed.";
                return -1;
            }

            ReadList = null;
            ErrorList = null;

            // --------------------------
            // Couldn't Receive any data
            // --------------------------
            return 0;
        }

        public int Receive(byte[] byary, int i32Offset, int i32MaxSize, int i32TimeoutMs)
        {
            // Unlike the other Receive, a missing or disconnected socket also clears the field, so
            // IsOpen, Send and Close treat it as closed from then on. The socket object itself is
            // not closed here.
            if (m_ClientSocket == null || m_ClientSocket.Connected == false)
            {
                m_ClientSocket = null;
                strError = "TCP/IP Socket is not connected.";
                return -1;
            }

            int i32Value;

            ArrayList ReadList = new ArrayList();
            ReadList.Add(m_ClientSocket);

            ArrayList ErrorList = new ArrayList();
            ErrorList.Add(m_ClientSocket);

            Socket.Select(ReadList, null, ErrorList, i32TimeoutMs * 1000);

            if (ErrorList.Count > 0)
            {
                strError = "An exception occurred on the TCP/IP socket";
                return -1;
            }

            if (ReadList.Count > 0)
            {
                try
                {
                    // Writes at most i32MaxSize bytes starting at byary[i32Offset]. If the offset
                    // plus the size does not fit in the array, Receive throws, and the catch turns
                    // that into -1.
                    i32Value = m_ClientSocket.Receive(byary, i32Offset, i32MaxSize, SocketFlags.None);
                    if (i32Value == 0)
                    {
                        ReadList = null;
                        ErrorList = null;
                        strError = "It appears the remote host has closed the TCP/IP session.";
                        return -1;
                    }
                }
                catch (System.Exception exji)
                {
                    strError = exji.Message;
                    i32Value = -1;
                }

                return i32Value;
            }

            // --------------------------
            // Nothing available.
            // --------------------------
            if (ReadList.Count == 0 && m_ClientSocket.Connected == false)
            {
                strError = "It appears the remote host has closed the TCP/IP session.";
                ReadList = null;
                ErrorList = null;
                return -1;
            }

            ReadList = null;
            ErrorList = null;

            // --------------------------
            // Couldn't Receive any data
            // --------------------------
            return 0;
        }

        public int Send(byte[] byary, int i32Tx_Length)
        {
            if (m_ClientSocket == null || m_ClientSocket.Connected == false)
            {
                m_ClientSocket = null;
                strError = "TCP/IP socket is closed.";
                return -1;
            }

            try
            {
                // Sends the first i32Tx_Length bytes of byary. Success returns 0 rather than the
                // number of bytes sent.
                m_ClientSocket.Send(byary, i32Tx_Length, SocketFlags.None);
            }
            catch (System.Exception exd)
            {
                strError = exd.Message;
                return -1;
            }

            return 0;
        }
    }
}
