using System.Collections.Generic;

namespace UniPrep
{
    /// <summary>
    /// Settings for one preprocessing run. Defines is filled by the caller and changed by
    /// define and undef while compiling; a name mapped to null is defined without a value.
    /// </summary>
    public class CompileArgs
    {
        public string Prefix = "#";
        public Dictionary<string, string> Defines = new Dictionary<string, string>();
        /// <summary>Folder that relative include file names are read from.</summary>
        public string IncludePath = "";
    }
}
