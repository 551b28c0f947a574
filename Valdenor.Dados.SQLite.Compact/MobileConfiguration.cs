using System;
using System.Collections.Specialized;
using System.Xml;
using System.IO;
using System.Reflection;

namespace Valdenor.Dados.SQLite.Compact
{
	public static class MobileConfiguration
	{
		public static NameValueCollection Settings;
		
		static MobileConfiguration() 
		{
            // Location gives the assembly path; App.config is expected beside it.
            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string caminhoConfig = Path.Combine(path, "App.config");
			if (!File.Exists(caminhoConfig))
			{
                throw new FileNotFoundException(String.Format("Application configuration file '{0}' not found.", caminhoConfig));
			}

			XmlDocument xmlDoc = new XmlDocument();
            // No resolver, so external entities or DTDs in the file are not fetched.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(caminhoConfig);
			XmlNodeList nList = xmlDoc.GetElementsByTagName("appSettings");
			Settings = new NameValueCollection();
			foreach (XmlNode node in nList) 
			{
				foreach(XmlNode child in node.SelectNodes("add"))
				{
					// Each add element needs key and value attributes; comments and other nodes are
					// skipped.
					Settings.Add(child.Attributes["key"].Value,
						child.Attributes["value"].Value);
				}
			}
		}
	}
}
