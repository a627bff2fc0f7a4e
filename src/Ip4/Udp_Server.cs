/*
 * Binds one UDP socket to a local port on all addresses and serves any number of remote senders
 * through it. Receive waits once for up to the timeout and reports the sender through SourceEndpt.
 * Send replies to whatever endpoint it is given, such as the one Receive filled in. Get_Socket and
 * Set_Socket expose the same socket field so that it can be shared.
 */
using System.Collections;
using System.Net;
using System.Net.Sockets;

namespace Pelsarix.Ip4
{
    /// <summary>
    /// Open source port for next available remote port.
    /// Unlike TCP/IP an open UDP port socket can be used to transfer from multiple ports on the same.
    /// </summary>
    class Udp_Server
    {
        internal Socket server = null;

        internal Udp_Server()
        {

        }

        internal int Open6(int i32SourcePort)
        {
            // An existing socket is reused, so a second Open after a successful one tries to bind
            // the same socket again and returns -1.
            if (server == null)
            {
                server = new Socket(AddressFamily.InterNetworkV6, SocketType.Dgram, ProtocolType.IP);
            }

            EndPoint endPoint = new IPEndPoint(IPAddress.IPv6Any, i32SourcePort);

            try
            {
                server.Bind(endPoint);
            }
            catch
            {
                return -1;
            }

            // The receive buffer is enlarged to 262144 bytes only after Bind succeeds.
            server.ReceiveBufferSize = 256 * 1024;
            return 0;
        }

        internal int Open(int i32SourcePort)
        {
            if (server == null)
            {
                server = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.IP);
            }

            IPEndPoint endPoint = new IPEndPoint(IPAddress.Any, i32SourcePort);

            try
            {
                server.Bind(endPoint);
            }
            catch
            {
                return -1;
            }

            server.ReceiveBufferSize = 256 * 1024;
            return 0;
        }

        internal void Close()
        {
            if (server != null)
            {
                // Shutdown throws on a bound but unconnected socket, so it is only done when connected.
                if (server.Connected == true)
                {
                    server.Shutdown(SocketShutdown.Both);
                }
                server.Close();
                server = null;
            }
        }

        internal int Receive(byte[] byary, int i32TimeoutMs, ref EndPoint SourceEndpt)
        {
            ArrayList ReadList = null;
            int i32Value;

            ReadList = new ArrayList();
            ReadList.Add(server);

            ArrayList ErrorList = null;
            ErrorList = new ArrayList();
            ErrorList.Add(server);
            // Makes a single wait for the whole timeout, converted to microseconds, unlike the
            // sliced loop in Udp_Client.
            Socket.Select(ReadList, null, ErrorList, (i32TimeoutMs * 1000));
            if (ErrorList.Count > 0)
            {
                return -1;
            }
            if (ReadList.Count > 0)
            {
                try
                {
                    // SourceEndpt must hold an endpoint of the socket's own family before the
                    // call, and ReceiveFrom overwrites it with the sender. The datagram fills
                    // byary from index 0.
                    i32Value = server.ReceiveFrom(byary, byary.Length, SocketFlags.None, ref SourceEndpt);
                    if (i32Value == 0)
                    {
                        ReadList = null;
                        ErrorList = null;
                        return -1;
                    }

                }
                catch
                {
                    // Exceptions are swallowed here and give -1 with no message.
                    ReadList = null;
                    ErrorList = null;
                    return -1;
                }

                ReadList = null;
                ErrorList = null;
                return i32Value;
            }
            ReadList = null;
            ErrorList = null;
            return 0;
        }

        internal int Send(byte[] byary, int i32TxLength, EndPoint SourceEndpt)
        {
            // Returns the byte count from SendTo. Unlike the other Send methods, exceptions are
            // not caught and reach the caller.
            return server.SendTo(byary, i32TxLength, SocketFlags.None, SourceEndpt);
        }

        internal Socket Get_Socket()
        {
            return server;
        }

        internal void Set_Socket(Socket Socket)
        {
            // Only replaces the reference, and a socket held before is not closed here.
            server = Socket;
        }

    }
}
