/*
 * Groups prefab references for doors, windows, seats, a table top and a table leg into one
 * serializable class, so a component that holds it shows them together in the Unity Inspector. It
 * has no behaviour, and the fields are only assigned there.
 */
using UnityEngine;

namespace VRMeeting.AR
{
    /// <summary>
    /// Serialized object for ar assets.
    /// </summary>
    [System.Serializable]
    public class ARAssets
    {
        /// <summary>
        /// Each field stands on its own and none is filled from another, so any prefab left
        /// unassigned stays null for whatever code reads it.
        /// </summary>
        public GameObject door100Prefab;
        public GameObject door190Prefab;
        public GameObject door280Prefab;
        public GameObject door370Prefab;
        public GameObject door460Prefab;
        public GameObject door550Prefab;
        public GameObject window95Prefab;
        public GameObject window170Prefab;
        public GameObject window245Prefab;
        public GameObject window320Prefab;
        public GameObject window395Prefab;
        public GameObject window470Prefab;
        public GameObject window545Prefab;
        public GameObject seat70Prefab;
        public GameObject seat90Prefab;
        public GameObject seat160Prefab;
        public GameObject seat230Prefab;
        public GameObject seat300Prefab;
        public GameObject seat370Prefab;
        public GameObject seat440Prefab;
        public GameObject seat510Prefab;
        public GameObject tableTop200Prefab;
        public GameObject tableLegPrefab;
    }
}
