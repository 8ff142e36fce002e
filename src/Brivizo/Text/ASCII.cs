namespace Brivizo.Text
{
    /// <summary>
    /// Converts text to and from ASCII. Characters above 127 become '?', or are dropped when
    /// removeExtended is set.
    /// </summary>
    public static class ASCII
    {
        public static BinaryData ToBinaryData(string str, int offset = 0, int length = -1, bool removeExtended = false)
        {
            if (length < 0)
            {
                // A negative length means everything from offset to the end of the string.
                length = str.Length - offset;
            }

            // The buffer keeps the requested length; when characters are dropped or the string is
            // short, the tail stays zero-filled.
            BinaryData data = new BinaryData(length);
            byte[] raw = ((IBinaryDataDotNet)data).Data;

            for (int j = 0, i = offset; j < length && i < str.Length; ++j, ++i)
            {
                char ch = str[i];
                // Casting a char to byte keeps only the low 8 bits, which is why values above 127
                // are handled separately below.
                byte c = (byte)ch;
                if (ch > 127)
                {
                    if (removeExtended)
                    {
                        // Stepping j back lets the next character fill this slot.
                        --j;
                        continue;
                    }
                    c = (byte)'?';
                }

                raw[j] = c;
            }

            return data;
        }

        public static string FromBinaryData(BinaryData data, int offset = 0, int length = -1, bool removeExtended = false)
        {
            if (length < 0)
            {
                length = data.Length - offset;
            }

            byte[] raw = ((IBinaryDataDotNet)data).Data;
            // Dropped characters shorten the string; characters missing from the data leave '\0'
            // characters at its end.
            char[] ch = new char[length];

            for (int i = offset, j = 0; j < length && i < raw.Length; ++j, ++i)
            {
                byte c = raw[i];
                if (c < 128)
                {
                    ch[j] = (char)c;
                }
                else if (removeExtended)
                {
                    // Stepping j back lets the next byte fill this slot; stepping length back keeps
                    // the read inside the range and drops the slot from the string.
                    --j;
                    --length;
                }
                else
                {
                    ch[j] = '?';
                }
            }

            return new string(ch, 0, length);
        }
    }
}
