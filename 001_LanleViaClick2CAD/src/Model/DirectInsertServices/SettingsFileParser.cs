/*
 * Loads a settings XML file and reports whether any "setting" element has id ASSEMBLY_OF_PARTS and
 * value true, both compared case-insensitively. For example, id="assembly_of_parts" value="TRUE"
 * counts.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace LanleVia.Click2CAD.Model.DirectInsertServices
{
    public class SettingsFileParser : ISettingsFileParser
    {
        #region Methods

        public bool IsPartsAssembly(string settingsFilePath)
        {
            var xml = XDocument.Load(settingsFilePath);
            return xml.Descendants("setting")
                .Where(node =>
                    node.Attribute("id").Value.Equals("ASSEMBLY_OF_PARTS", StringComparison.OrdinalIgnoreCase) 
                    && node.Attribute("value").Value.Equals("true", StringComparison.OrdinalIgnoreCase))
                .Any();
        }

        #endregion
    }
}
