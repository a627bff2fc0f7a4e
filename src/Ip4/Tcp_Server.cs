/*
 * Listens for TCP connections on one port through an IPv6 socket with IPv6Only turned off, so both
 * IPv4 and IPv6 clients are taken. Open binds and listens, and Accept waits up to a timeout for
 * one pending connection, configures the new socket and hands it out. Close releases the listener
 * so that a later Open starts with a fresh socket.
 */
using System.Collections;
using System.Net.Sockets;
using System.Net;

namespace Pelsarix.Ip4
{
    class Tcp_Server
    {
        internal Socket server = null;

        internal Tcp_Server()
        {

        }

        internal int Open(int i32SourcePort, int i32Backlog)
        {
            if (server == null)
            {
                // This Socket is IPv6, but will connect to IPv4 Sockets if IPv6Only off as below.
                server = new Socket(AddressFamily.InterNetworkV6, SocketType.Stream, ProtocolType.Tcp);

                // ---------------------------
                // Allow v4 on v6 Server socket.
                // ---------------------------
                server.SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.IPv6Only, false);
            }
            // Binding to IPv6Any on the dual-mode socket takes connections on every local address
            // of both families, and IPv4 peers appear as IPv4-mapped IPv6 addresses.
            IPEndPoint endPoint = new IPEndPoint(IPAddress.IPv6Any, i32SourcePort);

            try
            {
                // Bind fails when the port is in use, or when Open runs again on a socket that is
                // already bound. Either case returns -1 with no message.
                server.Bind(endPoint);
                server.Listen(i32Backlog);

            }
            catch
            {
                return -1;
            }
            return 0;
        }

        internal void Close()
        {
            if (server != null)
            {
                server.Close();
                server = null;
            }
        }

        internal bool Accept(ref Socket ClientSocket, int i32TimeoutMs, ref EndPoint RemoteEndpoint)
        {

            ArrayList ReadList = new ArrayList();
            ReadList.Add(server);

            // A listening socket selects as readable when a connection is waiting, so the Accept
            // below does not block. The timeout is in microseconds, ms * 1000.
            Socket.Select(ReadList, null, null, i32TimeoutMs * 1000);

            if (ReadList.Count > 0)
            {
                // Accept the work on a new port for a fixed connection type where the port doesn't move around.
                ClientSocket = server.Accept();
                ClientSocket.DontFragment = true;
                ClientSocket.NoDelay = true;
                ClientSocket.ReceiveBufferSize = 256 * 1024;
                ClientSocket.SendBufferSize = 256 * 1024;
                ClientSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
                RemoteEndpoint = ClientSocket.RemoteEndPoint;
                return true;
            }

            return false;
        }
    }
}
