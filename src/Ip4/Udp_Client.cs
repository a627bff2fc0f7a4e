/*
 * Exchanges UDP datagrams with one remote endpoint, which Open or Open6 stores in CurrentEndPoint.
 * Open only creates the socket and parses the address; it neither binds nor connects. Send
 * transmits to that endpoint. Receive waits in short slices until a datagram from that same
 * endpoint arrives and discards datagrams from anyone else. Failures return -1, and some paths
 * also set sError.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;

namespace Pelsarix.Ip4
{
    class Udp_Client
    {
        internal Socket m_ClientSocket = null;
        internal string sError = "";
        internal EndPoint CurrentEndPoint = null; // Update with IP/Port to connect to on send.

        public Udp_Client()
        {

        }

        internal int Open6(string sHost, int i32Port)
        {
            m_ClientSocket = new Socket(AddressFamily.InterNetworkV6, SocketType.Dgram, ProtocolType.IP);
            try
            {
                // IPAddress.Parse accepts only a literal address, not a host name. A malformed
                // string lands in the catch and returns -1 with the exception text.
                CurrentEndPoint = new IPEndPoint(IPAddress.Parse(sHost), i32Port);
            }
            catch (System.Exception exc)
            {
                sError = exc.ToString();

                return -1;
            }
            return 0;
        }

        internal int Open(string sHost, int i32Port)
        {

            m_ClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.IP);

            try
            {
                CurrentEndPoint = new IPEndPoint(IPAddress.Parse(sHost), i32Port);
            }
            catch (System.Exception exc)
            {
                sError = exc.ToString();

                return -1;
            }
            return 0;
        }

        internal bool IsOpen()
        {
            // Only reports that a socket object exists. It says nothing about the remote side.
            if (m_ClientSocket != null)
	        {
		        return true;
	        }
            return false;
        }

        internal void Close()
        {
            if (m_ClientSocket == null)
            {
                return;
            }

            // Shutdown throws on a socket that is not connected, the normal state here.
            if (m_ClientSocket.Connected == true)
            {
                m_ClientSocket.Shutdown(SocketShutdown.Both);
            }
            m_ClientSocket.Close();
            m_ClientSocket = null;
        }

        internal int Receive(byte[] byary, int i32TimeoutMs)
        {
            if (m_ClientSocket == null)
	        {
                return -1;
	        }

            ArrayList ReadList = null;
            int i32Value;

            ReadList = new ArrayList();
            ReadList.Add(m_ClientSocket);

            ArrayList ErrorList = null;
            ErrorList = new ArrayList();
            ErrorList.Add(m_ClientSocket);
            Stopwatch stopwatch = new Stopwatch();

            stopwatch.Reset();
            stopwatch.Start();
            while( stopwatch.ElapsedMilliseconds < i32TimeoutMs)
            {
                ReadList.Clear();
                ReadList.Add(m_ClientSocket);
                ErrorList.Clear();
                ErrorList.Add(m_ClientSocket);
                // Waits in 10 ms slices (10000 microseconds) and refills both lists before each
                // slice, because Select removes sockets that are not ready. A 100 ms timeout
                // therefore gives about ten slices, and a datagram from another sender uses up
                // only part of that time before waiting resumes.
                Socket.Select(ReadList, null, ErrorList, 10000);
                if (ErrorList.Count > 0)
                {
                    // This error path returns -1 without setting sError.
                    return -1;
                }
                if (ReadList.Count > 0)
                {
                    try
                    {
                        // ReceiveFrom replaces this with the sender's endpoint, but it must be of
                        // the socket's own family.
                        EndPoint ep = new IPEndPoint(m_ClientSocket.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any, 0);
                        i32Value = m_ClientSocket.ReceiveFrom(byary, byary.Length, SocketFlags.None, ref ep);
                        // A zero-length datagram is reported as -1, not as an empty read.
                        if (i32Value == 0)
                        {
                            ReadList = null;
                            ErrorList = null;
                            return -1;
                        }
                        // The sender and the expected endpoint are compared by their text form,
                        // address plus port. A datagram from the right host on another port does
                        // not match, is dropped, and the loop keeps waiting.
                        if (ep.ToString() == CurrentEndPoint.ToString())
                        {
                            return i32Value;
                        }
                    }
                    catch (System.Exception exc)
                    {
                        sError = exc.Message;
                        return -1;
                    }
                }
            }
            // Reached when the timeout passes with no datagram from CurrentEndPoint.
            return 0;
        }

        internal int Receive(byte[] byary, int iOffset, int iMaxSize, int i32TimeoutMs)
        {

            if (m_ClientSocket == null)
	        {
                return -1;
	        }

            int i32Value;                    // return value of receive.
            EndPoint end_point_c = null;
            Stopwatch stopwatch = new Stopwatch();

            stopwatch.Reset();
            stopwatch.Start();
            // Uses the same sliced wait as the other Receive, but allocates new lists each slice
            // and places the datagram at byary[iOffset], at most iMaxSize bytes.
            while( stopwatch.ElapsedMilliseconds < i32TimeoutMs)
            {
                ArrayList ReadList = null;
                ReadList = new ArrayList();
                ReadList.Add(m_ClientSocket);

                ArrayList ErrorList = null;
                ErrorList = new ArrayList();
                ErrorList.Add(m_ClientSocket);
                Socket.Select(ReadList, null, ErrorList, 10000);
                if (ErrorList.Count > 0)
                {
                    return -1;
                }
                if (ReadList.Count > 0)
                {
                    try
                    {
                        end_point_c = new IPEndPoint(m_ClientSocket.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any, 0);
                        i32Value = m_ClientSocket.ReceiveFrom(byary, iOffset, iMaxSize, SocketFlags.None, ref end_point_c);
                        if (i32Value == 0)
                        {
                            sError = "Udp Receive Returned a value of Zero.";
                            ReadList = null;
                            ErrorList = null;
                            return -1;
                        }
                        if (end_point_c.ToString() == this.CurrentEndPoint.ToString())
                        {
                            return i32Value;
                        }
                    }

                    catch (System.Exception exc)
                    {
                        sError = exc.Message;
                        return -1;
                    }
                }
            }
            return 0;
        }

        internal int Send(byte[] byary, int i32Tx_Length)
        {
            if (m_ClientSocket == null)
	        {
                return -1;
	        }

            try
            {
                // Sends the first i32Tx_Length bytes as one datagram to CurrentEndPoint. Success
                // returns 0, not the byte count.
                m_ClientSocket.SendTo(byary, i32Tx_Length, SocketFlags.None, CurrentEndPoint);
            }
            catch (System.Exception exc)
            {
                sError = exc.Message;
                return -1;
            }
            return 0;
        }
    }
}
