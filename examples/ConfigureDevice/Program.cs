namespace ConfigureDevice
{
    using System;
    using System.IO;
    using UltraViewEVP.Configuration;

    /// <summary>
    /// Example of a configuration tool: reads a device's configuration into a file, or sends one.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Runs "get ADDRESS FILE" or "set ADDRESS FILE".
        /// </summary>
        /// <param name="args">The command, the device's address and the file.</param>
        /// <returns>0 on success, 1 when a call fails, 2 on wrong arguments.</returns>
        public static int Main(string[] args)
        {
            if (args.Length != 3 || (args[0] != "get" && args[0] != "set"))
            {
                Console.Error.WriteLine("usage: ConfigureDevice get|set ADDRESS FILE");
                return 2;
            }

            using (VWConfigure device = new VWConfigure())
            {
                string hash = null;
                bool success = device.Connect(args[1]);
                if (success && args[0] == "get")
                {
                    string configuration = device.GetConfiguration(out hash);
                    success = device.GetLastError().Code == VWErrorCode.NO_ERROR;
                    if (success)
                    {
                        File.WriteAllText(args[2], configuration);
                    }
                }
                else if (success)
                {
                    success = device.SetConfiguration(File.ReadAllText(args[2]), out hash);
                    if (success)
                    {
                        Console.WriteLine("Restarted managers:" + string.Join(",", device.RestartedManagers));
                    }
                }

                if (success)
                {
                    Console.WriteLine("Hash: " + hash);
                }
                else
                {
                    Console.WriteLine(device.GetLastError().Code + ": " + device.GetLastError().Message);
                }

                device.Disconnect();
                return success ? 0 : 1;
            }
        }
    }
}
