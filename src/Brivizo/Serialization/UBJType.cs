namespace Brivizo.Serialization
{
    /// <summary>
    /// The UBJSON type markers; each value is the ASCII character written before a value.
    /// </summary>
    public enum UBJType : byte
    {
        Null = (byte)'Z',
        Noop = (byte)'N',
        True = (byte)'T',
        False = (byte)'F',
        Int8 = (byte)'i',
        UInt8 = (byte)'U',
        Int16 = (byte)'I',
        Int32 = (byte)'l',
        Int64 = (byte)'L',
        Float32 = (byte)'d',
        Float64 = (byte)'D',
        HighPrecision = (byte)'H',
        Char = (byte)'C',
        String = (byte)'S',
        ArrayOpen = (byte)'[',
        ArrayClose = (byte)']',
        ObjectOpen = (byte)'{',
        ObjectClose = (byte)'}',
        Count = (byte)'#',
        Type = (byte)'$',
    }
}
