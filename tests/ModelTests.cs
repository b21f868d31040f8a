using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using CommonComponent;
using CommonComponent.WebService.Entities;
using StandIn;
using UnityEngine;
using VRMeeting;
using VRMeeting.AR;
using VRMeeting.Events;
using VRMeeting.Events.Emoji;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.LaserPen;
using VRMeeting.Events.Memory;
using VRMeeting.Events.ModelInteraction;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.PDS;
using VRMeeting.Events.PDS.UI;
using VRMeeting.Events.PlacedObjects;
using VRMeeting.Events.Settings;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.Events.WebRequest;
using VRMeeting.Menu;
using VRMeeting.NewLobby;
using VRMeeting.NewLobby.Events.UI;
using VRMeeting.NoneVR.UICanvas;
using VRMeeting.PlacedObjects;
using VRMeeting.RecordMemory;
using VRMeeting.Settings;
using VRMeeting.Utility;
using Xunit;
using Object = UnityEngine.Object;

public class ModelTests
{
    /// <summary>
    /// Shared by all tests; Http sends through it synchronously.
    /// </summary>
    private static readonly HttpClient s_Http = new HttpClient();
    private readonly string cache;

    public ModelTests()
    {
        Host.Boot();
        // A new folder per test, so the cache under it starts empty and the download and file
        // counts below see nothing from earlier tests.
        Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        cache = Path.Combine(Engine.PersistentDataPath, "3DModel");
        Host.StartServer();
        Backend.RoomRoutes.Reset();
        new GameObject("VRSystem").AddComponent<VRSystem>();
        Object.Instantiate(Resources.Load<GameObject>("Managers/VRMeetingManagers"));
        // Joining rooms needs the signed-in account, so setup waits until the managers have set
        // its id.
        Assert.True(Engine.RunUntil(() => SocialManager.instance.SignInAccountId != null));
    }

    private static ModelViewingDevice Device() => Object.Instantiate(Resources.Load<GameObject>("Menu/ModelViewingDevice")).GetComponent<ModelViewingDevice>();

    private static void Join(string room = "room-0001", string password = "meeting")
    {
        // Filled by the join callback; nullable so RunUntil can tell "no answer yet" from a failed
        // join.
        JoinRoomResultType? result = null;
        ManagerComponent<VRMeetingJoinRoomManager>.Instance.JoinFileRoom(room, password, (r, message) => result = r);
        Assert.True(Engine.RunUntil(() => result != null));
        Assert.Equal(JoinRoomResultType.Success, result);
    }

    /// <summary>
    /// The joined file room's token, which the room HTTP routes take as a query parameter.
    /// </summary>
    private static string Token => VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;

    /// <summary>A new copy of the sample model: a new url.</summary>
    private static string Copy()
    {
        // Each call copies to a new GUID-named file, so its url has never been downloaded; the
        // download counts rely on that.
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".gltf");
        File.Copy(Path.Combine(Host.RepoRoot, "example/sample.gltf"), path);
        return new Uri(path).AbsoluteUri;
    }

    /// <summary>Opens a new copy of the sample model as the file browser does.</summary>
    private static string Open(string name = "model.gltf", bool streaming = false) => Open(Copy(), name, streaming, 1);

    private static string Open(string url, string name, bool streaming, long updated)
    {
        // 930 is passed as the file size; updated is the file's update time, which decides whether
        // a cached copy of the same url is reused.
        EventBus.TriggerEvent(new Open3DModelFileEvent(url, name, 930, updated, streaming));
        return url;
    }

    private static JsonNode Http(HttpMethod method, string path, JsonNode body = null)
    {
        // A null body sends no content; otherwise the JSON is posted as UTF-8 application/json.
        var request = new HttpRequestMessage(method, Backend.Server.BaseUrl + path) { Content = body == null ? null : new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json") };
        // Blocks on the reply and parses its body as JSON whatever the status code, so server
        // errors are read as JSON too.
        return JsonNode.Parse(s_Http.Send(request).Content.ReadAsStringAsync().Result);
    }

    /// <summary>
    /// The models the server holds for the joined room.
    /// </summary>
    private static JsonArray RoomModels() => Http(HttpMethod.Get, "/room/state?token=" + Token)["models"].AsArray();

    /// <summary>A second player joins room-0001 over HTTP, as another client would.</summary>
    private static void JoinSecondPlayer() =>
        Http(HttpMethod.Post, "/room/join", new JsonObject { ["roomId"] = "room-0001", ["password"] = "meeting", ["userId"] = "user-0002" });

    private static void WaitForRoomModels(int count) => Assert.True(Engine.RunUntil(() => RoomModels().Count == count));

    /// <summary>The reply event T that the device raises while handling the question.</summary>
    private static T Reply<T>(object question)
    {
        // Stays default, null for class events, if the device does not answer while the question
        // is being handled.
        T reply = default;
        Action<T> listener = r => reply = r;
        EventBus.StartListeningEvent(listener);
        // question is typed as object, so the generic TriggerEvent is closed over its runtime type
        // through reflection.
        typeof(EventBus).GetMethod("TriggerEvent").MakeGenericMethod(question.GetType()).Invoke(null, new[] { question });
        // Removed right away, so the listener does not outlive this call.
        EventBus.StopListeningEvent(listener);
        return reply;
    }

    private static SharedModelPlacedInfo[] Infos() => Reply<ReturnSharedModelPlacedInfosEvent>(new RetrieveSharedModelPlacedInfosEvent()).placedObjectInfos.Cast<SharedModelPlacedInfo>().ToArray();

    private static int Budget() => Reply<ReturnPolygonStreamingBudgetEvent>(new RetrievePolygonStreamingBudgetEvent()).polygonStreamingBudget;


    [Fact]
    public void Awake_BuildsItsStreamController_ViewedByTheViewerWindowInNonVrModeElseTheHeadset()
    {
        // Stored before Device() because Awake reads the quality when it builds the stream
        // controller: High gives 10,000,000 triangles.
        PlayerPrefs.SetInt(PDSSettingsUtils.VISUAL_QUALITY_KEY, (int)VisualQuality.High);
        var device = Device();
        var controller = device.StreamController;
        Assert.NotNull(controller);
        Assert.Equal(10000000, controller.streamControllerInitOptions.TriangleBudget);
        Assert.Equal(5f, controller.streamControllerInitOptions.DistanceFactor);
        Assert.Equal(1.05f, controller.streamControllerMonobehaviourConfiguration.hiddenNodeSettings.removalPadding);
        Assert.Same(VRSystem.instance.HmdManager.CameraEyeObj.GetComponent<Camera>(), controller.streamControllerMonobehaviourConfiguration.viewerCamera);

        // Destroying the device destroys its controller with it.
        Object.Destroy(device.gameObject);
        Engine.Step(2);
        Assert.True(controller == null);

        // In non-VR mode a new device views through the room-state canvas's camera instead of the
        // headset eye.
        VRSystem.instance.IsNonVRMode = true;
        var menu = new GameObject("2DMenu").AddComponent<VRMeeting2DMenuManager>();
        var canvas = Object.Instantiate(Resources.Load<GameObject>("NoneVR/OnlineRoomStateCanvas"), menu.transform).GetComponent<OnlineRoomStateCanvasController>();
        Assert.Same(canvas.ViewCamera, Device().StreamController.streamControllerMonobehaviourConfiguration.viewerCamera);
    }

    /// <summary>
    /// Low gives 1,000,000, Mid 3,000,000, High 10,000,000, and an unknown quality such as 7 falls
    /// back to 3,000,000. A stored budget wins only when it parses and lies within the bounds:
    /// 2,000,000 is taken, while 20,000,000, 999,999 and "many" fall back to the quality's value.
    /// </summary>
    [Theory]
    [InlineData(VisualQuality.Low, "", 1000000)]
    [InlineData(VisualQuality.Mid, "", 3000000)]
    [InlineData(VisualQuality.High, "", 10000000)]
    [InlineData((VisualQuality)7, "", 3000000)]
    [InlineData(VisualQuality.High, "2000000", 2000000)]
    [InlineData(VisualQuality.Low, "20000000", 1000000)]
    [InlineData(VisualQuality.Mid, "999999", 3000000)]
    [InlineData(VisualQuality.Mid, "many", 3000000)]
    public void TriangleBudget_FollowsTheQualityUnlessAStoredBudgetIsWithinTheBounds(VisualQuality quality, string stored, int budget)
    {
        PlayerPrefs.SetInt(PDSSettingsUtils.VISUAL_QUALITY_KEY, (int)quality);
        PlayerPrefs.SetString(PDSSettingsUtils.POLYGON_STREAMING_BUDGET_KEY, stored);
        Device();
        Assert.Equal(budget, Budget());
    }

    [Fact]
    public void BudgetAndSettingsEvents_SetOrRederiveTheBudget()
    {
        Device();
        // A set event stores the budget as given, even 123, far below what a stored preference may
        // hold; re-deriving from a quality replaces it.
        EventBus.TriggerEvent(new SetPolygonStreamingBudgetEvent(123));
        Assert.Equal(123, Budget());
        EventBus.TriggerEvent(new SetPolygonStreamingBudgetByQualitySettingsEvent(VisualQuality.Low));
        Assert.Equal(1000000, Budget());
        EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.VisualQuality, VisualQuality.High));
        Assert.Equal(10000000, Budget());
        // A settings change for any other item leaves the budget alone.
        EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.AllowPermissionRequest, false));
        Assert.Equal(10000000, Budget());
    }

    [Fact]
    public void OpenedModels_StreamOrLoadThroughTriLib_AndAreSharedWithTheRoom()
    {
        var device = Device();
        // The second player joins so the room has someone to tell about each shared model.
        Join();
        JoinSecondPlayer();
        Open("chair.gltf");
        Open("hall.gltf", streaming: true);
        WaitForRoomModels(2);

        var models = RoomModels().OrderBy(m => m["objectName"].GetValue<string>()).ToArray();
        // Sorted by name, chair is loaded and hall is polygon streamed; both are shared and owned
        // by the signed-in user-0001.
        Assert.Equal(new[] { false, true }, models.Select(m => m["IsPolygonStreaming"].GetValue<bool>()));
        Assert.All(models, m => Assert.Equal("user-0001", m["modelControlOwner"].GetValue<string>()));
        Assert.True(Engine.RunUntil(() => Infos().Length == 2));
        // Only the streamed model gets a StreamingModel, driven by the device's own controller;
        // the other is loaded whole, and its first mesh from the sample is named Building.
        var streamed = device.GetComponentsInChildren<StreamingModel>().Single();
        Assert.Same(device.StreamController, streamed.streamController);
        Assert.Equal("Building", Infos().Single(i => i.objectName == "chair.gltf").placedObject.GetComponentsInChildren<MeshFilter>().First().name);
        // Each download leaves a metadata file in the cache.
        Assert.Equal(2, Directory.GetFiles(cache, "*.metadata").Length);

        var told = Http(HttpMethod.Get, $"/room/messages?token={Token}&userId=user-0002")["messages"].AsArray();
        // The second player's message queue gets one Play3DModel from user-0001 per opened model.
        Assert.Equal(2, told.Count(m => m["type"].GetValue<string>() == "Play3DModel" && m["senderId"].GetValue<string>() == "user-0001"));
    }

    [Fact]
    public void StreamedModel_UnderTheDevicesSettings_IsRefinedPastItsRootThreeMetresAway()
    {
        var device = Device();
        Join();
        Open("hall.gltf", streaming: true);
        Assert.True(Engine.RunUntil(() => device.GetComponentInChildren<StreamingModel>()?.m_implementation?.IsInitialized == true));
        var model = device.GetComponentInChildren<StreamingModel>();
        // With the camera 3 m from the model along -z, two steps refine it so that only the Left
        // and Right children render.
        VRSystem.instance.HmdManager.CameraEyeObj.transform.position = model.transform.position + new Vector3(0, 0, -3);
        Engine.Step(2);
        Assert.Equal(new[] { "Left", "Right" }, model.GetComponentsInChildren<MeshRenderer>().Select(r => r.name).OrderBy(n => n));
    }

    [Fact]
    public void Downloads_AtMostTwoAtOnce_ThroughTheHardDiskCache()
    {
        Device();
        var first = Open();
        Open();
        Open();
        // After one step only two of the three downloads have started; the third waits for a free
        // slot and still loads.
        Engine.Step();
        Assert.Equal(2, Host.LogCount("] download: "));
        Assert.True(Engine.RunUntil(() => Host.LogCount("[OnModelLoaded]") == 3));

        // Same url with the same update time is served from the cache, so downloads stay at 3 and
        // one cached line is logged.
        Open(first, "again.gltf", false, 1);
        Assert.True(Engine.RunUntil(() => Host.LogCount("[OnModelLoaded]") == 4));
        Assert.Equal(3, Host.LogCount("] download: "));
        Assert.Equal(1, Host.LogCount("] cached: "));

        // A newer update time for the same url downloads again, and the missing file also counts
        // as a download but only logs an error: downloads go 3 to 5 while loads go 4 to 5.
        Open(first, "changed.gltf", false, 2);
        Open("file:///no/such/model.gltf", "missing.gltf", false, 1);
        Assert.True(Engine.RunUntil(() => Host.LogCount("[OnModelLoaded]") == 5 && Host.LogCount("no/such/model.gltf: ") == 1));
        Assert.Equal(5, Host.LogCount("] download: "));

        Ask3DModelConfirmEvent ask = null;
        EventBus.StartListeningEvent<Ask3DModelConfirmEvent>(e => ask = e);
        // Under low memory an open first asks, with isDownload false; declining leaves the load
        // count at 5.
        EventBus.TriggerEvent(new LowMemoryStatusEvent());
        Open();
        Assert.True(Engine.RunUntil(() => ask != null));
        Assert.False(ask.isDownload);
        ask.onConfirm(false);
        Engine.Step(3);
        Assert.Equal(5, Host.LogCount("[OnModelLoaded]"));
    }

    [Fact]
    public void OnDestroy_DeletesCachedFilesOlderThanSevenDays()
    {
        var device = Device();
        // Ages of 8 and 6 days in the cache root and its temp folder; only the model file is
        // backdated, while its metadata is written now.
        foreach (var (folder, days) in new[] { ("", 8), ("", 6), ("temp", 8), ("temp", 6) })
        {
            var path = Path.Combine(cache, folder, $"{days}.glb");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "model");
            File.WriteAllText(path + ".metadata", "info");
            File.SetLastWriteTimeUtc(path, DateTime.UtcNow.AddDays(-days));
        }
        Object.Destroy(device.gameObject);
        Engine.Step();
        // The 8-day models and their metadata are gone from both folders, so metadata goes with
        // its model; the 6-day files stay.
        var left = Directory.GetFiles(cache, "*", SearchOption.AllDirectories).Select(p => Path.GetRelativePath(cache, p)).OrderBy(p => p);
        Assert.Equal(new[] { "6.glb", "6.glb.metadata", "temp/6.glb", "temp/6.glb.metadata" }, left);
    }

    [Fact]
    public void HostShareLock_UnsharesAllOwnModelsAndClosesTheCommandUi_ThenRefusesToOpen()
    {
        Device();
        Join();
        Open();
        WaitForRoomModels(1);
        Assert.True(Engine.RunUntil(() => Infos().Length == 1));
        // The lock request is answered with a CloseModelCommandEvent to close immediately; the
        // lock is kept in a static flag, and the own model is dropped locally and on the server.
        var closeCommand = Reply<CloseModelCommandEvent>(new HostControlBeRequestedToLockShareEvent(true));
        Assert.True(closeCommand.immediately);
        Assert.True(ModelViewingDevice.IsHostLockedShare);
        Assert.Empty(Infos());
        WaitForRoomModels(0);

        // While locked, opening logs a refusal instead of sharing.
        Open();
        Assert.Equal(1, Host.LogCount("the host locked sharing"));
    }

    [Fact]
    public void RoomEvents_CloseMissingModels_AndSetLockAutoRotateAndScaleByModelId()
    {
        Device();
        Join();
        Open("a.gltf");
        Open("b.gltf");
        WaitForRoomModels(2);
        Assert.True(Engine.RunUntil(() => Infos().Length == 2));
        var a = Infos().Single(i => i.objectName == "a.gltf");

        // The list names the models still open: b is not in it and is closed, so only a remains.
        EventBus.TriggerEvent(new VRMeetingMultiplayerUpdateClosed3DModelEvent(new[] { new UpdateContentRoomDataCoOwnerIds { id = a.id } }.ToList()));
        Assert.Equal(new[] { a.id }, Infos().Select(i => i.id));

        // Events address a model by id: its initial scale becomes 2, and auto rotate turns it
        // about y within three steps.
        EventBus.TriggerEvent(new VRMeetingMultiplayer3DModelSetInitScaleEvent(a.id, 2f));
        Assert.Equal(2f, a.placedObject.transform.localScale.x);
        EventBus.TriggerEvent(new VRMeetingMultiplayer3DModelSetAutoRotateEvent(a.id, true));
        Engine.Step(3);
        Assert.NotEqual(0f, a.placedObject.transform.eulerAngles.y);

        // A locked model refuses a control request from user-0002, so it stays own; once unlocked,
        // the same request hands control over.
        EventBus.TriggerEvent(new VRMeetingMultiplayer3DModelSetLockEvent(a.id, true));
        EventBus.TriggerEvent(new Request3DModelControlEvent(a.id, "user-0002"));
        Assert.True(Infos().Single().isOwn);
        EventBus.TriggerEvent(new VRMeetingMultiplayer3DModelSetLockEvent(a.id, false));
        EventBus.TriggerEvent(new Request3DModelControlEvent(a.id, "user-0002"));
        Assert.False(Infos().Single().isOwn);

        // An unknown id, 999, is not found and logs an error.
        EventBus.TriggerEvent(new VRMeetingMultiplayer3DModelSetLockEvent(999, true));
        Assert.Contains(Engine.Log, l => l.type == LogType.Error && l.message.Contains("sharedModel not found. modelId: 999"));
    }

    [Theory]
    [InlineData("office-0001", "", true)]
    [InlineData("room-0001", "meeting", false)]
    public void WebRequestStatus_InOnesOwnPersonalOffice_ClosesOnErrorAndRefreshesOnSuccess(string room, string password, bool isOwnOffice)
    {
        Device();
        Join(room, password);
        Open();
        WaitForRoomModels(1);
        Assert.True(Engine.RunUntil(() => Infos().Length == 1));
        // Only in one's own personal office does the success check get a Get3DModelDataStartEvent
        // back, and a web request error there closes the model; in room-0001 neither happens.
        Assert.Equal(isOwnOffice, Reply<Get3DModelDataStartEvent>(new WebRequestCheckWebRequestSuccessEvent()) != null);
        EventBus.TriggerEvent(new WebRequestEncounterErrorEvent("offline"));
        Assert.Equal(isOwnOffice ? 0 : 1, Infos().Length);
    }

    [Fact]
    public void MakingOwnModelsTheRoomCreators_PostsOwnedIdsAndToken_ThenTellsAndCompletes()
    {
        Device();
        Join();
        JoinSecondPlayer();
        Open();
        WaitForRoomModels(1);
        // user-0002 adds a model straight on the server; asking to refresh pulls it in, so the
        // shared count reaches 2.
        Http(HttpMethod.Post, "/room/models?token=" + Token, new JsonObject { ["url"] = "file:///other.gltf", ["objectName"] = "other.gltf", ["modelControlOwner"] = "user-0002" });
        EventBus.TriggerEvent(new VRMeetingMultiplayerAskToRefresh3DModelDataEvent());
        Assert.True(Engine.RunUntil(() => Reply<TelemetryReturnSharedModelNumberEvent>(new TelemetryRetrieveSharedModelNumberEvent()).modelNumber == 2));

        int completed = 0;
        EventBus.StartListeningEvent<PDSMakeSelfPublishModelIsRoomCreatorCompleteEvent>(e => completed++);
        // Only the own model is flagged as published by the room creator; the other player's stays
        // unflagged, and the own count is 1.
        EventBus.TriggerEvent(new PDSMakeSelfPublishModelIsRoomCreatorEvent(true));
        Assert.True(Engine.RunUntil(() => completed == 1));
        Assert.Equal(new[] { true, false }, RoomModels().Select(m => m["isPublishedByRoomCreator"]?.GetValue<bool>() ?? false));
        Assert.Equal(1, Reply<PDSReturnSelf3DModelNumEvent>(new PDSQuerySelf3DModelNumEvent()).modelNum);

        // With a token the server does not know, the post fails and the error is logged, but the
        // complete event is still raised.
        VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token = "closed";
        EventBus.TriggerEvent(new PDSMakeSelfPublishModelIsRoomCreatorEvent(true));
        Assert.True(Engine.RunUntil(() => completed == 2));
        Assert.Contains(Engine.Log, l => l.type == LogType.Error && l.message.Contains("inErr : {\"error\":\"no room with token closed\"}"));
    }

    [Fact]
    public void PlacedInfosAndMemoryList_DescribeTheLoadedModels()
    {
        Device();
        Join();
        Open("chair.v2.gltf");
        WaitForRoomModels(1);
        // A streamed model from user-0002 with a blank owner name, created 86400 s after the
        // epoch.
        var other = new ContentRoomModelData { id = 99, url = Copy(), objectName = "hall", ownerName = " ", modelControlOwner = "user-0002", createTimeStamp = 86400, IsPolygonStreaming = true, updateTimeStamp = 1 };
        Action<bool> confirm = null;
        EventBus.StartListeningEvent<Ask3DModelConfirmEvent>(e => confirm = e.onConfirm);
        // Another player's model is loaded only after the confirm question is answered yes.
        EventBus.TriggerEvent(new VRMeetingMultiplayerPlayNew3DModelEvent(other));
        Assert.True(Engine.RunUntil(() => confirm != null));
        confirm(true);
        Assert.True(Engine.RunUntil(() => Infos().Length == 2 && Infos().All(i => i.modelMemoryUsageMB > 0)));

        var infos = Infos().OrderBy(i => i.id).ToArray();
        // Own models show "Local User"; a blank owner name shows "-".
        Assert.Equal(new[] { "Local User", "-" }, infos.Select(i => i.ownerName));
        // The file type is the text after the last dot, "gltf" from chair.v2.gltf; a name with no
        // dot, hall, is used whole.
        Assert.Equal(new[] { "gltf", "hall" }, infos.Select(i => i.fileType));
        Assert.Equal(new[] { true, false }, infos.Select(i => i.isOwn));
        // 86400 s is one day after the epoch, 1970-01-02 00:00 UTC, shown in local time as
        // yyyy/MM/dd hh:mm tt.
        Assert.Equal(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc).ToLocalTime().ToString("yyyy/MM/dd hh:mm tt"), infos[1].creationDate);

        // Asking for the memory list runs one fresh estimate for hall.
        int estimates = Host.LogCount("[EstimateMemoryUsage] hall");
        var list = Reply<ReceiveModelMemoryUsageListEvent>(new GetModelMemoryUsageListEvent()).modelMemoryUsageList;
        Assert.Equal(new[] { "chair.v2.gltf", "hall" }, list.Select(e => e.objectName).OrderBy(n => n));
        Assert.Equal(estimates + 1, Host.LogCount("[EstimateMemoryUsage] hall"));
        Assert.Equal(2, Reply<TelemetryReturnSharedModelNumberEvent>(new TelemetryRetrieveSharedModelNumberEvent()).modelNumber);
    }

    [Fact]
    public void AnotherPlayersModels_AreAskedOneAtATimeInTheShippedDialog_YesLoadsNoCloses()
    {
        // The dialog prefab's Dialog child is shown for each question and hidden after the last
        // answer.
        var dialog = Object.Instantiate(Resources.Load<GameObject>("Menu/Ask3DModelConfirmDialog")).transform.Find("Dialog");
        string Text(string child) => dialog.Find(child).GetComponent<TMPro.TextMeshProUGUI>().text;
        Device();
        Join();
        JoinSecondPlayer();
        foreach (var name in new[] { "a.gltf", "b.gltf" })
        {
            Http(HttpMethod.Post, "/room/models?token=" + Token, new JsonObject { ["url"] = Copy(), ["objectName"] = name, ["ownerName"] = "Second User", ["modelControlOwner"] = "user-0002" });
        }
        // One Play3DModel message from user-0002 to the others makes the device ask about each
        // posted model in turn.
        Http(HttpMethod.Post, "/room/messages?token=" + Token, new JsonObject { ["type"] = "Play3DModel", ["senderId"] = "user-0002", ["targets"] = "OTHERS" });
        Assert.True(Engine.RunUntil(() => dialog.gameObject.activeSelf));
        Assert.Equal(("a.gltf", "Download this 3D model?"), (Text("ModelNameText"), Text("QuestionText")));
        // No drops a.gltf and brings up b.gltf; Yes then hides the dialog and loads b with its
        // owner name.
        Assert.True(Pointer.Click(dialog.Find("NoButton").gameObject));
        Assert.Equal("b.gltf", Text("ModelNameText"));
        Assert.True(Pointer.Click(dialog.Find("YesButton").gameObject));
        Assert.False(dialog.gameObject.activeSelf);
        Assert.True(Engine.RunUntil(() => Infos().Length == 1 && Infos()[0].placedObject != null));
        Assert.Equal(("b.gltf", "Second User"), (Infos()[0].objectName, Infos()[0].ownerName));
    }

    [Fact]
    public void StreamedModel_HiddenAndShownAgain_KeepsItsContentAndMemoryEstimate()
    {
        var device = Device();
        Join();
        Open("hall.gltf", streaming: true);
        Assert.True(Engine.RunUntil(() => Infos().Length == 1 && Infos()[0].modelMemoryUsageMB > 0));
        var shown = Infos()[0];
        // Group 1 hides the model and group 0 shows it again; after two " nodes" log lines the
        // same object is back under the device, with its streaming content and unchanged memory
        // estimate.
        EventBus.TriggerEvent(new VRMeetingMultiplayerChangeRoomDisplayGroupEvent(1));
        Engine.Step();
        EventBus.TriggerEvent(new VRMeetingMultiplayerChangeRoomDisplayGroupEvent(0));
        Assert.True(Engine.RunUntil(() => Host.LogCount(" nodes") == 2));
        Engine.Step(10);
        Assert.Same(device.transform, shown.placedObject.transform.parent);
        Assert.NotNull(shown.placedObject.GetComponentInChildren<StreamingModel>());
        Assert.Equal(shown.modelMemoryUsageMB, Infos().Single().modelMemoryUsageMB);
    }

    [Fact]
    public void ToolAndMenuEvents_KeepTheFlagsAndCounters()
    {
        var device = Device();
        // Each event sets one flag: sync menu open, right laser pen, left emoji and left hand
        // dragging UI; the tuple also checks that the other hand's flags stay false.
        EventBus.TriggerEvent(new PDSSyncMenuIsOpenedEvent());
        EventBus.TriggerEvent(new CreateSelfLaserPenEvent(Hand.RIGHT));
        EventBus.TriggerEvent(new EnableSelfEmojiEvent(Hand.LEFT, true));
        EventBus.TriggerEvent(new UiStartDragEvent(Hand.LEFT));
        Assert.Equal((true, false, true, true, false, true), (device.IsSyncMenuEnabled, device.IsLeftLaserPenEnabled, device.IsRightLaserPenEnabled, device.IsLeftEmojiEnabled, device.IsRightEmojiEnabled, device.IsLeftHandDraggingUI));

        // Destroying the pen and disabling the emoji clear both combined flags.
        EventBus.TriggerEvent(new DestroySelfLaserPenEvent(Hand.RIGHT));
        EventBus.TriggerEvent(new EnableSelfEmojiEvent(Hand.LEFT, false));
        Assert.False(device.IsLaserPenEnabled || device.IsAnyEmojiEnabled);

        // A destroy with no menu open does not stop the next create from counting, and one destroy
        // then clears it.
        EventBus.TriggerEvent(new DestroyEmojiOptionMenuEvent());
        EventBus.TriggerEvent(new CreateEmojiOptionMenuEvent());
        Assert.True(device.HaveAnyToolOptionMenus);
        EventBus.TriggerEvent(new DestroyEmojiOptionMenuEvent());
        Assert.False(device.HaveAnyToolOptionMenus);
    }

    [Fact]
    public void ArTestRoom_LobbyButtonsHideOrShowTheOffice_AndTheTestButtonJoinsItsRoom()
    {
        var arTest = Object.Instantiate(Resources.Load<GameObject>("AR/ARTestRoom")).GetComponent<ARTestController>();
        var office = arTest.transform.Find("Office").gameObject;
        // RoomLoginBtn, StartMeetingBtn and CreateMeetingBtn hide the office;
        // CancelRoomLoadingBtn, BookMeetingBtn and CancelBookingMeetingBtn show it.
        foreach (var (button, shown) in new[] { (NewLobbyLandingBtnType.RoomLoginBtn, false), (NewLobbyLandingBtnType.CancelRoomLoadingBtn, true), (NewLobbyLandingBtnType.StartMeetingBtn, false), (NewLobbyLandingBtnType.BookMeetingBtn, true), (NewLobbyLandingBtnType.CreateMeetingBtn, false), (NewLobbyLandingBtnType.CancelBookingMeetingBtn, true) })
        {
            EventBus.TriggerEvent(new NewLobbyBtnClickedEvent(button));
            Assert.Equal(shown, office.activeSelf);
        }

        // The test button hides the office and tries to join its room; the server has no such
        // room, so the failure and the server's error reply are logged.
        arTest.OnClickARTest();
        Assert.False(office.activeSelf);
        Assert.True(Engine.RunUntil(() => Host.LogCount("[ARTestController] Join ArTestRoom Fail") == 1));
        Assert.Contains(Engine.Log, l => l.message.Contains("<AR_TEST_ROOM_ID> failed: {\"error\":\"no room \\u003CAR_TEST_ROOM_ID\\u003E\"}"));
    }
}
