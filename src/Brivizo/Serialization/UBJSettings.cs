/*
 * Groups three options and keeps a static default that is copied both by SetDefault and by
 * Default, so changing the object passed in, or any object handed out, never alters the stored
 * default.
 */
using System;
using Brivizo.Serialization.Streaming;



namespace Brivizo.Serialization
{
    public class UBJSettings: ICloneable
    {
        static UBJSettings _default = new UBJSettings();

        public int MaxArrayOptimizedFormatEmptyBodyCount = 256;
        public Endian Endian = Endian.Big;

        public bool Float32Bit = false;

        public static void SetDefault(UBJSettings settings)
        {
            _default = settings.Clone();
        }


        /// <summary>
        /// Any new field has to be copied here as well, or clones and the default will drop it.
        /// </summary>
        public UBJSettings Clone()
        {
        
            return new UBJSettings
            {
                MaxArrayOptimizedFormatEmptyBodyCount = MaxArrayOptimizedFormatEmptyBodyCount,
                Endian = Endian,
                Float32Bit = Float32Bit
            };
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public static UBJSettings Default
        {
            get { return _default.Clone(); }
        }
    }
}
