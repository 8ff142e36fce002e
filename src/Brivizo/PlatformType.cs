namespace Brivizo
{
	public enum PlatformType
	{
		Native
	}
}
