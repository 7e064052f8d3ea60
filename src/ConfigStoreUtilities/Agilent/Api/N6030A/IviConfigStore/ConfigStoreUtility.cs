using System;
using System.Collections;
using Agilent.Api.N6030A;

namespace Agilent.API.N6030A.IviConfigStore
{
    /// <summary>
    /// A class to port N8241A session information to the
    /// IVI Configuration Store.
    /// 
    /// USAGE:
    /// 
    /// Use to port N8241A instruments 
    /// connectivity and default settings information
    /// to the IVI Configuration Store.
    /// 
    /// To begin, create an object of type
    /// ConfigStoreUtility. Pass into its constructor the
    /// SoftwareModule Prefix for the software module. In this demo,
    /// we use "N8241A".
    /// 
    /// To detect N8241A instruments, use N6030AExplorer.
    /// After you have a list of
    /// detected N8241A instruments (see example 1),
    /// you can then add any or all of the following
    /// using this utility:
    ///     -Software Module
    ///     -Hardware Asset(s)
    ///     -Driver Session(s)
    ///     -Logical Name(s)
    /// 
    /// For each of these, there is an "Add" source method,
    /// a "Remove" source method, and where appropriate,
    /// a ReadOnly property. Each method has a comment that describes
    /// its behavior.
    /// 
    /// Example 1:
    ///
    ///  ConfigStoreUtility X = new ConfigStoreUtility("N8241A");
    ///  X.ForceDiscovery();
    ///  X.AddSoftwareModule();
    ///  X.AddHardwareAssets();
    ///  X.AddDriverSessions();
    ///  X.AddLogicalNames();
    ///  foreach (string s in X.ActionLog) MessageBox.Show(s);
    ///  X.ClearActionLog();
    ///  X.Update();
    ///  foreach (string s in X.ActionLog) MessageBox.Show(s);
    /// 
    /// Example 2: 
    /// 
    ///  To remove an N8241A from the Configuration Store
    ///  use:
    ///    RemoveLogicalNames()
    ///    RemoveDriverSessions()
    ///    RemoveHardwareAssets()
    ///    RemoveSoftwareModule()
    ///  in that order
    /// 
    /// Example 3:
    /// 
    /// To port a configuration from an N8241A having
    /// non-default attributes:
    /// 
    ///    ConfigStoreUtility cu = new ConfigStoreUtility("N8241A");
    /// 
    ///    cu.ForceDiscovery();
    ///    cu.AddSoftwareModule();
    ///    cu.AddHardwareAssets();
    ///    cu.AddDriverSessions();
    ///    cu.AddSampleDriverSession();
    ///    cu.AddLogicalNames();
    /// 
    /// Use the exemplar Driver Session "N8241A" to customize
    /// the attributes.  Then apply and save changes:
    ///    cu.Update();  
    ///
    /// IMPORTANT! Do not remove and re-add these
    /// items to the Configuration Store unless you intend to remove any
    /// custom attributes, logical names, and other configuration
    /// information assigned outside of this utility. 
    /// </summary>   
    public class ConfigStoreUtility
    {

        /// <summary>
        /// Create an instance of this class  
        /// </summary>
        /// <param name="prefix">
        /// Required Software Module Prefix. For N8241A, use "N8241A"
        /// </param>
        public ConfigStoreUtility(string prefix)
        {
            // This variable collects actions
            // taken by this utility.
            m_log = new ArrayList();

            if (prefix == null)
                throw new ArgumentException("Constructor argument cannot be null");

            // Store the prefix
            m_prefix = prefix;

            // Create an IVI configuration store instance
            m_cs = new Ivi.ConfigServer.Interop.IviConfigStoreClass();
            // Look up the IVI Configuration Store master location
            try
            {
                // The location is read first so that the same path is both logged and used by
                // Update.
                m_loc = m_cs.MasterLocation;
            }
            catch (Exception E)
            {
                m_log.Add("Unable to determine location of IVI Configuration Store:");
                m_log.Add(E.Message);
                m_log.Add("");
                throw E;
            }

            // Deserialize from that location
            try
            {
                m_cs.Deserialize(m_cs.MasterLocation);
                m_log.Add("IVI Configuration Store read from " + this.m_loc);
            }
            catch (Exception E)
            {
                m_cs = null;
                m_log.Add("Unable to read IVI Configuration Store" +
                    " from " + this.m_loc + ":");
                m_log.Add(E.Message);
                m_log.Add("");
                throw E;
            }

        }

        /// <summary>
        /// Check that this class contains a valid
        /// IVI Configuration store. Throws an exception
        /// if not valid.
        /// </summary>
        private void ValidateConfigStore()
        {
            if (this.m_cs == null)
                throw new System.InvalidOperationException(
                    "No valid IVI Configuration Store found");
        }

        /// <summary>
        /// Location of the IVI Configuration Store that
        /// this object operates upon.
        /// </summary>
        public string ConfigStorePath
        {
            get
            {
                return this.m_loc;
            }
        }

        /// <summary>
        /// A list of actions taken on the Configuration Store.
        /// </summary>
        public ArrayList ActionLog
        {
            get
            {
                return this.m_log;
            }
        }

        /// <summary>
        /// Clear the action log. (accumulated since instantiation--
        /// or the last clear--that lists actions taken on the configuration
        /// store)
        /// </summary>
        public void ClearActionLog()
        {
            // This swaps in a new list rather than emptying the old one. A list obtained earlier
            // from ActionLog keeps its entries and receives no new ones.
            this.m_log = new ArrayList();
        }

        /// <summary>
        /// Before adding software modules to your configuration store,
        /// call this to get a fresh list of detected N8241A modules.
        /// (Otherwise, list of detected modules is preserved from 
        /// instantiation, or last use of this method)
        /// </summary>
        public void ForceDiscovery()
        {
            // This only resets the flag; the hardware search itself runs at the next call that
            // needs the module list. On a new instance the flag is already false, so the first
            // such call searches anyway.
            this.m_discoveryPerformed = false;
        }

        /// <summary>
        /// Prepare for porting
        /// </summary>
        private void Discover()
        {
            // Perform fresh discovery if forced
            if (m_discoveryPerformed)
                return;

            // This line is reached only when the flag is false. Later calls reuse this list until
            // ForceDiscovery is called.
            m_arbList = N6030AExplorer.Discover();
            // The flag is set before any session is opened, so a module whose serial number can't
            // be read does not cause a repeat search.
            m_discoveryPerformed = true;

            // With no modules found, the Add methods loop zero times and add nothing. Only this
            // log line records the result.
            if (m_arbList.Count < 1)
            {
                m_log.Add("Hardware search found no N8241A modules");
                return;
            }
            m_log.Add("Hardware search found " +
                          m_arbList.Count + " N8241A module(s)");
            m_log.Add("Serial Number");
            foreach (N6030AResource r in m_arbList)
            {
                string serialNumber = null;
                try
                {
                    // A session is opened only to read the serial number for the log. Any failure
                    // in opening or reading records "UNKNOWN" and moves on to the next module.
                    N6030ASession session = r.CreateSession();
                    session.Open();
                    serialNumber = session.Flash.UtilityArea.Name;
                    session.Close();
                }
                catch
                {
                    serialNumber = "UNKNOWN";
                }
                finally
                {
                    // One row is always logged per module, in list order, under the "Serial
                    // Number" header.
                    m_log.Add(serialNumber);
                }
            }
            m_log.Add("------------------------------");
        }

        /// <summary>
        /// Write modifications made to the IVI Configuration
        /// store to its backing file.
        /// </summary>
        public void Update()
        {
            ValidateConfigStore();
            try
            {
                // Writes to the master location read at construction, which is the file the store
                // was loaded from.
                m_cs.Serialize(m_loc);
                m_log.Add("Wrote IVI Configuration Store to " + m_loc);
            }
            catch (Exception E)
            {
                m_log.Add("Error writing IVI Configuration Store:");
                m_log.Add(E.Message);
                m_log.Add("");
                throw E;
            }
        }

        /// <summary>
        /// Can be used to determine if an N8241A software
        /// module is installed in the Configuration Store.
        /// </summary>
        public bool SoftwareModuleInstalled
        {
            get
            {
                ValidateConfigStore();

                try
                {
                    // Existence is tested through the indexer: any exception from the lookup
                    // counts as not installed.
                    Ivi.ConfigServer.Interop.IviSoftwareModule softwareModule
                        = this.m_cs.SoftwareModules[m_prefix];
                    return true;
                }
                catch
                {
                }

                return false;
            }

        }

        /// <summary>
        /// I/O APIs to bind to software modules
        /// </summary>
        private void AddAPIs()
        {
            // Add the IviDriver 1.0 IVI-C API entry
            Ivi.ConfigServer.Interop.IviPublishedAPIClass driverAPI =
                new Ivi.ConfigServer.Interop.IviPublishedAPIClass();
            // Name, type and version together identify the entry. The lookups in AddSoftwareModule
            // use these same four values, so they must stay in step.
            driverAPI.Name = "IviDriver";
            driverAPI.Type = "IVI-C"; // Contractual standardization fields
            driverAPI.MajorVersion = 1;
            driverAPI.MinorVersion = 0;

            // Add the IviFgen 3.0 IVI API entry
            Ivi.ConfigServer.Interop.IviPublishedAPIClass fgenAPI =
                new Ivi.ConfigServer.Interop.IviPublishedAPIClass();
            fgenAPI.Name = "IviFgen";
            fgenAPI.Type = "IVI-C"; // Contractual standardization fields
            fgenAPI.MajorVersion = 3;
            fgenAPI.MinorVersion = 0;

            // Exceptions from either Add are ignored, so an entry already in the store does not
            // stop AddSoftwareModule. The lookups there need only that an entry with these values
            // exists.
            try
            {
                this.m_cs.PublishedAPIs.Add(driverAPI);
            }
            catch { }
            try
            {
                this.m_cs.PublishedAPIs.Add(fgenAPI);
            }
            catch { }
        }


        /// <summary>
        /// Add software module templates that support N8241A arb
        /// </summary>
        public void AddSoftwareModule()
        {
            ValidateConfigStore();

            // Add the published APIs
            AddAPIs();

            // Specify an IVI-C software module entry
            Ivi.ConfigServer.Interop.IviSoftwareModuleClass sm = new Ivi.ConfigServer.Interop.IviSoftwareModuleClass();
            // Name must equal the prefix: the lookups SoftwareModules[m_prefix] and the
            // SoftwareModuleName comparison in RemoveDriverSessions depend on it.
            sm.Name = m_prefix;
            sm.Description = "IVI-C Driver for Agilent N8241A Arbitrary Waveform Generator";
            sm.Prefix = m_prefix;
            sm.ModulePath = "AGN6030A.dll";
            sm.SupportedInstrumentModels = "N8241A";

            // Link the published APIs so the configuration
            // store will load the IVI-C driver. Other users
            // of the configuration store can get a reference
            // to a compatible driver DLL without needing
            // to know the particular driver.
            sm.PublishedAPIs.Add(m_cs.PublishedAPIs["IviDriver", 1, 0, "IVI-C"]);
            sm.PublishedAPIs.Add(m_cs.PublishedAPIs["IviFgen", 3, 0, "IVI-C"]);

            // Specify available physical channels.
            Ivi.ConfigServer.Interop.IviPhysicalRangeClass prange = new Ivi.ConfigServer.Interop.IviPhysicalRangeClass();
            prange.Name = "Channel Range";
            // Channels are numbered 1 and 2.
            prange.Min = 1;
            prange.Max = 2;

            // Specify the kind of physical name (RCName is a Reserved Characters Name)
            Ivi.ConfigServer.Interop.IviPhysicalNameClass pname = new Ivi.ConfigServer.Interop.IviPhysicalNameClass();
            pname.RCName = "Channel";
            pname.PhysicalRanges.Add(prange);

            // By supplying this empty string, channels can be subsequently
            // referenced using only an integer parameter.
            pname.Name = "";
            sm.PhysicalNames.Add(pname);
            
            // Add
            try
            {
                // Unlike the per-instrument Add methods, a failure here is logged and then
                // rethrown to the caller.
                this.m_cs.SoftwareModules.Add(sm);
                m_log.Add(sm.Name + " Software Module added to Configuration Store");
            }
            catch (Exception E)
            {
                m_log.Add("Error adding " + m_prefix +
                    " Software Module to Configuration Store:");
                m_log.Add(E.Message);
                m_log.Add("");
                throw E;
            }
        }

        /// <summary>
        /// Remove the N8241A software module from the Configuration Store.
        /// This will remove all driver sessions based on it, but will not
        /// remove hardware assets or logical names bound to those driver
        /// sessions. Thus you should use this method after 
        /// 'RemoveDriverSessions'.
        /// </summary>
        /// <returns>
        /// 0 Success
        /// 1 Otherwise (check ActionLog for error info)
        /// </returns>
        public int RemoveSoftwareModule()
        {
            ValidateConfigStore();

            int ret = 0;

            try
            {
                this.m_cs.SoftwareModules.Remove(m_prefix);
                m_log.Add(m_prefix + " Software Module removed from Configuration Store");
            }
            catch (Exception E)
            {
                m_log.Add("Error removing " + m_prefix +
                    " Software Module from Configuration Store:");
                m_log.Add(E.Message);
                m_log.Add("");
                ret = 1;
            }

            // The result is 1 only when Remove threw; the log holds the message.
            return ret;
        }

        /// <summary>
        /// Determine if N8241A hardware assets are in the
        /// Configuration store
        /// </summary>
        public ArrayList HardwareAssets
        {
            get
            {
                ValidateConfigStore();
                ArrayList o = new ArrayList();
                // Lists every asset whose name begins with the prefix, not only those this class
                // added.
                foreach (Ivi.ConfigServer.Interop.IviHardwareAsset h in
                    this.m_cs.HardwareAssets)
                    if (h.Name.StartsWith(m_prefix))
                        o.Add(h.Name);
                return o;
            }
        }

        /// <summary>
        /// Add hardware assets for detected N8241A instruments
        /// </summary>
        public void AddHardwareAssets()
        {
            Discover();
            foreach (N6030AResource r in m_arbList)
            {
                // The IP address is both shown in the description and used as the I/O resource
                // descriptor.
                string lan_address = r.Properties["IP Address"].ToString();

                Ivi.ConfigServer.Interop.IviHardwareAssetClass ha =
                    new Ivi.ConfigServer.Interop.IviHardwareAssetClass();
                // This name must equal DriverSessionName(r), because AddDriverSessions finds the
                // asset by the session's name. With prefix "N8241A" and a resource named "A1",
                // both give "N8241A_A1".
                ha.Name = m_prefix + "_" + r.Name;
                ha.Description = "Agilent N8241A on LAN: " +
                    lan_address;
                ha.IOResourceDescriptor = lan_address;

                // A failure for one asset is logged and the loop continues. This method returns
                // nothing, so check ActionLog for partial results.
                try
                {
                    this.m_cs.HardwareAssets.Add(ha);
                    m_log.Add("Hardware Asset " + ha.Name +
                        " added to Configuration Store");
                }
                catch (Exception E)
                {
                    m_log.Add("Error adding Hardware Asset " + ha.Name +
                        " to Configuration Store:");
                    m_log.Add(E.Message);
                    m_log.Add("");
                }
            }
        }

        /// <summary>
        /// Remove hardware assets named
        /// </summary>
        /// <returns>
        /// 0 Success
        /// 1 Otherwise (check ActionLog for error info)
        /// </returns>
        public int RemoveHardwareAssets()
        {
            int ret = 0;
            // The count and names are taken before anything is removed. The collection is indexed
            // from 1 to count here.
            int count = this.m_cs.HardwareAssets.Count;
            ArrayList hardware_assets = new ArrayList(1);

            // Programmatically creating a list
            // avoids exceptions caused by sequencing
            // through a changing collection
            for (int i = 1; i <= count; i++)
            {
                Ivi.ConfigServer.Interop.IviHardwareAsset hardwareAsset =
                    this.m_cs.HardwareAssets[i];
                // Any asset whose name begins with the prefix is chosen, whatever created it.
                if (hardwareAsset.Name.StartsWith(m_prefix))
                    hardware_assets.Add(hardwareAsset.Name);
            }

            // With nothing to remove, the method logs this and still returns 0.
            if (hardware_assets.Count == 0)
                m_log.Add("No Hardware Assets to remove.");

            foreach (string n in hardware_assets)
            {
                try
                {
                    this.m_cs.HardwareAssets.Remove(n);
                    m_log.Add("Hardware Asset " + n +
                        " removed from Configuration Store");
                }
                catch (Exception E)
                {
                    m_log.Add("Hardware Asset " + n +
                        " was not removed from Configuration Store:");
                    m_log.Add(E.Message);
                    m_log.Add("");
                    // One failure sets the result to 1, but the remaining assets are still tried.
                    ret = 1;
                }
            }

            return ret;
        }

        /// <summary>
        /// Determine if there are N8241A Driver Sessions 
        /// in the Configuration Store.
        /// </summary>
        public ArrayList DriverSessions
        {
            get
            {
                ValidateConfigStore();
                ArrayList o = new ArrayList();
                foreach (Ivi.ConfigServer.Interop.IviDriverSession h in
                    this.m_cs.DriverSessions)
                    if (h.Name.StartsWith(m_prefix))
                        o.Add(h.Name);
                return o;
            }
        }

        /// <summary>
        /// This helper method derives a Driver Session name
        /// based on the software module prefix and the resource name.
        /// </summary>
        /// <param name="r">Specifies the resource.</param>
        private string DriverSessionName(N6030AResource r)
        {
            // For prefix "N8241A" and a resource named "A1" this gives "N8241A_A1".
            return m_prefix + "_" + r.Name;
        }

        /// <summary>
        /// Create a driver session for exploration as an exemplar.
        /// It will have the Software Module prefix as its name,
        /// and will not have an associated Hardware Asset.
        /// </summary>
        public void AddSampleDriverSession()
        {
            ValidateConfigStore();

            Ivi.ConfigServer.Interop.IviSoftwareModule softwareModule = null;
            // Without the software module, nothing is added and the exception goes to the caller.
            try
            {
                softwareModule =
                    this.m_cs.SoftwareModules[m_prefix];
            }
            catch (Exception E)
            {
                m_log.Add("No driver sessions added");
                m_log.Add("Cannot find " + m_prefix +
                    " Software Module in Configuration Store:");
                m_log.Add(E.Message);
                m_log.Add("");
                throw E;
            }

            // Create the object
            Ivi.ConfigServer.Interop.IviDriverSessionClass ds =
                new Ivi.ConfigServer.Interop.IviDriverSessionClass();

            // Specify the Driver Session name
            ds.Name = m_prefix;
            // The sample session is named with the bare prefix, so it can't collide with
            // per-instrument names of the form prefix_resource. The DriverSessions property
            // includes it.
            ds.Description = "Sample Driver Session for Agilent N8241A";

            // Associate the software module
            ds.SoftwareModule = softwareModule;

            // A failure to add is only logged and not rethrown, unlike the missing-module case
            // above.
            try
            {
                this.m_cs.DriverSessions.Add(ds);
                m_log.Add("Added " + ds.Name +
                    " Driver Session to Configuration Store");
            }
            catch (Exception E)
            {
                m_log.Add("Driver Session " + ds.Name +
                    " could not be added to Configuration Store:");
                m_log.Add(E.Message);
                m_log.Add("");
            }
        }

        /// <summary>
        /// Add a Driver Session object for each detected N8241A.
        /// Driver session name will be a function
        /// of the software module prefix and the resource name.
        /// </summary>
        public void AddDriverSessions()
        {
            ValidateConfigStore();

            Ivi.ConfigServer.Interop.IviSoftwareModule softwareModule = null;
            // This check comes before Discover, so a missing module ends the call without a
            // hardware search.
            try
            {
                softwareModule =
                    this.m_cs.SoftwareModules[m_prefix];
            }
            catch (Exception E)
            {
                m_log.Add("No driver sessions added");
                m_log.Add("Cannot find " + m_prefix +
                    " Software Module in Configuration Store:");
                m_log.Add(E.Message);
                m_log.Add("");
                throw E;
            }

            // The session name built here must match an asset added by AddHardwareAssets for the
            // same list of modules.
            Discover();
            foreach (N6030AResource r in m_arbList)
            {
                // Create the object
                Ivi.ConfigServer.Interop.IviDriverSessionClass ds =
                    new Ivi.ConfigServer.Interop.IviDriverSessionClass();
                string lan_address = r.Properties["IP Address"].ToString();

                // Specify the Driver Session name
                ds.Name = DriverSessionName(r);
                ds.Description = "Agilent N8241A on LAN: " +
                    lan_address;

                // Associate the software module
                ds.SoftwareModule = softwareModule;

                // Associate the hardware asset
                try
                {
                    // If the hardware asset lookup throws, for example because AddHardwareAssets
                    // was not run, this session is logged as not added and the loop goes on to the
                    // next module.
                    ds.HardwareAsset = m_cs.HardwareAssets[ds.Name];
                    this.m_cs.DriverSessions.Add(ds);
                    m_log.Add("Added " + ds.Name +
                        " Driver Session to Configuration Store");
                }
                catch (Exception E)
                {
                    m_log.Add("Driver Session " + ds.Name +
                        " could not be added to Configuration Store:");
                    m_log.Add(E.Message);
                    m_log.Add("");
                }
            }
        }

        /// <summary>
        /// Remove all Driver Sessions for the N8241A.
        /// Logical names bound to those driver sessions are
        /// not removed.
        /// </summary>
        /// <returns>
        /// 0 Success
        /// 1 Otherwise (check ActionLog for error info)
        /// </returns>
        public int RemoveDriverSessions()
        {
            ValidateConfigStore();

            int ret = 0;
            int count = this.m_cs.DriverSessions.Count;
            ArrayList driver_sessions = new ArrayList();
            // Retrieving a DriverSession list in advance because it
            //  would be unsafe to directly remove while enumerating.
            for (int i = 1; i <= count; i++)
            {
                Ivi.ConfigServer.Interop.IviDriverSession driverSession =
                    this.m_cs.DriverSessions[i];
                // Sessions are chosen by the name of their software module, not by a name prefix
                // as in the other Remove methods. This also catches the sample session and any
                // session bound to this module under another name.
                if (driverSession.SoftwareModuleName == this.m_prefix)
                    driver_sessions.Add(driverSession.Name);
            }

            if (driver_sessions.Count == 0)
                m_log.Add("No Driver Sessions to remove.");

            foreach (string p in driver_sessions)
            {
                try
                {
                    this.m_cs.DriverSessions.Remove(p);
                    m_log.Add("Driver Session " + p +
                        " removed from Configuration Store");
                }
                catch (Exception E)
                {
                    m_log.Add("Driver Session " + p +
                        " could not be removed from Configuration Store:");
                    m_log.Add(E.Message);
                    m_log.Add("");
                    // One failure sets the result to 1; the rest are still tried.
                    ret = 1;
                }
            }

            return ret;
        }

        /// <summary>
        /// Determine which logical names are associated with the
        /// N8241A software module.
        /// </summary>
        public ArrayList LogicalNames
        {
            get
            {
                ValidateConfigStore();
                ArrayList o = new ArrayList();
                foreach (Ivi.ConfigServer.Interop.IviLogicalName h in
                    this.m_cs.LogicalNames)
                    if (h.Name.StartsWith(m_prefix))
                        o.Add(h.Name);
                return o;
            }
        }

        /// <summary>
        /// Add a unique configuration store logical name
        /// for each N8241A driver session in the
        /// configuration store.
        /// </summary>
        public void AddLogicalNames()
        {
            ValidateConfigStore();

            Discover();
            // The counter advances for every discovered module, even when adding its name fails.
            // So the third module always gets "N8241A_3" and "3rd Agilent N8241A", and from 4 on
            // the suffix is "th", as in "4th".
            int count = 1;
            if (m_arbList.Count > 0)
                m_log.Add("Adding Logical Names to Configuration Store...");
            foreach (N6030AResource r in m_arbList)
            {
                string num_str;
                switch (count)
                {
                    case 1: num_str = "1st"; break;
                    case 2: num_str = "2nd"; break;
                    case 3: num_str = "3rd"; break;
                    default: num_str = count + "th";
                        break;
                }


                // Associate the logical name with a driver session
                Ivi.ConfigServer.Interop.IviLogicalName ln =
                    new Ivi.ConfigServer.Interop.IviLogicalNameClass();
                // The logical name depends on the module's position in m_arbList, not on its
                // resource name. If discovery returns modules in a different order, "N8241A_1"
                // will be bound to a different instrument's session.
                ln.Name = m_prefix + "_" + count;
                ln.Description = num_str + " Agilent N8241A";
                string session_name = DriverSessionName(r);
                try
                {
                    Ivi.ConfigServer.Interop.IviDriverSession
                        driverSession =
                        this.m_cs.DriverSessions[session_name];

                    ln.Session = driverSession;

                    this.m_cs.LogicalNames.Add(ln);
                    m_log.Add("Name: " + ln.Name +
                        " added for Driver Session " +
                        driverSession.Name);
                }
                catch (Exception E)
                {
                    m_log.Add("Could not add Name " + ln.Name +
                        " for Driver Session " + session_name + ":");
                    m_log.Add(E.Message);
                    m_log.Add("");
                }

                count++;
            }
        }

        /// <summary>
        /// Remove logical names for this instrument
        /// </summary>
        /// <returns>
        /// 0 Success
        /// 1 Otherwise (check ActionLog for error info)
        /// </returns>
        public int RemoveLogicalNames()
        {
            int ret = 0;
            // The names are collected first, so removals don't change the collection being
            // indexed.
            int count = this.m_cs.LogicalNames.Count;
            ArrayList logical_names = new ArrayList(1);
            // Copy the list in advance to avoid inadvertent
            // removal while iterating.
            for (int i = 1; i <= count; i++)
            {
                Ivi.ConfigServer.Interop.IviLogicalName logicalName =
                    this.m_cs.LogicalNames[i];
                // Any logical name beginning with the prefix is chosen, including ones added
                // outside this class.
                if (logicalName.Name.StartsWith(m_prefix))
                    logical_names.Add(logicalName.Name);
            }

            if (logical_names.Count == 0)
                m_log.Add("No Logical Names to remove.");

            foreach (string l in logical_names)
            {
                try
                {
                    this.m_cs.LogicalNames.Remove(l);
                    m_log.Add("Removed Logical Name " + l +
                        " from Configuration Store");
                }
                catch (Exception E)
                {
                    m_log.Add("Could not remove Logical Name " + l +
                        " from Configuration Store:");
                    m_log.Add(E.Message);
                    m_log.Add("");
                    // One failure sets the result to 1; the rest are still tried.
                    ret = 1;
                }
            }

            return ret;
        }

        // Member variables
        private Ivi.ConfigServer.Interop.IviConfigStoreClass m_cs = null;
        private string m_loc = null;
        private string m_prefix = null;
        /// <summary>
        /// False at construction, so the first call that needs modules runs a search.
        /// </summary>
        private bool m_discoveryPerformed = false;
        /// <summary>
        /// Null until Discover first runs. Every method that loops over it calls Discover first.
        /// </summary>
        private N6030AResourceList m_arbList = null;
        private ArrayList m_log;
    }
}
