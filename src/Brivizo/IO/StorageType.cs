namespace Brivizo.IO
{
    /// <summary>
    /// The first hex digit of a stored value's header. Reserved is never written.
    /// </summary>
    public enum StorageType
    {
        Reserved = 0x0,
        Text = 0x1,
        Binary = 0x2,
        Object = 0x3
    }
}
