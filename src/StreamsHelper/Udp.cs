/*
 * Wraps a non-blocking IPv4 datagram socket bound to one port on all local interfaces. Open must
 * run before Receive, Send or Empty, which use the socket directly. Close can be repeated, since
 * it returns early once the socket is released. Receive waits with Poll and returns a byte count,
 * 0 when nothing arrives in time, and -1 for a zero-byte datagram.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
namespace Pelsarix.StreamsHelper {
    class Udp
    {
        internal byte[] byary = new byte[2048];
        private Socket udpSocket;
        // Creates an IP endpoint to capture broadcasts from any IP address
        //to which the app's been sent on port specified in constructor
        internal int Open(int i32Port)
        {
            udpSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.IP);

            //This provides access to all NICs on host
            EndPoint ep = new IPEndPoint(IPAddress.Any, i32Port);

            try
            {
                
                udpSocket.Bind(ep);
                // Non-blocking mode is set after a successful Bind. Receive calls ReceiveFrom only
                // after Poll reports data, so no call waits on an empty socket.
                udpSocket.Blocking = false;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return -1;
            }
            return 0;
        }
        internal void Close()
        {
            if (udpSocket == null)
            {
                return;
            }
            udpSocket.Close();
            udpSocket = null;
        }

        internal int Receive(byte[] byary, int i32TimeoutMs, ref EndPoint RemoteEP)
        {
            int i32Rx_Length = 0;
            // Poll takes microseconds, so a 1 ms timeout becomes 1000.
            if (udpSocket.Poll(i32TimeoutMs * 1000, SelectMode.SelectRead))
            {
                i32Rx_Length = udpSocket.ReceiveFrom(byary, byary.Length, SocketFlags.None, ref RemoteEP);
                // A zero-byte datagram also reads as 0, so it is reported as -1 to keep it apart
                // from the timeout result.
                if (i32Rx_Length == 0)
                {
                    //Client closed connection
                    return (-1);
                }
            }
            else
            {
                return (0);
            }
            return (i32Rx_Length);
        }

        internal int Send(byte[] byary, int i32Tx_Length, EndPoint SourceEndPoint)
        {
            try
            {
                udpSocket.SendTo(byary, i32Tx_Length, SocketFlags.None, SourceEndPoint);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return -1;
            }
            return 0;
        }
        internal void Empty()
        {
            // Reads datagrams into the 2048-byte field and drops them until the socket reports no
            // pending bytes.
            while (udpSocket.Available != 0)
            {
                udpSocket.Receive(byary);
            }
        }
    }
}
