using System;

namespace Brivizo.Gui.Documentation
{
    /// <summary>
    /// Marks a type that can be read from a string through its static Parse method.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct,
        AllowMultiple = false, Inherited = false)]
    public class ParsableAttribute : Attribute
    {
        public ParsableAttribute() { }
    }
}
