// Stand-in for the Agilent N6030A API and the N8241A modules that it finds on
// the LAN, a device that is not on this machine. It connects to nothing: the
// modules are the entries of the setting N6030A_INSTRUMENTS, separated by ';',
// each "name,IP address,serial number". An entry with no serial number stands
// for a module that does not answer.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Agilent.Api.N6030A
{
    /// <summary>
    /// Finds the N8241A modules on the LAN.
    /// </summary>
    public class N6030AExplorer
    {
        /// <summary>
        /// List the modules that the setting N6030A_INSTRUMENTS names,
        /// read afresh at each call. Unset or empty: no modules.
        /// </summary>
        public static N6030AResourceList Discover()
        {
            N6030AResourceList list = new N6030AResourceList();
            string setting = Environment.GetEnvironmentVariable("N6030A_INSTRUMENTS") ?? "";
            foreach (string entry in setting.Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] fields = entry.Split(',');
                list.Add(new N6030AResource(fields[0].Trim(), fields[1].Trim(),
                    fields.Length > 2 ? fields[2].Trim() : ""));
            }
            return list;
        }
    }

    /// <summary>
    /// The modules found by a discovery.
    /// </summary>
    public class N6030AResourceList : List<N6030AResource>
    {
    }

    /// <summary>
    /// A module found on the LAN.
    /// </summary>
    public class N6030AResource
    {
        public N6030AResource(string name, string address, string serialNumber)
        {
            m_name = name;
            m_properties["IP Address"] = address;
            m_serialNumber = serialNumber;
        }

        /// <summary>
        /// The module's name on the LAN.
        /// </summary>
        public string Name
        {
            get
            {
                return m_name;
            }
        }

        /// <summary>
        /// The module's properties; "IP Address" is its address.
        /// </summary>
        public Hashtable Properties
        {
            get
            {
                return m_properties;
            }
        }

        /// <summary>
        /// Create a session that talks to this module.
        /// </summary>
        public N6030ASession CreateSession()
        {
            return new N6030ASession(m_serialNumber);
        }

        private string m_name;
        private Hashtable m_properties = new Hashtable();
        private string m_serialNumber;
    }

    /// <summary>
    /// A session with one module.
    /// </summary>
    public class N6030ASession
    {
        public N6030ASession(string serialNumber)
        {
            m_serialNumber = serialNumber;
        }

        /// <summary>
        /// Connect to the module and read its flash memory.
        /// Throws when the module does not answer.
        /// </summary>
        public void Open()
        {
            if (m_serialNumber.Length == 0)
                throw new InvalidOperationException("The N8241A module does not answer");
            Flash = new N6030AFlash();
            Flash.UtilityArea = new N6030AUtilityArea();
            Flash.UtilityArea.Name = m_serialNumber;
        }

        /// <summary>
        /// Disconnect from the module.
        /// </summary>
        public void Close()
        {
            Flash = null;
        }

        /// <summary>
        /// The module's flash memory, read by Open.
        /// </summary>
        public N6030AFlash Flash { get; private set; }

        private string m_serialNumber;
    }

    /// <summary>
    /// A module's flash memory.
    /// </summary>
    public class N6030AFlash
    {
        /// <summary>
        /// The area that holds the module's identity.
        /// </summary>
        public N6030AUtilityArea UtilityArea { get; set; }
    }

    /// <summary>
    /// The utility area of a module's flash memory.
    /// </summary>
    public class N6030AUtilityArea
    {
        /// <summary>
        /// The module's serial number.
        /// </summary>
        public string Name { get; set; }
    }
}
