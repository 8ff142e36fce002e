using System;
using System.Collections.Generic;

namespace Brivizo
{
	public static class Platform
	{
		private static readonly Lazy<IPlatformProvider> provider = new Lazy<IPlatformProvider>(() => new FNAPlatform());

		/// <summary>
		/// The provider for the platform the library runs on, created on first use.
		/// </summary>
		public static IPlatformProvider Provider => provider.Value;

		/// <summary>
		/// Joins path to basePath (a path that starts with the separator ignores basePath) and
		/// resolves it: "." and empty segments are dropped, ".." removes the segment before it, and
		/// the result has no leading separator. A trailing separator is kept, so normalising the
		/// result again gives it back unchanged.
		/// </summary>
		public static string MakeNonRelativePath(string basePath, string path, string separator)
		{
			if (!path.StartsWith(separator, StringComparison.Ordinal) && !basePath.IsNullOrEmpty())
				path = basePath + separator + path;

			var segments = new List<string>();
			foreach (var segment in path.Split(separator))
			{
				if (segment == "" || segment == ".")
					continue;
				if (segment == "..")
				{
					if (segments.Count > 0)
						segments.RemoveAt(segments.Count - 1);
					continue;
				}
				segments.Add(segment);
			}

			var result = string.Join(separator, segments);
			if (result != "" && path.EndsWith(separator, StringComparison.Ordinal))
				result += separator;
			return result;
		}
	}
}
