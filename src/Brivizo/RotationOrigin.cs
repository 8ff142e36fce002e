namespace Brivizo {

    /// <summary>
    /// Where VectorMath.GetRotation measures an angle from; each value after Left adds a quarter
    /// turn to the angle.
    /// </summary>
    public enum RotationOrigin {
        Left,
        Bottom,
        Right,
        Top
    }
}
