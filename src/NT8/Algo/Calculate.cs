/*
 * Calculation modes as combinable flags.
 */
using System;
using System.Xml.Serialization;

namespace TelreVan.NT8.Algo
{
    /// <summary>
    /// Values 1, 2 and 4 each set a single bit, so they combine with |. XmlType fixes the
    /// serialized type name.
    /// </summary>
    [Flags]
    [XmlType(TypeName = "TelreVan.NT8.Algo.Calculate")]
    public enum Calculate
    {
        OnEachTick = 0x1,
        OnBarClose = 0x2,
        NotApplicable = 0x4
    }
}
