/*
 * Feeds the custom-scene manager the events a scene raises while loading and checks what each
 * marker becomes: components added to it, prefabs put in its place, devices created or reused, and
 * reactions run when a button is clicked or the headset enters an area. Each test starts from the
 * fresh host, room and managers built in the constructor. It places plain GameObjects with Marker,
 * raises EventBus events, and steps frames where a result only appears later. Several tests also
 * check what is skipped: null or empty list entries, screens past the third, a second device, or a
 * model on an unsupported platform.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommonComponent;
using GarveRex.Events;
using GarveRex.Manager;
using GarveRex.Models;
using GarveRex.Scripts;
using GaussianSplatting.Runtime;
using StandIn;
using UnityEngine;
using UnityEngine.Video;
using Valsafen;
using VRMeeting;
using VRMeeting.AI;
using VRMeeting.Assistant;
using VRMeeting.Events.AvatarEvents;
using VRMeeting.Events.UI;
using VRMeeting.Interact;
using VRMeeting.Minimap;
using VRMeeting.NoneVR.UICanvas;
using VRMeeting.PDSBigScreen;
using VRMeeting.RoomSubregion;
using VRMeeting.Table.FixedChair;
using VRMeeting.Teleport;
using VRMeeting.Viverse.Bulletin;
using VRMeeting.Viverse.CustomScene;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The custom scene's markers: each test places marker objects under a room and raises their
/// events as a scene does while it loads, with the manager enabled.
/// </summary>
public class CustomSceneTests
{
    /// <summary>
    /// Default parent of every marker, so results can be searched with GetComponentsInChildren or
    /// Find from here.
    /// </summary>
    private readonly GameObject room;

    public CustomSceneTests()
    {
        Host.Boot();
        room = new GameObject("Room");
        Host.StartServer();
        new GameObject("VRSystem").AddComponent<VRSystem>();
        Object.Instantiate(Resources.Load<GameObject>("Managers/VRMeetingManagers"));
        new GameObject("ViverseCustomSceneManager").AddComponent<ViverseCustomSceneManager>();
    }

    /// <summary>
    /// Makes an empty object under parent, or under room when that is null, at local (x, 0, z)
    /// turned yaw degrees about y; Marker("A", 1, 2, 90) sits at local (1, 0, 2) facing +x.
    /// </summary>
    private GameObject Marker(string name, float x = 0, float z = 0, float yaw = 0, Transform parent = null)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent ?? room.transform, false);
        go.transform.localPosition = new Vector3(x, 0, z);
        go.transform.localEulerAngles = new Vector3(0, yaw, 0);
        return go;
    }

    /// <summary>
    /// Headset camera transform; the area test moves it in and out of trigger radii.
    /// </summary>
    private static Transform Head => VRSystem.instance.HmdManager.CameraHeadObj.transform;


    [Fact]
    public void TeleportAreas_AreTaggedValidOrInvalid_OnTheTeleportLayer()
    {
        var floor = Marker("Floor");
        var pool = Marker("Pool");
        EventBus.TriggerEvent(new AddTeleportArea(floor));
        EventBus.TriggerEvent(new AddNonTeleportArea(pool));
        Assert.Equal(TeleportingTag.Valid, floor.GetComponent<TeleportableObject>().CurrentTeleportingTag);
        Assert.Equal(TeleportingTag.Invalid, pool.GetComponent<TeleportableObject>().CurrentTeleportingTag);
        Assert.Equal(LayerMask.NameToLayer("Teleport"), floor.layer);
        // Valid and invalid areas both go on the Teleport layer; only their tag differs.
        Assert.Equal(LayerMask.NameToLayer("Teleport"), pool.layer);
    }

    [Fact]
    public void SpawnLocation_GetsOneSpawnInfoPerEntry_WithTheEntryPose_AndANegativeRadiusAsZero()
    {
        var marker = Marker("Spawn");
        var a = Marker("A", 1, 2, 90);
        var b = Marker("B", -1, 0);
        // Entry a has radius -2, the middle SpawInfo has no object, and b has 1.5.
        EventBus.TriggerEvent(new AddSpawLocation(marker, new List<SpawInfo> { new SpawInfo { go = a, radius = -2 }, new SpawInfo(), new SpawInfo { go = b, radius = 1.5f } }));
        Assert.NotNull(marker.GetComponent<VRMeetingAvatarSpawnLocations>());
        var infos = marker.GetComponents<VRMeetingAvatarSpawnInfo>();
        // The entry without an object yields no info, leaving two.
        Assert.Equal(2, infos.Length);
        Assert.Equal(a.transform.position, infos[0].avatarSpawnPosition);
        Assert.Equal(a.transform.rotation, infos[0].avatarSpawnRotation);
        // A negative radius is stored as 0; each info takes its entry object's world pose.
        Assert.Equal(0f, infos[0].avatarSpawnRadius);
        Assert.Equal(1.5f, infos[1].avatarSpawnRadius);
    }

    [Fact]
    public void BigScreens_UpToThreeReplaceTheirMarkers_WithTheMarkerIndex()
    {
        // Four markers at x = 0, 2, 4, 6 facing 180°; marker i is raised with index 4 - i, giving
        // 4, 3, 2, 1.
        var markers = Enumerable.Range(0, 4).Select(i => Marker("Screen" + i, i * 2, 5, 180)).ToArray();
        for (int i = 0; i < 4; i++)
        {
            EventBus.TriggerEvent(new AddBigScreen(markers[i], 4 - i));
        }
        // The screens appear only after a frame.
        Engine.Step();
        var screens = room.GetComponentsInChildren<PDSBigScreenController>();
        // Only the first three become screens; the fourth marker, raised with index 1, gets none.
        Assert.Equal(new[] { 4, 3, 2 }, screens.Select(s => s.screenIndex));
        // Screen 1 took marker 1's local pose, x = 1 * 2 = 2, z = 5.
        Assert.Equal(new Vector3(2, 0, 5), screens[1].transform.localPosition);
        Assert.Equal(markers[1].transform.localRotation, screens[1].transform.localRotation);
        // Unity's == null is true for destroyed objects, so replaced markers are gone while the
        // fourth remains.
        Assert.True(markers[0] == null && markers[2] == null);
        Assert.True(markers[3] != null);
    }

    [Fact]
    public void Seat_MakesACustomTable_WithASeatTargetAtEachChair_SharingItsIndex()
    {
        var table = Marker("Table");
        var chairA = Marker("ChairA", 1, 0, 0, table.transform);
        var chairB = Marker("ChairB", -1, 0, 0, table.transform);
        // Null and empty SeatInfo entries yield no seat; chairA carries index 2 and chairB index
        // 1.
        EventBus.TriggerEvent(new AddSeat(table, new List<SeatInfo> { new SeatInfo { seatObj = chairA, index = 2 }, null, new SeatInfo(), new SeatInfo { seatObj = chairB, index = 1 } }));
        var custom = table.GetComponent<VRMeeting.Table.Table>();
        Assert.True(custom.isCustomShapeAndSize);
        // Seats are ordered by index, so chairB comes first though it is listed last.
        Assert.Equal(new[] { 1, 2 }, custom.seats.Select(s => s.SeatIndex));
        Assert.Equal(chairB.transform.position, custom.seats[0].transform.position);
        // Seat targets are made under the table at each chair's world position and are valid
        // teleport spots.
        Assert.Equal(table.transform, custom.seats[0].transform.parent);
        Assert.Equal(TeleportingTag.Valid, custom.seats[0].CurrentTeleportingTag);
        // Each chair gets a ChairHelper carrying the same index as its seat target.
        Assert.Equal(1, chairB.GetComponent<ChairHelper>().SeatIndex);
        Assert.Equal(2, chairA.GetComponent<ChairHelper>().SeatIndex);
        Assert.NotNull(table.GetComponent<VRMeeting.Table.AlwaysOnTableHandler>());
    }

    /// <summary>
    /// Marker whose Subregion id is its own name.
    /// </summary>
    private GameObject Region(string id)
    {
        var go = Marker(id);
        go.AddComponent<Subregion>().subregionId = id;
        return go;
    }

    [Fact]
    public void ChairStyles_StartWithTheDefaultRegion_AndSkipEntriesWithoutASubregion()
    {
        var marker = Marker("ChairStyle");
        // Entries: one with no subRegion, one whose object lacks a Subregion, and the real region
        // Stage.
        var entries = new List<ChairStyleInfo> { new ChairStyleInfo { chairStyleType = 5 }, new ChairStyleInfo { subRegion = Marker("Plain"), chairStyleType = 6 }, new ChairStyleInfo { subRegion = Region("Stage"), chairStyleType = 2 } };
        EventBus.TriggerEvent(new AddChairStyle(marker, 3, entries));
        // A second event with a null list still adds its default entry.
        EventBus.TriggerEvent(new AddChairStyle(Marker("ChairStyle2"), 4, null));
        // Both events share a single device under the room.
        var device = Object.FindObjectsOfType<AvatarChairStyleDevice>().Single();
        Assert.Equal(room.transform, device.transform.parent);
        // Each event adds its default chair for DefaultRegion first, then one entry per real
        // subregion, so the first two entries are dropped and the result is 3, then Stage 2, then
        // 4.
        Assert.Equal(new[] { "DefaultRegion:3", "Stage:2", "DefaultRegion:4" }, device.chairStyles.Select(c => c.regionId + ":" + c.chairId));
    }

    [Fact]
    public void SubregionAndRoomSoundDevices_AreAddedOnce_AndReused()
    {
        var first = Region("Hall");
        EventBus.TriggerEvent(new AddSubRegion(first));
        EventBus.TriggerEvent(new AddSubRegion(Region("Stage")));
        // The second region's event reuses the device on the first region's object instead of
        // adding another.
        Assert.Same(first.GetComponent<SubregionDevice>(), Object.FindObjectsOfType<SubregionDevice>().Single());

        var hallAudio = Marker("HallAudio").AddComponent<AudioSource>();
        var defaultAudio = Marker("DefaultAudio").AddComponent<AudioSource>();
        var sound = Marker("Sound");
        // Hall maps to its own voice source; the default source is passed for everything else.
        EventBus.TriggerEvent(new AddRoomSoundSetting(sound, defaultAudio, new List<AudioRegionSetting> { new AudioRegionSetting { subRegion = first, voiceAudioSourceSetting = hallAudio } }));
        EventBus.TriggerEvent(new AddRoomSoundSetting(Marker("Sound2"), defaultAudio, new List<AudioRegionSetting> { new AudioRegionSetting { subRegion = Region("Stage") } }));
        var device = Object.FindObjectsOfType<RoomSoundSettingDevice>().Single();
        // The second setting is not applied: the device stays on the first marker and its keys
        // hold only Hall.
        Assert.Same(sound, device.gameObject);
        Assert.Same(defaultAudio, device.defaultAudioSetting);
        Assert.Equal(new[] { "Hall" }, device.subregionAudioSettings.Keys);
        Assert.Same(hallAudio, device.subregionAudioSettings["Hall"]);
    }

    /// <summary>The normal, hover and pressed looks of a button marker.</summary>
    private GameObject[] Looks(GameObject marker, string prefix = "")
    {
        // Children named prefix + Normal, Hover and Pressed at the marker's origin; the portal
        // test uses the "Opened" prefix for the open-state looks.
        return new[] { "Normal", "Hover", "Pressed" }.Select(n => Marker(prefix + n, 0, 0, 0, marker.transform)).ToArray();
    }

    [Fact]
    public void PortalButton_OpensItsPortalAtThePortalObject_AndClosesIt()
    {
        var marker = Marker("PortalButton", 1, 1);
        var looks = Looks(marker);
        var opened = Looks(marker, "Opened");
        var target = Marker("PortalTarget", 3, 4, 90);
        EventBus.TriggerEvent(new AddPortalButton(marker, looks[0], looks[1], looks[2], opened[0], opened[1], opened[2], 0.2f, target, "world-7"));
        // Setting up the button hides the target marker and the opened looks.
        Assert.False(target.activeSelf);
        Assert.False(opened[0].activeSelf);
        // The switcher prefab is put under the room and holds the Portal object that the button
        // shows and hides.
        var portal = room.transform.Find("CustomSceneOpenPortalSwitcherObj(Clone)/Portal").gameObject;

        // NormalBtn is created in the marker by the handler; clicking it shows the pressed look at
        // once.
        Assert.True(Pointer.Click(marker.transform.Find("NormalBtn").gameObject));
        Assert.True(looks[2].activeSelf);
        // The portal opens within 30 frames at the target's world pose, yaw 90.
        Assert.True(Engine.RunUntil(() => portal.activeSelf, 30));
        Assert.Equal(target.transform.position, portal.transform.position);
        Assert.Equal(90f, portal.transform.eulerAngles.y, 3);
        // While open, the normal look is hidden in the hierarchy and the opened normal look shows.
        Assert.False(looks[0].activeInHierarchy || looks[2].activeSelf);
        Assert.True(opened[0].activeSelf);

        // While open, the normal button takes no clicks; the pressed button closes the portal.
        Assert.False(Pointer.Click(marker.transform.Find("NormalBtn").gameObject));
        Assert.True(Pointer.Click(marker.transform.Find("PressedBtn").gameObject));
        Assert.True(Engine.RunUntil(() => !portal.activeSelf, 30));
        // After closing, the looks switch back.
        Assert.True(looks[0].activeSelf);
        Assert.False(opened[0].activeSelf);
    }

    [Fact]
    public void DeepLinkButton_OpensItsPackageBeforeItsUrl_AfterTheDelay()
    {
        var app = Marker("AppLink");
        var collider = app.AddComponent<BoxCollider>();
        var looks = Looks(app);
        EventBus.TriggerEvent(new AddDeepLinkButton(app, collider, looks[0], looks[1], looks[2], 0.5f, "com.example.app", "https://app.example"));
        var web = Marker("WebLink");
        // Web link with an empty package, null collider and looks, and zero delay.
        EventBus.TriggerEvent(new AddDeepLinkButton(web, null, null, null, null, 0f, "", "https://web.example"));

        Assert.True(Pointer.Click(app.transform.Find("CustomSceneDirectLinkObj(Clone)").gameObject));
        // Nothing opens in the first 10 frames, so the app link waits before opening.
        Engine.Step(10);
        Assert.Empty(Engine.OpenedUrls);
        Assert.True(Engine.RunUntil(() => Engine.OpenedUrls.Count == 1, 30));
        // With a package set, the package's intent address is opened instead of the URL.
        Assert.Equal("intent:#Intent;package=com.example.app;end", Engine.OpenedUrls[0]);
        Assert.True(Pointer.Click(web.transform.Find("CustomSceneDirectLinkObj(Clone)").gameObject));
        Assert.True(Engine.RunUntil(() => Engine.OpenedUrls.Count == 2, 5));
        // With an empty package, the URL itself is opened.
        Assert.Equal("https://web.example", Engine.OpenedUrls[1]);
    }

    [Fact]
    public void TransferButton_MovesTheRigToTheDestinationPose_NumberedOnlyWhenSetUp()
    {
        // A button with every part null is accepted but not numbered, so the set-up button below
        // is index 0.
        EventBus.TriggerEvent(new AddTransferButton(Marker("Broken"), null, null, null, null, 0f, null));
        var marker = Marker("Transfer");
        var colliderObj = Marker("Collider", 0, 0, 0, marker.transform);
        var collider = colliderObj.AddComponent<BoxCollider>();
        // The collider is on a child, 2 x 1 x 0.1, with its centre 0.5 up.
        collider.size = new Vector3(2, 1, 0.1f);
        collider.center = new Vector3(0, 0.5f, 0);
        var looks = Looks(marker);
        var destination = Marker("Destination", 10, -4, 270);
        EventBus.TriggerEvent(new AddTransferButton(marker, collider, looks[0], looks[1], looks[2], 0.3f, destination));

        // The handler puts its prefab under the collider's object.
        var button = colliderObj.transform.Find("CustomSceneTransferObj(Clone)").gameObject;
        var copy = button.GetComponent<BoxCollider>();
        Assert.Equal(collider.size, copy.size);
        Assert.Equal(collider.center, copy.center);
        // The prefab's collider copies size and centre; the copy is enabled and the marker's own
        // collider disabled.
        Assert.True(copy.enabled && !collider.enabled);
        // Only the normal look shows before a click.
        Assert.True(looks[0].activeSelf && !looks[1].activeSelf && !looks[2].activeSelf);

        Assert.True(Pointer.Click(button));
        Assert.True(looks[2].activeSelf && !looks[0].activeSelf);
        var rig = VRSystem.instance.CameraRigRoot.transform;
        // The rig moves to the destination's world position (10, 0, -4) within 30 frames, turned
        // to 270.
        Assert.True(Engine.RunUntil(() => rig.position == destination.transform.position, 30));
        Assert.Equal(270f, rig.eulerAngles.y, 3);
        Assert.True(looks[0].activeSelf && !looks[2].activeSelf);
        // One log line for index 0 means exactly one button was numbered.
        Assert.Equal(1, Host.LogCount("[Transfer] index: 0"));
    }

    [Fact]
    public void AreaTrigger_RunsItsReactionsWhenTheHeadsetEntersItsRadius_AndUndoesThemOnLeaving()
    {
        var lamp = Marker("Lamp");
        lamp.SetActive(false);
        var wall = Marker("Wall");
        var speaker = Marker("Speaker").AddComponent<AudioSource>();
        speaker.clip = AudioClip.Create("music", 441000, 1, 44100, false);
        var video = Marker("Video").AddComponent<VideoPlayer>();
        var door = Marker("Door").AddComponent<Animator>();
        var web = Marker("Web");
        web.SetActive(false);
        var reactions = new List<InteractReaction>
        {
            new ShowObject { interactType = InteractType.ShowObject, theObject = lamp },
            new HideObject { interactType = InteractType.HideObject, theObject = wall },
            new PlayAudio { interactType = InteractType.PlayAudio, audioSource = speaker },
            new PlayVideo { interactType = InteractType.PlayVideo, videoPlayer = video },
            new PlayAnimatior { interactType = InteractType.PlayAnimatior, animator = door, stateDefault = "Closed", statePlay = "Open" },
            new CreateWeb { interactType = InteractType.CreateWeb, webObject = web, url = "https://page.example" },
            null,
        };
        // Area at (5, 0, 0) with radius 2; raised with false, its reactions are undone when the
        // head leaves.
        var area = Marker("Area", 5, 0);
        EventBus.TriggerEvent(new AddAreaTrigger("area-1", area, 2f, false, reactions, new List<TimeLineEventModel>()));
        var kept = Marker("KeptArea", 5, 0);
        var bell = Marker("Bell");
        bell.SetActive(false);
        // Second area at the same spot with radius 1; raised with true, its reaction is kept after
        // leaving.
        EventBus.TriggerEvent(new AddAreaTrigger("area-2", kept, 1f, true, new List<InteractReaction> { new ShowObject { interactType = InteractType.ShowObject, theObject = bell } }, new List<TimeLineEventModel>()));
        Engine.Step();
        // Head at the origin, 5 units away: nothing has run.
        Assert.False(lamp.activeSelf || speaker.isPlaying || video.isPlaying || bell.activeSelf);

        // Ignoring height, (5.5, 1.5) is √(0.25 + 2.25) ≈ 1.58 from the centre: inside 2 but
        // outside 1, so only the first area fires.
        Head.position = new Vector3(5.5f, 1.6f, 1.5f);
        Engine.Step();
        Assert.True(lamp.activeSelf && !wall.activeSelf && speaker.isPlaying && video.isPlaying && web.activeSelf);
        // The door plays its statePlay state.
        Assert.True(door.GetCurrentAnimatorStateInfo(0).IsName("Open"));
        Assert.False(bell.activeSelf);
        // Now at distance 0, inside the radius-1 area, so the bell shows.
        Head.position = new Vector3(5f, 1.6f, 0f);
        Engine.Step();
        Assert.True(bell.activeSelf);

        Head.position = new Vector3(0f, 1.6f, 0f);
        Engine.Step();
        // Back at the origin, the first area's reactions are reversed: lamp hidden, wall shown,
        // audio and video stopped, web hidden.
        Assert.False(lamp.activeSelf || !wall.activeSelf || speaker.isPlaying || video.isPlaying || web.activeSelf);
        Assert.True(door.GetCurrentAnimatorStateInfo(0).IsName("Closed"));
        // The door returns to its stateDefault state, while the kept area's bell stays shown.
        Assert.True(bell.activeSelf);
    }

    [Fact]
    public void TimeLine_RunsItsReactionsAtTheirTimes_InTimeOrder()
    {
        var early = Marker("Early");
        var late = Marker("Late");
        late.SetActive(false);
        var timeLine = Marker("TimeLine");
        EventBus.TriggerEvent(new AddTimeLineEvent("timeline-1", timeLine, new List<InteractReaction>
        {
            new TimeLineShowObject { interactType = InteractType.ShowObject, theObject = late, startTime = 1f },
            new TimeLineHideObject { interactType = InteractType.HideObject, theObject = early, startTime = 0.5f },
        }));
        // Raised alone, the timeline does not start: after 60 frames early is still shown.
        Engine.Step(60);
        Assert.True(early.activeSelf);

        // An area trigger whose timeline entry is set to start runs the timeline; the null entry
        // is skipped.
        EventBus.TriggerEvent(new AddAreaTrigger("area", Marker("Area"), 1f, true, new List<InteractReaction>(), new List<TimeLineEventModel> { new TimeLineEventModel { timeLineObject = timeLine, startEvent = true }, null }));
        // The hide at 0.5 runs first.
        Assert.True(Engine.RunUntil(() => !early.activeSelf, 20));
        Assert.False(late.activeSelf);
        // The show at 1 has still not run 12 frames later, and runs within 6 more.
        Engine.Step(12);
        Assert.False(late.activeSelf);
        Assert.True(Engine.RunUntil(() => late.activeSelf, 6));
    }

    [Fact]
    public void InteractButton_RunsItsReactionsAndTimeLinesOnClick_SharedWhenMultiPlayer()
    {
        var marker = Marker("Button");
        var collider = marker.AddComponent<BoxCollider>();
        var looks = Looks(marker);
        var lamp = Marker("Lamp");
        lamp.SetActive(false);
        var sign = Marker("Sign");
        sign.SetActive(false);
        var timeLine = Marker("TimeLine");
        EventBus.TriggerEvent(new AddTimeLineEvent("timeline", timeLine, new List<InteractReaction> { new TimeLineShowObject { interactType = InteractType.ShowObject, theObject = sign, startTime = 0.2f } }));
        EventBus.TriggerEvent(new AddInteractButton("button-1", true, null, marker, looks[0], looks[1], looks[2],
            new List<InteractReaction> { new ShowObject { interactType = InteractType.ShowObject, theObject = lamp } },
            new List<TimeLineEventModel> { new TimeLineEventModel { timeLineObject = timeLine, startEvent = true } }));

        // The handler puts its prefab in the marker and moves the collider there.
        var button = marker.transform.Find("CustomSceneInteractButton(Clone)").gameObject;
        Assert.True(button.GetComponent<BoxCollider>().enabled && !collider.enabled);
        // Passing true makes both the trigger controller and the room's reaction object for Lamp
        // multiplayer.
        Assert.True(marker.GetComponent<ButtonTriggerController>().isMultiPlayer);
        Assert.True(room.GetComponents<InteractObject>().Single(r => r.id == "Lamp").isMultiPlayer);
        Engine.Step(30);
        // Nothing runs before the click.
        Assert.False(lamp.activeSelf || sign.activeSelf);

        Assert.True(Pointer.Click(button));
        // The click shows the lamp at once, and the timeline shows the sign within 10 frames.
        Assert.True(lamp.activeSelf);
        Assert.True(Engine.RunUntil(() => sign.activeSelf, 10));
    }

    [Fact]
    public void BulletinDecoWallAndMinimap_AreSetUpFromTheirMarkers()
    {
        var board = Marker("Board");
        var place = Marker("BulletinPlace", 2, 2);
        EventBus.TriggerEvent(new AddBulletin(board, "news", place.transform));
        var bulletin = board.GetComponentInChildren<ViverseBulletinUIHelper>();
        // The bulletin UI goes under the board at its origin, keeping the tag and the place
        // transform.
        Assert.Equal(board.transform, bulletin.transform.parent);
        Assert.Equal(Vector3.zero, bulletin.transform.localPosition);
        Assert.Equal("news", bulletin.uiTag);
        Assert.Same(place.transform, bulletin.uiTransform);

        var wallMarker = Marker("DecoWall", 1, 3, 30);
        wallMarker.transform.localScale = new Vector3(2, 2, 2);
        EventBus.TriggerEvent(new AddDecoWall(wallMarker));
        var wall = room.transform.Find("ViverseDecoWall(Clone)");
        // The wall takes the marker's world position and scale, with yaw 30 + 180 = 210.
        Assert.Equal(new Vector3(1, 0, 3), wall.position);
        Assert.Equal(210f, wall.eulerAngles.y, 3);
        Assert.Equal(new Vector3(2, 2, 2), wall.localScale);

        var map = Marker("Minimap");
        var drawer = map.AddComponent<MiniMapFloorDrawer>();
        drawer.minX = -10;
        drawer.maxZ = 20;
        drawer.floors = new[] { new MiniMapFloorDrawer.Floor { FloorName = "1F", MinY = 0, MaxY = 3 }, new MiniMapFloorDrawer.Floor { FloorName = "2F", MinY = 3, MaxY = 6 } };
        EventBus.TriggerEvent(new AddMiniMapFloor(map));
        // The copy to MinimapFloorData happens after a frame.
        Engine.Step();
        var data = map.GetComponent<MinimapFloorData>();
        Assert.Equal((-10f, 20f), (data.MinX, data.MaxZ));
        Assert.Equal(new[] { "1F 0-3", "2F 3-6" }, data.Floors.Select(f => $"{f.FloorName} {f.MinY}-{f.MaxY}"));
        // Once copied, the drawer is removed.
        Assert.Null(map.GetComponent<MiniMapFloorDrawer>());
        // The deco wall marker has been destroyed.
        Assert.True(wallMarker == null);
    }

    [Fact]
    public void PolygonStreamModel_WaitsForTheDeviceStreamController_ThenStreamsTheMarkerModel()
    {
        var marker = Marker("Streamed");
        var data = marker.AddComponent<PolygonStreamingModelData>();
        // The source is a local glTF file turned into a file URI.
        data.sourceURL = new Uri(Path.Combine(Host.RepoRoot, "example/sample.gltf")).AbsoluteUri;
        data.normalOption = NormalsMode.CALCULATEFROMTHETRIANGLES;
        data.qualityPriority = 2.7f;
        data.lightProbeUsage = true;
        EventBus.TriggerEvent(new AddPolygonStreamModel(marker));
        Engine.Step(5);
        // Without a model viewing device nothing streams, even after 5 frames.
        Assert.Null(marker.GetComponentInChildren<StreamingModel>());

        var device = Object.Instantiate(Resources.Load<GameObject>("Menu/ModelViewingDevice")).GetComponent<VRMeeting.Menu.ModelViewingDevice>();
        // Once the device exists the model appears within 10 frames, using the device's stream
        // controller.
        Assert.True(Engine.RunUntil(() => marker.GetComponentInChildren<StreamingModel>() != null, 10));
        var model = marker.GetComponentInChildren<StreamingModel>();
        Assert.Same(device.StreamController, model.streamController);
        Assert.Equal(data.sourceURL, model.sourceUrl);
        // A quality priority of 2.7 arrives as 2.
        Assert.Equal(2, model.StreamingRuntimeOptionsSettings.qualityPriority);
        Assert.True(model.lightProbeUsage);
    }

    [Fact]
    public void AssistantNpcSetting_PlacesTheGuideNpcAtTheMarker()
    {
        Object.Instantiate(Resources.Load<GameObject>("Assistant/AssistantManager"));
        var marker = Marker("NpcSpot", 1, 3, 45);
        // With null the settings get an empty NpcId and the ViversePod type, and the guide NPC
        // moves to the marker's pose.
        EventBus.TriggerEvent(new AddAssistantNpcSetting(marker, null));
        var settings = marker.GetComponent<AssistantNpcSettings>();
        Assert.Equal("", settings.NpcId);
        Assert.Equal(AssistantManager.NpcCharacterType.ViversePod, settings.NpcCharacterType);
        var npc = AssistantManager.instance.AssistantUIController.GetGuideNpcAvatarTransform();
        Assert.Equal(marker.transform.position, npc.position);
        Assert.Equal(45f, npc.eulerAngles.y, 3);
    }

    private GameObject SplatMarker()
    {
        var marker = Marker("Splat", 4, 2);
        var data = marker.AddComponent<GaussianSplatModelData>();
        data.asset = ScriptableObject.CreateInstance<GaussianSplatAsset>();
        (data.renderOrder, data.splatScale, data.opacityScale, data.shOrder, data.shOnly, data.sortNthFrame) = (2, 0.5f, 0.8f, 1, true, 3);
        EventBus.TriggerEvent(new AddGaussianSplatModel(marker));
        // One frame so the handler has run before the marker is returned.
        Engine.Step();
        return marker;
    }

    [Fact]
    public void GaussianSplatModel_OnWindows_GetsARendererFromTheMarkerData_AndTurnsOffMsaaOnceACameraExists()
    {
        VRSystem.instance.IsNonVRMode = true;
        // Non-VR mode with the 2D menu, whose cameras the MSAA checks read.
        var menu = Object.Instantiate(Resources.Load<GameObject>("UI/VRMeeting2DMenu"));
        var marker = SplatMarker();
        var renderer = room.GetComponentInChildren<GaussianSplatRenderer>();
        Assert.Equal(room.transform, renderer.transform.parent);
        Assert.Equal(new Vector3(4, 0, 2), renderer.transform.localPosition);
        Assert.Equal((2, 0.5f, 0.8f, 1, true, 3), (renderer.m_RenderOrder, renderer.m_SplatScale, renderer.m_OpacityScale, renderer.m_SHOrder, renderer.m_SHOnly, renderer.m_SortNthFrame));
        Assert.NotNull(renderer.m_Asset);
        // The renderer replaces the marker, which is destroyed.
        Assert.True(marker == null);

        Engine.Step(3);
        var viewCamera = Object.Instantiate(Resources.Load<GameObject>("NoneVR/OnlineRoomStateCanvas"), menu.transform).GetComponent<OnlineRoomStateCanvasController>().ViewCamera;
        // A view camera made later still has MSAA on until the next frame turns it off, along with
        // the menu's UI camera.
        Assert.True(viewCamera.allowMSAA);
        Engine.Step();
        Assert.False(viewCamera.allowMSAA);
        Assert.False(menu.GetComponentInChildren<DesktopViewer2DMenuController>().UICamera.allowMSAA);
    }

    [Fact]
    public void GaussianSplatModel_ElsewhereIsRemoved_AndReportedOnceTheLocalAvatarExistsOutsideTheLobby()
    {
        // On Android the splat model is not supported.
        Engine.Platform = RuntimePlatform.Android;
        var errors = new List<string>();
        Action<FileRequestErrorEvent> listener = e => errors.Add(e.errorMessageKey);
        EventBus.StartListeningEvent(listener);
        var marker = SplatMarker();
        // The marker is removed and no renderer is made.
        Assert.True(marker == null);
        Assert.Null(Object.FindObjectOfType<GaussianSplatRenderer>());

        Engine.ActiveSceneName = "TalratixLobby";
        EventBus.TriggerEvent(new CreateAvatarEvent(new GameObject("Me"), true));
        Engine.ActiveSceneName = "Office";
        EventBus.TriggerEvent(new CreateAvatarEvent(new GameObject("Other"), false));
        // No error yet: the local avatar was made in the lobby and the Office avatar is not local.
        Assert.Empty(errors);
        EventBus.TriggerEvent(new CreateAvatarEvent(new GameObject("Me"), true));
        EventBus.TriggerEvent(new CreateAvatarEvent(new GameObject("Me"), true));
        EventBus.StopListeningEvent(listener);
        // Two local avatars outside the lobby report the error only once.
        Assert.Equal(new[] { "STRING_GaussianSplatModelNotSupported" }, errors);
    }
}
