/*
 * Holds one received datagram: sender endpoint, buffer and valid length. Set keeps the given array
 * by reference, and Get copies out exactly i32Length bytes so results survive later Set calls.
 */
using System;
using System.Net;

namespace Pelsarix.StreamsHelper
{

    public class StreamMessage
    {
        internal EndPoint endpoint;
        internal byte[] byary;
        internal int i32Length;
        public StreamMessage()
        {
            endpoint = new IPEndPoint(IPAddress.Any, 0);
            byary = new byte[1536];
            i32Length = 0;
        }

        public void Set(EndPoint endpoint, byte[] byary, int i32Length)
        {
            this.endpoint = endpoint;
            this.byary = byary;
            this.i32Length = i32Length;
        }
        public void Get(out EndPoint endpoint, out byte[] byary)
        {
            endpoint = this.endpoint;
            byary = new byte[this.i32Length];
            Array.Copy(this.byary,byary, this.i32Length);
        }
    }
}
