// The custom scene's part of the start: the ViverseCustomSceneManager and a small custom scene
// ("CustomScene") whose markers raise their events as a scene does while it loads: a teleport floor,
// a spawn point, a big screen, a table with two chairs, an interact button that shows a lamp and
// plays a timeline, an area trigger at (0, 0, 6) that plays music and a video, a transfer button
// (to the area), a deep link button, a portal button, a deco wall and the sample streaming model.
// "click CustomScene/InteractButton/CustomSceneInteractButton(Clone)" (or TransferButton/
// CustomSceneTransferObj(Clone), LinkButton/CustomSceneDirectLinkObj(Clone), PortalButton/NormalBtn)
// presses a button; "head <x> <y> <z>" moves the headset; "scene" prints what the features show.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CommonComponent;
using GarveRex.Events;
using GarveRex.Manager;
using GarveRex.Models;
using GarveRex.Scripts;
using UnityEngine;
using UnityEngine.Video;

public static partial class Program
{
    private static void SetupCustomScene()
    {
        new GameObject("ViverseCustomSceneManager").AddComponent<ViverseCustomSceneManager>();
        var scene = new GameObject("CustomScene").transform;
        GameObject Place(string name, float x, float z, Transform parent = null)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent ?? scene, false);
            go.transform.localPosition = new Vector3(x, 0, z);
            return go;
        }

        EventBus.TriggerEvent(new AddTeleportArea(Place("Floor", 0, 0)));
        EventBus.TriggerEvent(new AddSpawLocation(Place("Spawn", 0, 0), new List<SpawInfo> { new SpawInfo { go = Place("SpawnPoint", 0, -2), radius = 1 } }));
        EventBus.TriggerEvent(new AddBigScreen(Place("BigScreen", 0, 8), 0));
        var table = Place("Table", 3, 0);
        EventBus.TriggerEvent(new AddSeat(table, new List<SeatInfo> { new SeatInfo { seatObj = Place("Chair1", 1, 0, table.transform), index = 0 }, new SeatInfo { seatObj = Place("Chair2", -1, 0, table.transform), index = 1 } }));

        var lamp = Place("Lamp", -3, 0);
        lamp.SetActive(false);
        var sign = Place("Sign", -3, 1);
        sign.SetActive(false);
        var timeLine = Place("TimeLine", 0, 0);
        EventBus.TriggerEvent(new AddTimeLineEvent("timeline", timeLine, new List<InteractReaction> { new TimeLineShowObject { interactType = InteractType.ShowObject, theObject = sign, startTime = 1 } }));
        var button = Place("InteractButton", -2, 0);
        EventBus.TriggerEvent(new AddInteractButton("button", false, button.AddComponent<BoxCollider>(), button, Place("Normal", 0, 0, button.transform), null, Place("Pressed", 0, 0, button.transform),
            new List<InteractReaction> { new ShowObject { interactType = InteractType.ShowObject, theObject = lamp } },
            new List<TimeLineEventModel> { new TimeLineEventModel { timeLineObject = timeLine, startEvent = true } }));

        var music = Place("Music", 0, 6).AddComponent<AudioSource>();
        music.clip = AudioClip.Create("music", 44100 * 60, 2, 44100, false);
        var video = Place("Video", 0, 7).AddComponent<VideoPlayer>();
        EventBus.TriggerEvent(new AddAreaTrigger("area", Place("Area", 0, 6), 1.5f, false, new List<InteractReaction>
        {
            new PlayAudio { interactType = InteractType.PlayAudio, audioSource = music },
            new PlayVideo { interactType = InteractType.PlayVideo, videoPlayer = video },
        }, new List<TimeLineEventModel>()));
        EventBus.TriggerEvent(new AddTransferButton(Place("TransferButton", 2, -1), null, null, null, null, 0.5f, Place("AreaEntrance", 0, 6)));
        EventBus.TriggerEvent(new AddDeepLinkButton(Place("LinkButton", 4, -1), null, null, null, null, 0.5f, "", "https://viewer.example/custom-scene"));
        EventBus.TriggerEvent(new AddPortalButton(Place("PortalButton", 6, -1), null, null, null, null, null, null, 0.5f, Place("PortalSpot", 6, 3), "custom-scene-2"));
        EventBus.TriggerEvent(new AddDecoWall(Place("DecoWall", 0, 10)));
        var streamed = Place("StreamedModel", -6, 4);
        var data = streamed.AddComponent<PolygonStreamingModelData>();
        data.sourceURL = new Uri(Path.Combine(FindRoot(), "example", "sample.gltf")).AbsoluteUri;
        EventBus.TriggerEvent(new AddPolygonStreamModel(streamed));

        Commands["head"] = arg =>
        {
            var p = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            VRSystem.instance.HmdManager.CameraHeadObj.transform.position = new Vector3(p[0], p[1], p[2]);
        };
        var portal = GameObject.Find("CustomScene/CustomSceneOpenPortalSwitcherObj(Clone)").transform.Find("Portal").gameObject;
        Commands["scene"] = arg => Console.WriteLine($"[Example][CustomScene] lamp: {lamp.activeSelf}, sign: {sign.activeSelf}, music: {music.isPlaying}, video: {video.isPlaying}, " +
            $"rig: {VRSystem.instance.CameraRigRoot.transform.position}, portal open: {portal.activeSelf}, opened URLs: {string.Join(" ", StandIn.Engine.OpenedUrls)}");
    }
}
