using System;

namespace TelreVan.NT8
{
    /// <summary>
    /// Shows or hides a whole inherited property category of an indicator in the property grid.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class BrowsableCategoryAttribute : Attribute
    {
        public string Category { get; private set; }
        public bool Browsable { get; private set; }

        public BrowsableCategoryAttribute(string category, bool browsable)
        {
            Category = category;
            Browsable = browsable;
        }
    }
}
