using System.Threading;
using UnityEngine;

public static class DestroyTokenWrapperFactory
{
    public static IDestroyTokenWrapper CreateIDestroyTokenWrapper(MonoBehaviour monoBehaviour)
    {
        // Always returns the implementation built on MonoBehaviour.destroyCancellationToken.
        return new DestroyToken2022OrLater(monoBehaviour);
    }
}

/// <summary>
/// The linked source cancels when either the behaviour's destroy token fires or CancelActiveToken
/// is called.
/// </summary>
internal class DestroyToken2022OrLater : IDestroyTokenWrapper
{
    private readonly MonoBehaviour m_Monobehaviour;
    private CancellationTokenSource m_InternalCts;
    private CancellationTokenSource m_LinkedCts;
    private bool m_isDisposed;

    public DestroyToken2022OrLater(MonoBehaviour monobehaviour)
    {
        m_Monobehaviour = monobehaviour;
        m_InternalCts = new CancellationTokenSource();
        // Reading destroyCancellationToken here requires the behaviour to exist, so construct this
        // from Awake or later.
        m_LinkedCts = CancellationTokenSource.CreateLinkedTokenSource(m_Monobehaviour.destroyCancellationToken, m_InternalCts.Token);
    }

    private bool WantsToQuitCallback()
    {
        Dispose();
        return true;
    }

    /// <summary>
    /// Safe to call twice; after disposal CancellationToken returns an already cancelled token.
    /// </summary>
    public void Dispose()
    {
        if (m_isDisposed)
        {
            return;
        }

        // Cancel before Dispose so waiting tasks see cancellation rather than a disposed source.
        m_InternalCts.Cancel();
        m_InternalCts.Dispose();

        m_LinkedCts.Cancel();
        m_LinkedCts.Dispose();

        m_isDisposed = true;
    }

    /**Can be used to cancel the active token. Will call internal cts to also cancel any linked token sources.*/
    public void CancelActiveToken()
    {
        // After Dispose there is nothing to cancel or replace.
        if (m_isDisposed)
        {
            return;
        }

        //cancel the cts
        m_InternalCts.Cancel();
        m_InternalCts.Dispose();

        //cancel any token linked to destroyCancellationToken
        m_LinkedCts.Cancel();
        m_LinkedCts.Dispose();

        //create a new cts for the new scene
        m_InternalCts = new CancellationTokenSource();

        //create a linked token source to the (new) destroyCancellationToken
        m_LinkedCts = CancellationTokenSource.CreateLinkedTokenSource(m_Monobehaviour.destroyCancellationToken, m_InternalCts.Token);
    }

    /**Cancellation token for the active scene. Ensures that tasks are cancelled when  GameObject is destroyed, by either destroying its scene, or the GameObject itself*/
    public CancellationToken CancellationToken
    {
        // A destroyed behaviour compares equal to null in Unity, so callers get a cancelled token
        // instead of a disposed source.
        get
        {
            if (m_Monobehaviour == null || m_isDisposed)
            {
                return new CancellationToken(true);
            }
            return m_LinkedCts.Token;
        }
    }
}
