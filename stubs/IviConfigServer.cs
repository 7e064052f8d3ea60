// Stand-in for the IVI Foundation's IVI Configuration Server and its COM
// interop assembly, Ivi.ConfigServer.Interop, which runs only on Windows.
// It keeps the store's items, looks them up by name, and reads and writes the
// store as a plain XML file of its own design. Its master location is the
// setting IVI_CONFIG_STORE. Only the members that ConfigStoreUtility uses are here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Ivi.ConfigServer.Interop
{
    /// <summary>
    /// Something a logical name can be bound to.
    /// </summary>
    public interface IviSession
    {
        string Name { get; }
    }

    /// <summary>
    /// A driver session, bound to a software module.
    /// </summary>
    public interface IviDriverSession : IviSession
    {
        string SoftwareModuleName { get; }
    }

    /// <summary>
    /// A software module: a driver and what it supports.
    /// </summary>
    public interface IviSoftwareModule
    {
        string Name { get; }
    }

    /// <summary>
    /// An instrument and its I/O address.
    /// </summary>
    public interface IviHardwareAsset
    {
        string Name { get; }
    }

    /// <summary>
    /// A name that a program uses to reach a session.
    /// </summary>
    public interface IviLogicalName
    {
        string Name { get; set; }
        string Description { get; set; }
        IviSession Session { get; set; }
    }

    /// <summary>
    /// An API that software modules publish.
    /// </summary>
    public class IviPublishedAPIClass
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public int MajorVersion { get; set; }
        public int MinorVersion { get; set; }
    }

    /// <summary>
    /// A range of physical names, such as channels 1 to 2.
    /// </summary>
    public class IviPhysicalRangeClass
    {
        public string Name { get; set; }
        public int Min { get; set; }
        public int Max { get; set; }
    }

    /// <summary>
    /// A kind of physical name that a software module supports.
    /// </summary>
    public class IviPhysicalNameClass
    {
        public string Name { get; set; }
        public string RCName { get; set; }
        public IviCollection<IviPhysicalRangeClass> PhysicalRanges { get; } =
            new IviCollection<IviPhysicalRangeClass>(r => r.Name, null);
    }

    /// <summary>
    /// A software module: a driver, the APIs it publishes and its channels.
    /// </summary>
    public class IviSoftwareModuleClass : IviSoftwareModule
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Prefix { get; set; }
        public string ModulePath { get; set; }
        public string SupportedInstrumentModels { get; set; }
        public IviPublishedAPICollection PublishedAPIs { get; } = new IviPublishedAPICollection();
        public IviCollection<IviPhysicalNameClass> PhysicalNames { get; } =
            new IviCollection<IviPhysicalNameClass>(p => p.Name, null);
    }

    /// <summary>
    /// An instrument and its I/O address.
    /// </summary>
    public class IviHardwareAssetClass : IviHardwareAsset
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string IOResourceDescriptor { get; set; }
    }

    /// <summary>
    /// A driver session: a software module bound to a hardware asset.
    /// </summary>
    public class IviDriverSessionClass : IviDriverSession
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public IviSoftwareModule SoftwareModule { get; set; }
        public IviHardwareAsset HardwareAsset { get; set; }

        /// <summary>
        /// The name of the software module, or null when there is none.
        /// </summary>
        public string SoftwareModuleName
        {
            get
            {
                return SoftwareModule == null ? null : SoftwareModule.Name;
            }
        }
    }

    /// <summary>
    /// A name that a program uses to reach a session.
    /// </summary>
    public class IviLogicalNameClass : IviLogicalName
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public IviSession Session { get; set; }
    }

    /// <summary>
    /// Items of one kind, each under a name of its own.
    /// </summary>
    public class IviCollection<T> : IEnumerable<T> where T : class
    {
        /// <param name="key">Gives an item's name</param>
        /// <param name="removed">Called after an item is removed, or null</param>
        public IviCollection(Func<T, string> key, Action<T> removed)
        {
            m_key = key;
            m_removed = removed;
        }

        public int Count
        {
            get
            {
                return m_items.Count;
            }
        }

        /// <summary>
        /// The i-th item, counting from 1.
        /// </summary>
        public T this[int i]
        {
            get
            {
                return m_items[i - 1];
            }
        }

        /// <summary>
        /// The item of that name; throws when there is none.
        /// </summary>
        public T this[string name]
        {
            get
            {
                T item = Find(name);
                if (item == null)
                    throw new ArgumentException("No item named '" + name + "' in the collection");
                return item;
            }
        }

        /// <summary>
        /// Add an item; throws when one of its name is already there.
        /// </summary>
        public void Add(T item)
        {
            if (Find(m_key(item)) != null)
                throw new ArgumentException("An item named '" + m_key(item) + "' is already in the collection");
            m_items.Add(item);
        }

        /// <summary>
        /// Remove the item of that name; throws when there is none.
        /// </summary>
        public void Remove(string name)
        {
            T item = this[name];
            m_items.Remove(item);
            if (m_removed != null)
                m_removed(item);
        }

        /// <summary>
        /// The item of that name, or null.
        /// </summary>
        internal T Find(string name)
        {
            return name == null ? null : m_items.Find(i => m_key(i) == name);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return m_items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private List<T> m_items = new List<T>();
        private Func<T, string> m_key;
        private Action<T> m_removed;
    }

    /// <summary>
    /// Published APIs, each under its name, version and type.
    /// </summary>
    public class IviPublishedAPICollection : IviCollection<IviPublishedAPIClass>
    {
        public IviPublishedAPICollection()
            : base(a => Key(a.Name, a.MajorVersion, a.MinorVersion, a.Type), null)
        {
        }

        public IviPublishedAPIClass this[string name, int major, int minor, string type]
        {
            get
            {
                return this[Key(name, major, minor, type)];
            }
        }

        private static string Key(string name, int major, int minor, string type)
        {
            return name + " " + major + "." + minor + " " + type;
        }
    }

    /// <summary>
    /// The IVI Configuration Store: its items, and the file they are kept in.
    /// </summary>
    public class IviConfigStoreClass
    {
        public IviConfigStoreClass()
        {
            Clear();
        }

        /// <summary>
        /// The store's file: the setting IVI_CONFIG_STORE. Throws when it is not set.
        /// </summary>
        public string MasterLocation
        {
            get
            {
                // The IVI Configuration Server takes its master location from the Windows
                // registry; this stub reads an environment variable instead.
                string location = Environment.GetEnvironmentVariable("IVI_CONFIG_STORE");
                if (string.IsNullOrEmpty(location))
                    throw new InvalidOperationException("The setting IVI_CONFIG_STORE is not set");
                return location;
            }
        }

        public IviPublishedAPICollection PublishedAPIs { get; private set; }
        public IviCollection<IviSoftwareModule> SoftwareModules { get; private set; }
        public IviCollection<IviHardwareAsset> HardwareAssets { get; private set; }
        public IviCollection<IviDriverSession> DriverSessions { get; private set; }
        public IviCollection<IviLogicalName> LogicalNames { get; private set; }

        /// <summary>
        /// Empty the store.
        /// </summary>
        private void Clear()
        {
            PublishedAPIs = new IviPublishedAPICollection();
            SoftwareModules = new IviCollection<IviSoftwareModule>(m => m.Name, RemoveDriverSessionsOf);
            HardwareAssets = new IviCollection<IviHardwareAsset>(h => h.Name, null);
            DriverSessions = new IviCollection<IviDriverSession>(s => s.Name, null);
            LogicalNames = new IviCollection<IviLogicalName>(l => l.Name, null);
        }

        /// <summary>
        /// A removed software module takes the driver sessions based on it along.
        /// </summary>
        private void RemoveDriverSessionsOf(IviSoftwareModule module)
        {
            foreach (IviDriverSession s in DriverSessions.Where(s => s.SoftwareModuleName == module.Name).ToList())
                DriverSessions.Remove(s.Name);
        }

        /// <summary>
        /// Write the whole store to a file.
        /// </summary>
        public void Serialize(string path)
        {
            XElement store = new XElement("IviConfigurationStore",
                PublishedAPIs.Select(ApiElement));
            foreach (IviSoftwareModuleClass m in SoftwareModules)
            {
                XElement e = new XElement("SoftwareModule",
                    Attr("Name", m.Name), Attr("Description", m.Description),
                    Attr("Prefix", m.Prefix), Attr("ModulePath", m.ModulePath),
                    Attr("SupportedInstrumentModels", m.SupportedInstrumentModels),
                    m.PublishedAPIs.Select(ApiElement));
                foreach (IviPhysicalNameClass p in m.PhysicalNames)
                    e.Add(new XElement("PhysicalName", Attr("Name", p.Name), Attr("RCName", p.RCName),
                        p.PhysicalRanges.Select(r => new XElement("PhysicalRange",
                            Attr("Name", r.Name), Attr("Min", r.Min), Attr("Max", r.Max)))));
                store.Add(e);
            }
            foreach (IviHardwareAssetClass h in HardwareAssets)
                store.Add(new XElement("HardwareAsset", Attr("Name", h.Name),
                    Attr("Description", h.Description), Attr("IOResourceDescriptor", h.IOResourceDescriptor)));
            foreach (IviDriverSessionClass s in DriverSessions)
                store.Add(new XElement("DriverSession", Attr("Name", s.Name), Attr("Description", s.Description),
                    Attr("SoftwareModule", s.SoftwareModuleName),
                    Attr("HardwareAsset", s.HardwareAsset == null ? null : s.HardwareAsset.Name)));
            foreach (IviLogicalName l in LogicalNames)
                store.Add(new XElement("LogicalName", Attr("Name", l.Name), Attr("Description", l.Description),
                    Attr("Session", l.Session == null ? null : l.Session.Name)));
            store.Save(path);
        }

        /// <summary>
        /// Replace the store's content with a file's, linking the items
        /// again by name. Throws when the file is missing or not a store.
        /// </summary>
        public void Deserialize(string path)
        {
            XElement store = XDocument.Load(path).Root;
            if (store.Name != "IviConfigurationStore")
                throw new InvalidDataException(path + " is not an IVI Configuration Store");
            Clear();
            foreach (XElement e in store.Elements("PublishedAPI"))
                PublishedAPIs.Add(ReadApi(e));
            foreach (XElement e in store.Elements("SoftwareModule"))
            {
                IviSoftwareModuleClass m = new IviSoftwareModuleClass
                {
                    Name = (string)e.Attribute("Name"),
                    Description = (string)e.Attribute("Description"),
                    Prefix = (string)e.Attribute("Prefix"),
                    ModulePath = (string)e.Attribute("ModulePath"),
                    SupportedInstrumentModels = (string)e.Attribute("SupportedInstrumentModels")
                };
                foreach (IviPublishedAPIClass a in e.Elements("PublishedAPI").Select(ReadApi))
                    m.PublishedAPIs.Add(PublishedAPIs[a.Name, a.MajorVersion, a.MinorVersion, a.Type]);
                foreach (XElement p in e.Elements("PhysicalName"))
                {
                    IviPhysicalNameClass name = new IviPhysicalNameClass
                    {
                        Name = (string)p.Attribute("Name"),
                        RCName = (string)p.Attribute("RCName")
                    };
                    foreach (XElement r in p.Elements("PhysicalRange"))
                        name.PhysicalRanges.Add(new IviPhysicalRangeClass
                        {
                            Name = (string)r.Attribute("Name"),
                            Min = (int)r.Attribute("Min"),
                            Max = (int)r.Attribute("Max")
                        });
                    m.PhysicalNames.Add(name);
                }
                SoftwareModules.Add(m);
            }
            foreach (XElement e in store.Elements("HardwareAsset"))
                HardwareAssets.Add(new IviHardwareAssetClass
                {
                    Name = (string)e.Attribute("Name"),
                    Description = (string)e.Attribute("Description"),
                    IOResourceDescriptor = (string)e.Attribute("IOResourceDescriptor")
                });
            foreach (XElement e in store.Elements("DriverSession"))
                DriverSessions.Add(new IviDriverSessionClass
                {
                    Name = (string)e.Attribute("Name"),
                    Description = (string)e.Attribute("Description"),
                    SoftwareModule = SoftwareModules.Find((string)e.Attribute("SoftwareModule")),
                    HardwareAsset = HardwareAssets.Find((string)e.Attribute("HardwareAsset"))
                });
            foreach (XElement e in store.Elements("LogicalName"))
                LogicalNames.Add(new IviLogicalNameClass
                {
                    Name = (string)e.Attribute("Name"),
                    Description = (string)e.Attribute("Description"),
                    Session = DriverSessions.Find((string)e.Attribute("Session"))
                });
        }

        private static XElement ApiElement(IviPublishedAPIClass api)
        {
            return new XElement("PublishedAPI", Attr("Name", api.Name), Attr("Type", api.Type),
                Attr("MajorVersion", api.MajorVersion), Attr("MinorVersion", api.MinorVersion));
        }

        private static IviPublishedAPIClass ReadApi(XElement e)
        {
            return new IviPublishedAPIClass
            {
                Name = (string)e.Attribute("Name"),
                Type = (string)e.Attribute("Type"),
                MajorVersion = (int)e.Attribute("MajorVersion"),
                MinorVersion = (int)e.Attribute("MinorVersion")
            };
        }

        /// <summary>
        /// An attribute, or null (which XElement skips) when there is no value.
        /// </summary>
        private static XAttribute Attr(string name, object value)
        {
            return value == null ? null : new XAttribute(name, value);
        }
    }
}
