using System.IO;

namespace System {
    public static class PathExtensions {
        /// <summary>
        /// Gives the path with every '/' and '\' turned into the platform's directory separator.
        /// </summary>
        public static string NormalizePath(this string path) {
            if (path == null)
                return null;
            return path.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
        }
    }
}
