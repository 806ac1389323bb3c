// Stands in for the device's server (the VOS), which is not rebuilt: runs a VosServer until
// Enter or Ctrl+C.
namespace VosStandIn
{
    using System;
    using System.IO;
    using System.Threading;

    /// <summary>
    /// The stand-in's command line:
    /// VosStandIn [address] [registryFile] [--tunnel-port=N] [--version=TEXT] [--files=DIR].
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Parses the arguments, starts the server and runs until Enter or Ctrl+C (or, with no
        /// console input, until the process is killed).
        /// </summary>
        /// <param name="args">The command-line arguments.</param>
        /// <returns>0, or 1 for bad arguments.</returns>
        public static int Main(string[] args)
        {
            string address = "127.0.0.1";
            string registryFile = Path.Combine(AppContext.BaseDirectory, "factory.reg");
            int tunnelPort = 4002;
            string version = "1.0.0 Changelist 1";
            string files = Path.Combine(Directory.GetCurrentDirectory(), "received");
            int position = 0;
            foreach (string arg in args)
            {
                if (arg.StartsWith("--tunnel-port=", StringComparison.Ordinal))
                {
                    tunnelPort = int.Parse(arg.Substring("--tunnel-port=".Length));
                }
                else if (arg.StartsWith("--version=", StringComparison.Ordinal))
                {
                    version = arg.Substring("--version=".Length);
                }
                else if (arg.StartsWith("--files=", StringComparison.Ordinal))
                {
                    files = arg.Substring("--files=".Length);
                }
                else if (position < 2 && !arg.StartsWith("--", StringComparison.Ordinal))
                {
                    address = position == 0 ? arg : address;
                    registryFile = position == 1 ? arg : registryFile;
                    position++;
                }
                else
                {
                    Console.Error.WriteLine("usage: VosStandIn [address] [registryFile] [--tunnel-port=N] [--version=TEXT] [--files=DIR]");
                    return 1;
                }
            }

            VosServer server = new VosServer(address, registryFile, version, tunnelPort, files);
            server.Start();
            Console.WriteLine("VOS stand-in listening on " + address + ": configuration 4000, device 4001, tunnel " + tunnelPort + "; registry " + registryFile + "; files to " + files);

            ManualResetEvent quit = new ManualResetEvent(false);
            Console.CancelKeyPress += delegate(object sender, ConsoleCancelEventArgs e)
            {
                e.Cancel = true;
                quit.Set();
            };
            if (!Console.IsInputRedirected)
            {
                Thread enter = new Thread(delegate()
                {
                    Console.ReadLine();
                    quit.Set();
                });
                enter.IsBackground = true;
                enter.Start();
            }
            quit.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
