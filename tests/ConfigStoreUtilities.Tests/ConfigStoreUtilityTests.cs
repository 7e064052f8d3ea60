using System;
using System.Collections;
using System.IO;
using System.Linq;
using Agilent.API.N6030A.IviConfigStore;
using Xunit;

// The settings IVI_CONFIG_STORE and N6030A_INSTRUMENTS are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ConfigStoreUtilities.Tests
{
    /// <summary>
    /// The jobs of ConfigStoreUtility, each on a copy of the empty store
    /// and the modules listed in N6030A_INSTRUMENTS.
    /// </summary>
    public class ConfigStoreUtilityTests
    {
        /// <summary>
        /// Two answering modules in the stub's "name,IP address,serial number" entry format,
        /// separated by ';'.
        /// </summary>
        private const string TwoModules = "ARB1,127.0.0.1,US00000001;ARB2,127.0.0.2,US00000002";

        /// <summary>
        /// Copy the empty store to a file of its own, point the settings
        /// at it and at the modules, and open it.
        /// </summary>
        private static ConfigStoreUtility Open(string instruments)
        {
            string path = Path.GetTempFileName();
            // GetTempFileName has already created an empty file at that path, so the copy must
            // overwrite it.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "IviConfigurationStore.xml"), path, true);
            Environment.SetEnvironmentVariable("IVI_CONFIG_STORE", path);
            Environment.SetEnvironmentVariable("N6030A_INSTRUMENTS", instruments);
            // The constructor reads the store at IVI_CONFIG_STORE at once, so both settings must
            // be set before this line.
            return new ConfigStoreUtility("N8241A");
        }

        /// <summary>
        /// Open a store and port two modules into it.
        /// </summary>
        private static ConfigStoreUtility Port()
        {
            ConfigStoreUtility cu = Open(TwoModules);
            cu.AddSoftwareModule();
            cu.AddHardwareAssets();
            cu.AddDriverSessions();
            cu.AddLogicalNames();
            return cu;
        }

        /// <summary>
        /// The utility's name lists are ArrayLists; Cast throws if any entry is not a string.
        /// </summary>
        private static string[] Names(ArrayList list)
        {
            return list.Cast<string>().ToArray();
        }

        private static void AssertLogged(ConfigStoreUtility cu, params string[] lines)
        {
            // Each line must match a whole log entry exactly, anywhere in the log; order is not
            // checked.
            foreach (string line in lines)
                Assert.Contains(line, cu.ActionLog.Cast<string>());
        }

        [Fact]
        public void Open_ReadsTheStoreAtItsMasterLocation()
        {
            ConfigStoreUtility cu = Open(TwoModules);
            string path = Environment.GetEnvironmentVariable("IVI_CONFIG_STORE");
            Assert.Equal(path, cu.ConfigStorePath);
            // Right after construction the log holds exactly one line, the read message.
            Assert.Equal(new[] { "IVI Configuration Store read from " + path }, Names(cu.ActionLog));
            cu.ClearActionLog();
            Assert.Empty(cu.ActionLog);
        }

        [Fact]
        public void Open_ThrowsOnNullPrefixNoMasterLocationOrNoStoreFile()
        {
            Open("");
            Assert.Throws<ArgumentException>(() => new ConfigStoreUtility(null));
            // Deleting the file while the setting still points at it gives FileNotFoundException;
            // unsetting the setting afterwards makes the stub's MasterLocation throw
            // InvalidOperationException instead. Doing these two steps in the other order would
            // test the second case twice.
            File.Delete(Environment.GetEnvironmentVariable("IVI_CONFIG_STORE"));
            Assert.Throws<FileNotFoundException>(() => new ConfigStoreUtility("N8241A"));
            Environment.SetEnvironmentVariable("IVI_CONFIG_STORE", null);
            Assert.Throws<InvalidOperationException>(() => new ConfigStoreUtility("N8241A"));
        }

        [Fact]
        public void Discovery_LogsTheModulesAndTheirSerialNumbers()
        {
            ConfigStoreUtility cu = Open(TwoModules);
            cu.AddHardwareAssets();
            // Skip(1) passes over the store-read line; the next five are the count, a header, one
            // serial number per module and a divider.
            Assert.Equal(new[] { "Hardware search found 2 N8241A module(s)", "Serial Number",
                "US00000001", "US00000002", "------------------------------" },
                Names(cu.ActionLog).Skip(1).Take(5));
        }

        [Fact]
        public void Discovery_NoModulesAModuleThatDoesNotAnswerAndForceDiscovery()
        {
            ConfigStoreUtility cu = Open("");
            cu.AddHardwareAssets();
            AssertLogged(cu, "Hardware search found no N8241A modules");
            Assert.Empty(cu.HardwareAssets);

            // The list found first stays until ForceDiscovery
            Environment.SetEnvironmentVariable("N6030A_INSTRUMENTS", "ARB1,127.0.0.1;ARB2,127.0.0.2,US00000002");
            // The empty list found by the first call is kept, so the new setting has no effect
            // yet.
            cu.AddHardwareAssets();
            Assert.Empty(cu.HardwareAssets);

            cu.ForceDiscovery();
            cu.AddHardwareAssets();
            // ARB1's entry has no serial number, so the stub's session Open throws; the module is
            // logged as UNKNOWN but still gets a hardware asset.
            AssertLogged(cu, "Hardware search found 2 N8241A module(s)", "UNKNOWN", "US00000002");
            // Asset names are the prefix, an underscore and the module's LAN name.
            Assert.Equal(new[] { "N8241A_ARB1", "N8241A_ARB2" }, Names(cu.HardwareAssets));
        }

        [Fact]
        public void AddSoftwareModule_AddsItOnce()
        {
            ConfigStoreUtility cu = Open(TwoModules);
            Assert.False(cu.SoftwareModuleInstalled);
            cu.AddSoftwareModule();
            Assert.True(cu.SoftwareModuleInstalled);
            AssertLogged(cu, "N8241A Software Module added to Configuration Store");

            // The stub's collection Add throws on a second item with the same name; the utility
            // logs the error and the exception still reaches the caller.
            Assert.ThrowsAny<Exception>(() => cu.AddSoftwareModule());
            AssertLogged(cu, "Error adding N8241A Software Module to Configuration Store:");
        }

        [Fact]
        public void RemoveSoftwareModule_RemovesItAndTheDriverSessionsBasedOnIt()
        {
            ConfigStoreUtility cu = Open(TwoModules);
            cu.AddSoftwareModule();
            cu.AddSampleDriverSession();
            // The stub's SoftwareModules collection removes the driver sessions based on a module
            // when it removes that module, so the sample session goes too.
            Assert.Equal(0, cu.RemoveSoftwareModule());
            Assert.False(cu.SoftwareModuleInstalled);
            Assert.Empty(cu.DriverSessions);
        }

        [Fact]
        public void AddHardwareAssets_AddsOnePerModule()
        {
            ConfigStoreUtility cu = Open(TwoModules);
            cu.AddHardwareAssets();
            Assert.Equal(new[] { "N8241A_ARB1", "N8241A_ARB2" }, Names(cu.HardwareAssets));
            AssertLogged(cu, "Hardware Asset N8241A_ARB2 added to Configuration Store");
        }

        [Fact]
        public void RemoveHardwareAssets_RemovesThem()
        {
            ConfigStoreUtility cu = Open(TwoModules);
            cu.AddHardwareAssets();
            Assert.Equal(0, cu.RemoveHardwareAssets());
            Assert.Empty(cu.HardwareAssets);
        }

        [Fact]
        public void AddDriverSessions_AddsOnePerModule()
        {
            ConfigStoreUtility cu = Port();
            Assert.Equal(new[] { "N8241A_ARB1", "N8241A_ARB2" }, Names(cu.DriverSessions));
            AssertLogged(cu, "Added N8241A_ARB2 Driver Session to Configuration Store");
        }

        [Fact]
        public void AddSampleDriverSession_IsNamedByThePrefix()
        {
            ConfigStoreUtility cu = Open(TwoModules);
            cu.AddSoftwareModule();
            cu.AddSampleDriverSession();
            Assert.Equal(new[] { "N8241A" }, Names(cu.DriverSessions));
        }

        [Fact]
        public void AddDriverSessions_NeedTheSoftwareModuleAndHardwareAssets()
        {
            ConfigStoreUtility cu = Open(TwoModules);
            // Both calls fail while the software module is missing, and each one logs the same
            // error line once.
            Assert.ThrowsAny<Exception>(() => cu.AddDriverSessions());
            Assert.ThrowsAny<Exception>(() => cu.AddSampleDriverSession());
            Assert.Equal(2, Names(cu.ActionLog).Count(
                s => s == "Cannot find N8241A Software Module in Configuration Store:"));

            cu.AddSoftwareModule();
            cu.AddDriverSessions();
            // With the software module present but no hardware assets, each session fails and is
            // logged rather than thrown.
            Assert.Empty(cu.DriverSessions);
            AssertLogged(cu, "Driver Session N8241A_ARB1 could not be added to Configuration Store:");
        }

        [Fact]
        public void RemoveDriverSessions_RemovesEverySessionOfTheSoftwareModule()
        {
            ConfigStoreUtility cu = Port();
            cu.AddSampleDriverSession();
            // A return of 0 goes with success here; see Remove_WithNothingToRemove for the failing
            // case.
            Assert.Equal(0, cu.RemoveDriverSessions());
            Assert.Empty(cu.DriverSessions);
            Assert.True(cu.SoftwareModuleInstalled);
        }

        [Fact]
        public void AddLogicalNames_AddsOnePerDriverSession()
        {
            ConfigStoreUtility cu = Port();
            // Logical names are numbered from 1, one for each driver session added by
            // AddDriverSessions.
            Assert.Equal(new[] { "N8241A_1", "N8241A_2" }, Names(cu.LogicalNames));
            AssertLogged(cu, "Name: N8241A_2 added for Driver Session N8241A_ARB2");
        }

        [Fact]
        public void RemoveLogicalNames_RemovesThem()
        {
            ConfigStoreUtility cu = Port();
            Assert.Equal(0, cu.RemoveLogicalNames());
            Assert.Empty(cu.LogicalNames);
        }

        [Fact]
        public void Remove_WithNothingToRemove()
        {
            ConfigStoreUtility cu = Open(TwoModules);
            Assert.Equal(0, cu.RemoveLogicalNames());
            Assert.Equal(0, cu.RemoveDriverSessions());
            Assert.Equal(0, cu.RemoveHardwareAssets());
            // The three collection removals return 0 and only log when there is nothing to remove,
            // but removing an absent software module returns 1, since the stub's Remove throws for
            // an unknown name.
            Assert.Equal(1, cu.RemoveSoftwareModule());
            AssertLogged(cu, "No Logical Names to remove.", "No Driver Sessions to remove.",
                "No Hardware Assets to remove.", "Error removing N8241A Software Module from Configuration Store:");
        }

        [Fact]
        public void Update_WritesTheStoreThatANewUtilityReadsBack()
        {
            ConfigStoreUtility cu = Port();
            cu.AddSampleDriverSession();
            cu.Update();
            AssertLogged(cu, "Wrote IVI Configuration Store to " + cu.ConfigStorePath);
            string store = File.ReadAllText(cu.ConfigStorePath);
            // Fragments of the stub's XML format, with attributes in the order that Serialize
            // writes them.
            foreach (string s in new[] { "Name=\"IviDriver\" Type=\"IVI-C\" MajorVersion=\"1\"",
                "Name=\"IviFgen\" Type=\"IVI-C\" MajorVersion=\"3\"", "ModulePath=\"AGN6030A.dll\"",
                "SupportedInstrumentModels=\"N8241A\"", "Min=\"1\" Max=\"2\"", "IOResourceDescriptor=\"127.0.0.2\"",
                "Description=\"2nd Agilent N8241A\" Session=\"N8241A_ARB2\"" })
                Assert.Contains(s, store);

            // IVI_CONFIG_STORE still points at the file that Update wrote, so this utility reads
            // that file back.
            ConfigStoreUtility back = new ConfigStoreUtility("N8241A");
            Assert.True(back.SoftwareModuleInstalled);
            Assert.Equal(Names(cu.HardwareAssets), Names(back.HardwareAssets));
            // Serialize writes the sessions in collection order and Deserialize reads them in
            // document order, so the sample session stays last.
            Assert.Equal(new[] { "N8241A_ARB1", "N8241A_ARB2", "N8241A" }, Names(back.DriverSessions));
            Assert.Equal(Names(cu.LogicalNames), Names(back.LogicalNames));

            // The sessions read back are bound to the software module again
            back.RemoveDriverSessions();
            // Deserialize links each session to its software module by name; without that link
            // RemoveDriverSessions would find no sessions of the module and these would remain.
            Assert.Empty(back.DriverSessions);
        }
    }
}
