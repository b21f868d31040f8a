using System;
using UnityEngine;

namespace GarveRex.Models
{
    /// <summary>
    /// The voice audio settings inside a subregion (the object holding the subregion).
    /// </summary>
    [Serializable]
    public class AudioRegionSetting
    {
        public GameObject subRegion;
        public AudioSource voiceAudioSourceSetting;
    }
}
