/*
 * Implements the platform provider for SDL-hosted builds. SDL reports the OS name, and each method
 * branches on that exact string to open URLs, choose a per-user storage folder or locate app
 * content. The content path is computed once and cached in a field, while storage paths are worked
 * out again on each call. Path results pass through NormalizePath before they are returned.
 */
using System;
using System.Globalization;
using System.IO;

namespace Brivizo
{
	internal class FNAPlatform : IPlatformProvider
	{
		/// <summary>
		/// Set once in the constructor from the runtime's directory separator, formatted with the
		/// invariant culture.
		/// </summary>
		readonly string pathSeparator;
		private string appContentPath;

		public PlatformType GetPlatformType() => PlatformType.Native;

		string IPlatformProvider.PathSeparator => pathSeparator;

		public string GetOS()
		{
			return SDL2.SDL.SDL_GetPlatform();
		}

		public bool OpenUrl(string url, bool throwOnError)
		{
			var os = GetOS();
			// Each branch compares against the exact name SDL reports; any other name falls to the
			// final else.
			if (os == "Windows")
			{
				// A failure here is swallowed even when throwOnError is true, so the cmd fallback
				// below still runs.
				try
				{
					// Try launching directly
					System.Diagnostics.Process.Start(url);
					return true;
				}
				catch
				{
					// In practice this isn't entirely reliable, outright process.start seems to just work better... but it's still worth covering all bases
				}

				try
				{
					// Carets are doubled first so the carets added before &, |, < and > are not
					// doubled again; for example a?x=1&y=2 becomes a?x=1^&y=2 before cmd parses
					// it.
					url = url.Replace("^", "^^").Replace("&", "^&").Replace("|", "^|").Replace("<", "^<").Replace(">", "^>");
					System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("cmd", $"/c start {url}") { CreateNoWindow = true });
					return true;
				}
				catch
				{
					if (throwOnError)
						throw;
				}
			}
			else if (os == "Linux")
			{
				try
				{
					System.Diagnostics.Process.Start("xdg-open", url);
					return true;
				}
				catch
				{
					if (throwOnError)
						throw;
				}
			}
			else if (os == "Mac OS X")
			{
				try
				{
					System.Diagnostics.Process.Start("open", url);
					return true;
				}
				catch
				{
					if (throwOnError)
						throw;
				}
			}
			else if (os == "Nintendo Switch")
			{
				// This branch and the next throw regardless of throwOnError.
				throw new NotImplementedException("Cannot open url for platform Nintendo Switch");
			}
			else if (os == "WinRT")
			{
				throw new NotImplementedException("Cannot open url for UWP or Xbox One platforms");
			}
			else
			{
				// Without throwOnError the failure is only written to the console, and the method
				// returns false.
				if (throwOnError)
					throw new PlatformNotSupportedException("Cannot open url for platform " + os);

				Console.WriteLine("Cannot open url for platform " + os);
			}

			// Reached when a launch attempt threw and throwOnError was false, or when the platform
			// is not listed.
			return false;
		}

		public string GetStoragePath(string preferredDirectoryName, string file)
		{
			return Path.Combine(GetStoragePath(preferredDirectoryName), file);
		}

		/// <summary>
		/// Windows uses roaming AppData, macOS and Linux/BSD follow HOME or XDG_DATA_HOME, and any
		/// other platform gets SDL's preference path. For example, on Linux with XDG_DATA_HOME
		/// unset, HOME=/home/u and no preferred name, the result is
		/// /home/u/.local/share/&lt;appName&gt;.
		/// </summary>
		public string GetStoragePath(string preferredDirectoryName)
		{
			// The app name is the running domain's friendly name with its extension and any
			// .vshost text removed; it is also the folder name when none is preferred.
			var appName = Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName).Replace(".vshost", "");
			var sdlPath = SDL2.SDL.SDL_GetPrefPath(null, appName).NormalizePath();

			if (preferredDirectoryName.IsNullOrEmpty(true))
				preferredDirectoryName = appName;

			var platform = SDL2.SDL.SDL_GetPlatform();

			if (platform.Equals("Windows"))
			{
				return Path.Combine(
					Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
					preferredDirectoryName
				).NormalizePath();
			}
			else if (platform.Equals("Mac OS X"))
			{
				// The reason we couldn't use SDL_GetPrefPath here is because in
				// SDL <2.0.15, a periods are replaced with space in directory names.
				string prefPath = Environment.GetEnvironmentVariable("HOME");
				// Without HOME the current directory "." is returned instead of a full path.
				if (string.IsNullOrEmpty(prefPath))
					return ".";
				prefPath +=	"/Library/Application Support";

				return Path.Combine(prefPath, preferredDirectoryName).NormalizePath();
			}
			else if (	platform.Equals("Linux") ||
						platform.Equals("FreeBSD") ||
						platform.Equals("OpenBSD") ||
						platform.Equals("NetBSD"))
			{
				string prefPath = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

				if (string.IsNullOrEmpty(prefPath))
				{
					prefPath = Environment.GetEnvironmentVariable("HOME");

					if (string.IsNullOrEmpty(prefPath))
						return ".";

					prefPath +=	"/.local/share";
				}

				return Path.Combine(prefPath, preferredDirectoryName).NormalizePath();
			}

			return sdlPath;
		}

		public string GetAppContentPath()
		{
			// The first result is cached, so later calls return it even if the environment
			// changes.
			if (appContentPath != null)
				return appContentPath;

			var platform = SDL2.SDL.SDL_GetPlatform();

			if (	platform.Equals("Windows") ||
					platform.Equals("Mac OS X") ||
					platform.Equals("Linux") ||
					platform.Equals("FreeBSD") ||
					platform.Equals("OpenBSD") ||
					platform.Equals("NetBSD"))
			{
				appContentPath = AppDomain.CurrentDomain.BaseDirectory.NormalizePath();
				return appContentPath;
			}

			// Mobile: e.g. Android, iOS
			var sdlPath = SDL2.SDL.SDL_GetBasePath();
			// Each fallback applies only when the previous source gave null or empty.
			if (string.IsNullOrEmpty(sdlPath))
				sdlPath = AppDomain.CurrentDomain.BaseDirectory;
			if (string.IsNullOrEmpty(sdlPath))
				sdlPath = Environment.CurrentDirectory;
			appContentPath = sdlPath.NormalizePath();
			return appContentPath;
		}

		public bool IsPathRooted(string path) => Path.IsPathRooted(path);

		public string GetFullPath(string path) => Path.GetFullPath(path).NormalizePath();

		public FNAPlatform()
		{
			pathSeparator = Path.DirectorySeparatorChar.ToString(CultureInfo.InvariantCulture);
		}
	}
}
