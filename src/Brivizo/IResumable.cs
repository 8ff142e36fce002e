using System.Collections.Generic;

namespace Brivizo
{
    /// <summary>
    /// A job that can be run step by step through <see cref="Resumable{T}" />. Each step yields its progress.
    /// </summary>
    public interface IResumable
    {
        IEnumerable<int> Start();
    }

    /// <summary>
    /// Called after each step of a <see cref="Resumable" />.
    /// </summary>
    public delegate void TickDelegate(Resumable r);
}
