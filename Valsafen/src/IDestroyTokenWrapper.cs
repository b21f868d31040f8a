/*
 * Exposes a cancellation token that can be cancelled and renewed, and disposed.
 */
using System;
using System.Threading;

public interface IDestroyTokenWrapper : IDisposable
{
    CancellationToken CancellationToken { get; }

    void CancelActiveToken();
}
