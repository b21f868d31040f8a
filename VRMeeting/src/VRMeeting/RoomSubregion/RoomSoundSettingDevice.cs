/*
 * Keeps the room's default voice AudioSource and a map from subregion id to its own AudioSource,
 * filled by one setter.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting.RoomSubregion
{
    /// <summary>
    /// The room's voice audio settings: one AudioSource per subregion id and the default elsewhere.
    /// </summary>
    public class RoomSoundSettingDevice : MonoBehaviour
    {
        public AudioSource defaultAudioSetting;
        public readonly Dictionary<string, AudioSource> subregionAudioSettings = new Dictionary<string, AudioSource>();

        public void SetCustomSceneDataByVisualScripting(AudioSource inDefaultAudio, List<KeyValuePair<string, AudioSource>> inSubregionAudios)
        {
            // A null list throws here, before any setting changes.
            Debug.Log("[RoomSoundSettingDevice][SetCustomSceneDataByVisualScripting] subregions: " + inSubregionAudios.Count);
            defaultAudioSetting = inDefaultAudio;
            foreach (var item in inSubregionAudios)
            {
                // Assigning through the indexer lets a repeated id overwrite the earlier entry,
                // and ids set by earlier calls remain.
                subregionAudioSettings[item.Key] = item.Value;
            }
        }
    }
}
