/*
 * Gives the meeting one reachable place for its prefab references, grouped into nested categories.
 * Unity serializes these categories, so the inspector shows them as groups. The static instance is
 * set in Awake and cleared in OnDestroy only if it still points to this object.
 */
using System;
using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// Holds the prefabs the meeting instantiates, by category.
    /// </summary>
    public class VRMeetingPrefabManager : MonoBehaviour
    {
        /// <summary>
        /// Without [Serializable], Unity would not serialize the nested class, and CommonPrefab
        /// would not show in the inspector.
        /// </summary>
        [Serializable]
        public class CommonPrefabs
        {
            public TBDPrefabs TBDPrefabsCategory;
        }

        [Serializable]
        public class TBDPrefabs
        {
            public GameObject streamControllerPrefab;
            public GameObject streamModelPrefab;
            public GameObject gaussianModelPrefab;
        }

        [Serializable]
        public class InMeetingPrefabs
        {
            public ViverseRelatedPrefabs ViverserelatedPrefabsCategory;
        }

        [Serializable]
        public class ViverseRelatedPrefabs
        {
            public GameObject viverseDecoWallTemplate;
        }

        /// <summary>
        /// Null until Awake runs and after this object is destroyed. A script reading it in its own
        /// Awake may still find it null.
        /// </summary>
        public static VRMeetingPrefabManager instance;

        public CommonPrefabs CommonPrefab;
        public InMeetingPrefabs InMeetingPrefab;

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
