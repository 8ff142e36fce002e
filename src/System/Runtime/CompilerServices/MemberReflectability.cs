namespace System.Runtime.CompilerServices {
    /// <summary>
    /// Which members the script compiler keeps reflection data for.
    /// </summary>
    public enum MemberReflectability {
        PublicAndProtected
    }
}
