using UnityEngine;
using System.Collections.Generic;
using GarveRex.Models;

namespace GarveRex.Events
{
    /// <summary>
    /// Raised for a room sound marker: the default voice audio and the audio of subregions.
    /// </summary>
    public class AddRoomSoundSetting
    {
        public readonly GameObject theGameobject;
        public readonly AudioSource theDefaultAudio;
        public readonly List<AudioRegionSetting> listAudioRegionSetting;

        public AddRoomSoundSetting(GameObject go, AudioSource defaultAudio, List<AudioRegionSetting> audioRegionSettingList)
        {
            this.theGameobject = go;
            this.theDefaultAudio = defaultAudio;
            this.listAudioRegionSetting = audioRegionSettingList;
        }
    }
}
