/*
 * Loads the appSettings key/value pairs from an App.config beside the executing assembly into the
 * static Settings collection, once, when the class is first used.
 */
using System.Collections.Specialized;
using System.IO;
using System.Xml;
using System.Reflection;

namespace Valdenor.Dados.Compact
{
    public static class MobileConfiguration
    {
        public static NameValueCollection Settings;

        /// <summary>
        /// A missing file throws FileNotFoundException; from a static constructor this reaches
        /// callers as a TypeInitializationException, which Manipulador's default constructor
        /// swallows.
        /// </summary>
        static MobileConfiguration()
        {
            string currentAssemblyDir = Path.GetDirectoryName(
                                            Assembly.GetExecutingAssembly()
                                                .Location);

            string filePath = Path.Combine(currentAssemblyDir, "App.config");

            if (!File.Exists(filePath))
            {
                string msg = string.Format(
                "Application configuration file '{0}' not found.", filePath);

                throw new FileNotFoundException(msg);
            }

            XmlDocument confRootDoc = new XmlDocument();
            // With no resolver, Load fetches no external DTD or entity.
            confRootDoc.XmlResolver = null;
            confRootDoc.Load(filePath);

            XmlNodeList confAppSettings = confRootDoc.GetElementsByTagName("appSettings");

            // Get the AppSettings section.
            Settings = new NameValueCollection();

            // Read the application settings.
            foreach (XmlNode node in confAppSettings)
            {
                // Collects every add element under every appSettings element; a repeated key is
                // added again, and the indexer then returns its values joined with commas.
                foreach (XmlNode add in node.SelectNodes("add"))
                {
                    Settings.Add(add.Attributes["key"].Value,
                                       add.Attributes["value"].Value);
                }
            }
        }

    }
}
