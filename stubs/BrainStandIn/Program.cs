// Stand-in for the brain (see Brain.cs): dotnet run --project stubs/BrainStandIn -- PORT [SERIAL-DEVICE]
using System;
using System.Threading;

namespace BrainStandIn
{
    public static class Program
    {
        public static void Main(String[] saryArgs)
        {
            Brain oBrain = new Brain();
            oBrain.Start(saryArgs.Length > 0 ? Int32.Parse(saryArgs[0]) : 0);
            if (saryArgs.Length > 1) oBrain.StartSerial(saryArgs[1]);
            Console.WriteLine("Brain stand-in listening on TCP and UDP port " + oBrain.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
