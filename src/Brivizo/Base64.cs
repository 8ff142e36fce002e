using System;

namespace Brivizo
{
    /// <summary>
    /// Base64 text to and from <see cref="BinaryData" />.
    /// </summary>
    public static class Base64
    {
        public static string Encode(BinaryData data)
        {
            return Convert.ToBase64String(data.Data, 0, data.Length);
        }

        public static BinaryData Decode(string text)
        {
            return new BinaryData(Convert.FromBase64String(text));
        }
    }
}
