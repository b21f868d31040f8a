namespace Valsafen
{
    /// <summary>
    /// Records which colliders the occlusion rays hit, by collider instance id.
    /// </summary>
    public interface IColliderIDChecker
    {
        void MarkHit(int colliderId);

        /// <summary>The frame the collider was last hit in, 0 if never.</summary>
        int LastHitFrame(int colliderId);
    }
}
