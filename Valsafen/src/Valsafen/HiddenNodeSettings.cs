using System;
using UnityEngine;

namespace Valsafen
{
    /// <summary>
    /// A refined node's coarse mesh is kept hidden behind its children. The paddings (in meters) are
    /// the hysteresis of refinement: a node's children are created once the camera is within the
    /// refine distance plus creationPadding, and removed only when it is farther than the refine
    /// distance plus removalPadding.
    /// </summary>
    [Serializable]
    public class HiddenNodeSettings
    {
        public bool enabled = true;

        public float creationPadding = 0.5f;

        public float removalPadding = 1f;

        [Tooltip("Lets a node whose bounds hold the camera be refined past the triangle budget.")]
        public bool allowHighPriorityBudgetOverride = false;

        public void OnValidate()
        {
            // Removal past creation keeps a node from being refined and coarsened in turn.
            creationPadding = Mathf.Max(0f, creationPadding);
            removalPadding = Mathf.Max(creationPadding, removalPadding);
        }
    }
}
