/*
 * Keeps string settings as child elements of a "settings" root in an XML file.
 * EnsureDocumentLoaded has to run first, because it creates the document that GetValue, SetValue
 * and SaveToFile all use. Values change only in memory until SaveToFile writes them back.
 */
using System;
using System.Xml;

namespace SettingsPersistence
{
    class XmlSettingsFile
    {
        private XmlDocument config;
        private string configPath;

        public void EnsureDocumentLoaded()
        {
            
                // If xml not exsit, create it.
            try
            {
                // A new document is built on every call. If Load fails, the error is swallowed and
                // the empty document is kept.
                config = new XmlDocument();
                config.XmlResolver = null;
                config.Load(configPath);
            }catch(Exception){

            }
            // This ensures that a missing or empty file still ends up with a "settings" root that
            // SetValue can append to.
            if(config.SelectSingleNode("settings") == null)
            {
                config.AppendChild(config.CreateElement("settings"));
            }
        }


        public void SaveToFile()
        {
            try{
                var path = System.IO.Path.GetDirectoryName(configPath);
                // A missing folder is created before saving. Any error here is ignored, so a
                // failed save is silent.
                if(!(System.IO.Directory.Exists(path)))
                    System.IO.Directory.CreateDirectory(path);
                // Save the new configuration
                config.Save(configPath);
            }catch(Exception){

            }
        }

        public string GetValue(string node)
        {
            // When several elements match, only the first one's text is returned.
            XmlNode valueNode = config.SelectSingleNode("/settings/" + node);
            // If the node is null, return null
            if (valueNode == null)
                return null;

            // Return the node text
            return valueNode.InnerText;
        }

        public void SetValue(string node, string value)
        {
            XmlNode valueNode = config.SelectSingleNode("/settings/" + node);

            // If node is null, create it.
            if (valueNode == null)
            {
                // A missing setting is added as a new child of the root, holding the given text.
                valueNode = config.CreateNode(XmlNodeType.Element, node, null);
                valueNode.InnerText = value;
                config.SelectSingleNode("settings").AppendChild(valueNode);
                return;
            }

            // Set node text
            valueNode.InnerText = value;
            
        }
    }


}
