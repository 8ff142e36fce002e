namespace Coroutines {
    /// <summary>
    /// A coroutine is Running until it has finished, then Dead.
    /// </summary>
    public enum CoStatus {
        Running,
        Dead
    }
}
