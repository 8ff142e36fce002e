using System;

namespace Brivizo.Gui.Documentation
{
    /// <summary>
    /// Attribute for marking the allowed child types of a widget.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class ChildWidgetAttribute : Attribute
    {
        /// <summary>
        /// Name is paired with the allowed child Type. A class can list several such pairs and
        /// inherits them.
        /// </summary>
        public ChildWidgetAttribute(string name, Type type)
        {
            Name = name;
            Type = type;
        }
        public string Name { get; private set; }
        public Type Type { get; private set; }
    }
}
