/*
 * Describes one parameter by name, type, group and display name, and makes its Type serializable
 * to XML through a plain type-name string.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace TelreVan.NT8.StrategyConstructor{
    // Class for holding information about parameters
    public class ParameterInfo
    {
        public string Name { get; set; }
        [XmlIgnore] public Type Type { get; set; }

        [Browsable(false)]
        public string TypeSerializable { get { return Type.Name; } set {
               

                // The namespace is not stored, so only System types round-trip: "Int32" becomes
                // System.Int32. Type.GetType returns null for other names.
                Type = Type.GetType("System." + value);

            } }

        public string GroupName { get; set; }

        public string DisplayName { get; set; }
    }
}
