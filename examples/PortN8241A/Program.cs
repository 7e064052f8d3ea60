using System;
using Agilent.API.N6030A.IviConfigStore;

namespace PortN8241A
{
    /// <summary>
    /// Ports the N8241A modules found on the LAN into the IVI Configuration
    /// Store (Example 3 of ConfigStoreUtility), or, with the argument
    /// "remove", takes them out again (Example 2).
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            ConfigStoreUtility cu = null;
            try
            {
                cu = new ConfigStoreUtility("N8241A");
                if (args.Length == 1 && args[0] == "remove")
                {
                    // Dependents go first: logical names point at driver sessions, and driver
                    // sessions point at the software module and hardware assets.
                    cu.RemoveLogicalNames();
                    cu.RemoveDriverSessions();
                    cu.RemoveHardwareAssets();
                    cu.RemoveSoftwareModule();
                    cu.Update();
                    PrintLog(cu);
                    return 0;
                }

                // Scan the LAN afresh rather than reuse a module list found earlier.
                cu.ForceDiscovery();
                cu.AddSoftwareModule();
                cu.AddHardwareAssets();
                cu.AddDriverSessions();
                cu.AddSampleDriverSession();
                cu.AddLogicalNames();
                PrintLog(cu);
                // Cleared so that the print after Update shows only the lines Update logs.
                cu.ClearActionLog();
                cu.Update();
                PrintLog(cu);
                return 0;
            }
            catch (Exception E)
            {
                // Null when the constructor threw, and then there is no log to print.
                if (cu != null)
                    PrintLog(cu);
                Console.WriteLine(E.Message);
                return 1;
            }
        }

        /// <summary>
        /// Print every line of the utility's action log.
        /// </summary>
        static void PrintLog(ConfigStoreUtility cu)
        {
            foreach (string s in cu.ActionLog)
                Console.WriteLine(s);
        }
    }
}
