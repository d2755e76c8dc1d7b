/*
 * Stores Options as XML in AutoOpener.tss in the add-in settings directory. Load tries that file
 * first, then a .tss file next to the executing assembly, which it copies to the new location
 * through Save. If both fail it returns defaults. Every I/O and parse error is swallowed.
 */
using System;
using System.Reflection;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using TabsStudioExt;

namespace TabsStudioAutoOpener
{
    class OptionsStorage
    {
        private string addinSettingsDirectory;

        public OptionsStorage(string addinSettingsDirectory_)
        {
            addinSettingsDirectory = addinSettingsDirectory_;
        }

        public Options Load()
        {
            try
            {
                using (FileStream fs = new FileStream(GetStoragePath(), FileMode.Open,
                    System.IO.FileAccess.Read, FileShare.Read))
                {
                    XmlSerializer s = new XmlSerializer(typeof(Options));
                    return (Options)(s.Deserialize(CreateSafeReader(fs)));
                }
            }
            catch (Exception)
            {
            }
            // Fallback location; if it loads, it is written to the current path so that later
            // loads find it there.
            try
            {
                using (FileStream fs = new FileStream(GetOldStoragePath(), FileMode.Open,
                    System.IO.FileAccess.Read, FileShare.Read))
                {
                    XmlSerializer s = new XmlSerializer(typeof(Options));
                    Options options = (Options)(s.Deserialize(CreateSafeReader(fs)));
                    Save(options);
                    return options;
                }
            }
            catch (Exception)
            {
            }
            return new Options();
        }

        /// <summary>
        /// FileMode.Create replaces any existing file; a failure is silently ignored, so the caller
        /// cannot tell that the options were not saved.
        /// </summary>
        public void Save(Options options)
        {
            try
            {
                using (FileStream fs = new FileStream(GetStoragePath(), FileMode.Create))
                {
                    XmlSerializer s = new XmlSerializer(typeof(Options));
                    s.Serialize(fs, options);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// DTDs are refused and there is no resolver, so a DOCTYPE makes Deserialize throw, and
        /// Load treats that as a failed read.
        /// </summary>
        private XmlReader CreateSafeReader(Stream stream)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            return XmlReader.Create(stream, settings);
        }

        private string GetOldStoragePath()
        {
            // An assembly at X.dll gives X.tss in the same folder.
            return Path.ChangeExtension(Assembly.GetExecutingAssembly().Location, "tss");
        }

        private string GetStoragePath()
        {
            return Path.Combine(addinSettingsDirectory, "AutoOpener.tss");
        }
    }
}
