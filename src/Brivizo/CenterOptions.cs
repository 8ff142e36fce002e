namespace Brivizo {

    /// <summary>
    /// How Calc.Center rounds the centred offset.
    /// </summary>
    public enum CenterOptions {
        None,
        Floor,
        Ceiling,
        Round,
        Truncate
    }
}
