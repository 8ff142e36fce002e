/*
 * Declares attribute types that mark assemblies, types and members with script-side naming, case,
 * reflection and inline-code settings. Each one only stores what its constructor or setters are
 * given and has no behavior of its own. Each AttributeUsage line fixes where the attribute may
 * appear and whether it is inherited.
 */
using System;

namespace System.Runtime.CompilerServices {
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface)]
    public sealed class DefaultMemberReflectabilityAttribute : Attribute {
        public DefaultMemberReflectabilityAttribute (MemberReflectability defaultReflectability) {
            DefaultReflectability = defaultReflectability;
        }

        /// <summary>
        /// The private setter makes the value fixed once the constructor has run.
        /// </summary>
        public MemberReflectability DefaultReflectability { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public sealed class InlineCodeAttribute : Attribute {
        public InlineCodeAttribute (string code) {
            Code = code;
        }

        /// <summary>
        /// The required constructor argument; the optional named properties below can be set in the
        /// attribute usage.
        /// </summary>
        public string Code { get; private set; }
        /// <summary>
        /// Settable as named arguments in the attribute usage, unlike Code.
        /// </summary>
        public string GeneratedMethodName { get; set; }
        public string NonVirtualCode { get; set; }
        public string NonExpandedFormCode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event, Inherited=true, AllowMultiple=false)]
    public sealed class PreserveCaseAttribute : Attribute {
        public PreserveCaseAttribute () {
        }
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum, Inherited = true, AllowMultiple = false)]
    public sealed class PreserveMemberCaseAttribute : Attribute {
        /// <summary>
        /// The parameterless form means true, so marking a type with the bare attribute turns
        /// member case preservation on.
        /// </summary>
        public PreserveMemberCaseAttribute () {
            Preserve = true;
        }

        public PreserveMemberCaseAttribute (bool preserve) {
            Preserve = preserve;
        }

        public bool Preserve { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event, Inherited = true, AllowMultiple = false)]
    public sealed class PreserveNameAttribute : Attribute {
        public PreserveNameAttribute () {
        }
    }

    /// <summary>
    /// The only one here allowed on every target. The parameterless constructor means true, while
    /// new ReflectableAttribute(false) records an explicit opt-out.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class ReflectableAttribute : Attribute {
        public bool Reflectable { get; private set; }

        public ReflectableAttribute () {
            Reflectable = true;
        }

        public ReflectableAttribute (bool reflectable) {
            Reflectable = reflectable;
        }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface, Inherited = false, AllowMultiple = false)]
    public sealed class ScriptNameAttribute : Attribute {
        public ScriptNameAttribute (string name) {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
