using System;

namespace Brivizo.Gui.Documentation
{
    /// <summary>
    /// Attribute for marking methods and properties for documentation generation.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property,
        Inherited = true, AllowMultiple = true)]
    public class GenerateDocsAttribute : Attribute
    {
        /// <summary>
        /// Can be repeated, and is inherited by overriding members.
        /// </summary>
        public GenerateDocsAttribute() { }
    }
}
