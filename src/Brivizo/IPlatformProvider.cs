namespace Brivizo
{
	/// <summary>
	/// What the library asks of the platform it runs on: its name, where to keep files and how to
	/// open a URL.
	/// </summary>
	public interface IPlatformProvider
	{
		string PathSeparator { get; }

		PlatformType GetPlatformType();

		string GetOS();

		bool OpenUrl(string url, bool throwOnError);

		string GetStoragePath(string preferredDirectoryName, string file);

		string GetStoragePath(string preferredDirectoryName);

		string GetAppContentPath();

		bool IsPathRooted(string path);

		string GetFullPath(string path);
	}
}
