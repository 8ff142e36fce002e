/*
 * Marker attribute with no data, placed at most once on a type and not inherited by derived types.
 */
using System;

namespace Brivizo.Gui.Documentation
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface | AttributeTargets.Delegate, 
        AllowMultiple = false, Inherited = false)]
    public class GuiSupportAttribute : Attribute
    {
        public GuiSupportAttribute() { }
    }
}
