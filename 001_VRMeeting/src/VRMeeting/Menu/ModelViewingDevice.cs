using AssetBundleTool;
using Caress;
using Caress.STX;
using Caress.STX.SonyFormat.Player;
using CommonComponent;
using CommonComponent.PlayerAvatar.Humanoid;
using CommonComponent.VR;
using Grpc.Core;
using LightBuzz.Jpeg;
using RestSharp;
using Valsafen.PolygonStreaming;
using VALSAFEN_PolygonStreaming;
using System.IO.Compression;
using TriLibCore;
using TriLibCore.General;
using TriLibCore.Interfaces;
using TriLibCore.Utils;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using UnityEngine.Serialization;
using UnityEngine.Video;
using VRMeeting.Annotation;
using VRMeeting.Caress;
using VRMeeting.Emoji;
using VRMeeting.Events;
using VRMeeting.Events.Annotation;
using VRMeeting.Events.CoHost;
using VRMeeting.Events.Draw3D;
using VRMeeting.Events.Emoji;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.LaserPen;
using VRMeeting.Events.Memory;
using VRMeeting.Events.ModelInteraction;
using VRMeeting.Events.ModelPlacing;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.Multiplayer.HostControl;
using VRMeeting.Events.PDS;
using VRMeeting.Events.PDS.UI;
using VRMeeting.Events.PlacedObjects;
using VRMeeting.Events.SavedContents;
using VRMeeting.Events.ScreenCapture;
using VRMeeting.Events.Settings;
using VRMeeting.Events.StickyNotes;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.Events.WebRequest;
using VRMeeting.Gizmo3D;
using VRMeeting.HostControl;
using VRMeeting.LaserPen;
using VRMeeting.Menu;
using VRMeeting.Multiplayer;
using VRMeeting.NoneVR.UICanvas;
using VRMeeting.Optimization.Memory;
using VRMeeting.PlacedObjects;
using VRMeeting.RecordMemory;
using VRMeeting.ScreenCapture;
using VRMeeting.StickyNote;
using VRMeeting.Utils;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Manage all shared 3d model logic
    /// </summary>
    public partial class ModelViewingDevice : MonoBehaviour
    {
        private bool isSyncMenuEnabled;
        private bool isLeftScreenCapturerEnabled;
        private bool isRightScreenCapturerEnabled;
        private bool isLeftDrawingPenEnabled;
        private bool isRightDrawingPenEnabled;
        private bool isLeftLaserPenEnabled;
        private bool isRightLaserPenEnabled;
        private bool isLeftEmojiEnabled;
        private bool isRightEmojiEnabled;
        private bool isLeftStickyNoteEnabled;
        private bool isRightStickyNoteEnabled;
        private bool isLeftHandDraggingUI;
        private bool isRightHandDraggingUI;
        private int numEmojiOptionMenus;
        private int numStickyNoteOptionMenus;
        private int numLaserPenOptionMenus;
        private int numDrawingPenOptionMenus;
        private int numScreenCaptureOptionMenus;
        private bool isLeftModelPlacingMenuEnabled;
        private bool isRightModelPlacingMenuEnabled;
        #region IsLocked
        /// <summary>
        /// 代表：
        /// 目前控制 3D Model（Play/Pause/Quit） 的 owner
        /// 先後 controller 獲得共同 lock 會識別：
        ///     如 eId 相同，是這個 controller 先後控制
        /// </summary>
        private Gizmo3D.ModelControlHelper modelControlHelper;

        /// <summary>
        /// 代表：
        /// Requester 目前control 3DModel by modelControlHelper
        /// Private
        /// </summary>
        private Request3DModelControlHandler requestControlHandler;

        #endregion

        public static bool IsHostLockedShare
        {
            get
            {
                return isHostLockedShare;
            }
        }

        public string ModelControlOwner
        {
            // Always returns an empty string, whoever holds control.
            get { return string.Empty; }
        }

        public bool IsCurrentModelExist
        {
            // Always returns false, regardless of loaded models. Use IsAnyModelExist for an actual
            // check.
            get { return false; }
        }

        public GameObject CurrentModel
        {
            get
            {
                // Always returns null.
                return null;
            }
        }

        /// <summary>
        /// Triangle counts written with four-digit grouping: lowQuality is 1,000,000, mediumQuality
        /// is 3,000,000 and highQuality is 10,000,000.
        /// </summary>
        const int lowQuality = 100_0000, mediumQuality = 300_0000, highQuality = 1000_0000;


        public bool IsSyncMenuEnabled
        {
            get
            {
                return this.isSyncMenuEnabled;
            }
        }

        public bool IsLeftScreenCapturerEnabled
        {
            get
            {
                return this.isLeftScreenCapturerEnabled;
            }
        }

        public bool IsRightScreenCapturerEnabled
        {
            get
            {
                return this.isRightScreenCapturerEnabled;
            }
        }

        public bool IsLeftDrawingPenEnabled
        {
            get
            {
                return this.isLeftDrawingPenEnabled;
            }
        }

        public bool IsRightDrawingPenEnabled
        {
            get
            {
                return this.isRightDrawingPenEnabled;
            }
        }

        public bool IsAnyDrawingPenEnabled
        {
            get
            {
                return this.isLeftDrawingPenEnabled || this.isRightDrawingPenEnabled;
            }
        }

        public bool IsLeftLaserPenEnabled
        {
            get
            {
                return this.isLeftLaserPenEnabled;
            }
        }

        public bool IsRightLaserPenEnabled
        {
            get
            {
                return this.isRightLaserPenEnabled;
            }
        }

        public bool IsLaserPenEnabled
        {
            get
            {
                return this.isLeftLaserPenEnabled || this.isRightLaserPenEnabled;
            }
        }

        public bool IsLeftEmojiEnabled
        {
            get
            {
                return this.isLeftEmojiEnabled;
            }
        }

        public bool IsRightEmojiEnabled
        {
            get
            {
                return this.isRightEmojiEnabled;
            }
        }

        public bool IsAnyEmojiEnabled
        {
            get
            {
                return this.isLeftEmojiEnabled || this.isRightEmojiEnabled;
            }
        }

        public bool IsLeftStickyNoteEnabled
        {
            get
            {
                return isLeftStickyNoteEnabled;
            }
        }

        public bool IsRightStickyNoteEnabled
        {
            get
            {
                return isRightStickyNoteEnabled;
            }
        }

        public bool IsAnyStickyNoteEnabled
        {
            get
            {
                return this.isLeftStickyNoteEnabled || this.isRightStickyNoteEnabled;
            }
        }

        public bool IsLeftHandDraggingUI
        {
            get
            {
                return isLeftHandDraggingUI;
            }
        }

        public bool IsRightHandDraggingUI
        {
            get
            {
                return isRightHandDraggingUI;
            }
        }

        public bool HaveAnyToolOptionMenus
        {
            get
            {
                // True while at least one option menu of any tool is open. The counters are per
                // tool type and are not split by hand.
                return this.numEmojiOptionMenus > 0 || this.numStickyNoteOptionMenus > 0 || this.numLaserPenOptionMenus > 0 || this.numDrawingPenOptionMenus > 0 || this.numScreenCaptureOptionMenus > 0;
            }
        }

        public bool IsLeftModelPlacingMenuEnabled
        {
            get
            {
                return isLeftModelPlacingMenuEnabled;
            }
        }

        public bool IsRightModelPlacingMenuEnabled
        {
            get
            {
                return isRightModelPlacingMenuEnabled;
            }
        }

        public bool IsAnyModelExist
        {
            get
            {
                return this.isAnyModelExist();
            }
        }

        public string[] ModelOwners
        {
            get
            {
                return this.GetModelOwners();
            }
        }

        public int MyOwnedModelNumber
        {
            get
            {
                return this.GetMyOwnedModelNumber();
            }
        }

        #region 硬碟快取

        //若是一個模型檔案，在上次快取的時間之後，檔案內容改變時，快取會被刪除，並且重新下載及快取。
        //有些檔案路徑不會改變，但若是檔案內容改了，仍然要重新下載，本功能就是為了這個需求而撰寫。
        //檔案內容是否改變，會與硬碟快取的 .metadata 檔案內所記載的信息進行比對。
        //metaDataFileExtension 這個欄位就是比對的副檔名。
        const string metaDataFileExtension = ".metadata";
        const string hardDiskCacheLocalFolderName = "3DModel";
        const string nonOwnerModelLocalFolderName = "temp";
        /// <summary>
        /// Measured in days. Entries whose cached time is older than this are removed when the
        /// device is destroyed.
        /// </summary>
        private const double hardDiskCacheExpiryDay = 7; //時限為 7 天
        #endregion



        #region DestroyByRoomCreator


        bool isDestroy;


        // Change the number of files to download at the same time here.
        const int MaxDownloadFilesAtSameTime = 2;
        private AssetBundleTool.AssetBundleHelper abHelper;
        [SerializeField] private TriLibCore.Mappers.MaterialMapper materialMapper;

        private GameObject streamControllerObject;
        private StreamController streamController;
        public StreamController StreamController
        {
            get { return streamController; }
        }

        private string currentRoomType;
        private bool isSessionInUse;
        private bool canRemoveModel;
        /// <summary> True: The connecting to the VRmeeting is successful and join a room is successful, so a Photon instance exists. </summary>
        private bool selfPlayerJoinedRoom;
        /// <summary>
        /// This flag reflects only an in-flight data request. It can be true while the room group
        /// has no model at all.
        /// </summary>
        private bool isGettingAndCreating3DModels;//It only indicates whether the 3D model data is being asked for and there may be no 3D model in the current room group.
        private Coroutine searchNoOwner3DModelsCoroutine;


        const float waitToForceCloseWinTime = 3.0f;


        #endregion

        void Awake()
        {
            Debug.Log("[ModelViewingDevice][Awake][Enter] " + gameObject.GetInstanceID());

            // The last device to Awake becomes the static instance. The host share lock is reset,
            // so a new device never inherits a previous lock.
            instance = this;
            isHostLockedShare = false;

            // Fetched from this same GameObject and not added, so ModelControlHelper is expected
            // to be attached already. If it is missing, modelControlHelper is null.
            modelControlHelper = gameObject.GetComponent<ModelControlHelper>();


            abHelper = gameObject.AddComponent<AssetBundleHelper>();

            modelPooling.Init();

            // Instantiated once per device and destroyed in OnDestroy, so every Set... call below
            // configures this device's own StreamController. SetVierwerCamera and all later
            // setters need streamController assigned first.
            this.streamControllerObject = GameObject.Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.TBDPrefabsCategory.streamControllerPrefab);
            this.streamController = streamControllerObject.GetComponent<StreamController>();

            // Must run after streamController is assigned. SetVierwerCamera only logs an error and
            // returns when StreamController is null, which would leave the stream without a viewer
            // camera.
            SetVierwerCamera();


            // The triangle budget follows the user's visual quality setting at startup. Changes
            // made later arrive through the settings and budget events subscribed in OnEnable.
            SetTriangleBudget(PDSSettingsUtils.GetVisualQuality());

            SetDistanceFactor(5);
            SetCloseUpDistance(3.0f);
            SetCloseUpDistanceFactor(5);
            SetMaxDownloadSizeInMB(4);
            SetMaximumQuality(0);
            SetOcclusionCulling(true);
            // A culling mask of 0 selects no layers.
            SetCullingMask((LayerMask)0);
            SetTimeSlicing(120);
            SetRaysPerFrame(256);
            SetHiddenNodeSettings(true);
            SetCreationPadding(1.02f);
            SetRemovalPadding(1.05f);
            SetAllowHighPriorityBudgetOverride(true);
            SetRemoveHiddenNodeMesh(true);
            SetAlwaysCountRoots(true);
            SetUseBboxOnlyPartitions(true);
            SetBboxOnlyPartitionPadding(0.004f);
            SetUseLeafDistanceThreshold(10);
        }

        /// <summary>
        /// Set StreamController's mainCamera
        /// </summary>
        private void SetVierwerCamera()
        {
            if (this.StreamController == null)
            {
                Debug.LogError("[ModelViewingDevice][PolygonStreaming][SetVierwerCamera] StreamController is null");

                return;
            }

            // In desktop mode the 2D canvas camera is preferred, because that is the camera the
            // user looks through. The headset eye camera is used only as a fallback, and that
            // fallback is logged as an error.
            if (CommonComponent.VRSystem.instance.IsNonVRMode)
            {
                Camera viewCamera = null;

                if (VRMeeting2DMenuManager.instance != null)
                {
                    // GetComponentInChildren can return null when the canvas controller is absent,
                    // and ViewCamera can itself be null. Both cases fall through to the HMD camera
                    // below.
                    var onlineRoomStateCanvasController = VRMeeting2DMenuManager.instance.GetComponentInChildren<OnlineRoomStateCanvasController>();

                    if (onlineRoomStateCanvasController != null && onlineRoomStateCanvasController.ViewCamera != null)
                    {
                        viewCamera = onlineRoomStateCanvasController.ViewCamera;
                    }
                }

                if (viewCamera != null)
                {
                    Debug.Log("[ModelViewingDevice][PolygonStreaming][SetVierwerCamera] NonVRMode: The ViewCamera of OnlineRoomStateCanvasController is assigned to StreamController's viewerCamera.");
                    this.StreamController.streamControllerMonobehaviourConfiguration.viewerCamera = viewCamera;
                }
                else
                {
                    Debug.LogError("[ModelViewingDevice][PolygonStreaming][SetVierwerCamera] NonVRMode: HmdManager's Camera is assigned to StreamController's viewerCamera.");

                    // This assumes HmdManager and CameraEyeObj exist even in non-VR mode. If
                    // CameraEyeObj has no Camera component, viewerCamera becomes null.
                    this.StreamController.streamControllerMonobehaviourConfiguration.viewerCamera = CommonComponent.VRSystem.instance.HmdManager.CameraEyeObj.GetComponent<Camera>();
                }
            }
            else
            {
                Debug.Log("[ModelViewingDevice][PolygonStreaming][SetVierwerCamera] VRMode: HmdManager's Camera is assigned to StreamController's viewerCamera.");
                this.StreamController.streamControllerMonobehaviourConfiguration.viewerCamera = CommonComponent.VRSystem.instance.HmdManager.CameraEyeObj.GetComponent<Camera>();
            }
        }

        /// <summary>
        /// 1. When a model is being displayed , switch between vrmode and non-vrmode ==&gt; The 3D model will be destroyed by this object's OnDestroy event.
        /// 2. When a model is being displayed , the room creator made a forced room close ==&gt; The 3D model will be destroyed by this object's OnDestroy event.
        /// 3. Check for the next day that caches need to be deleted in the hard disk cache.
        /// </summary>
        void OnDestroy()
        {
            Debug.Log("[ModelViewingDevice][OnDestroy][Enter] " + gameObject.GetInstanceID());
            // Set before cache cleanup, so code that checks isDestroy sees the teardown state
            // while the remaining steps run.
            isDestroy = true;
            // Hard-disk cache entries older than hardDiskCacheExpiryDay (7 days) are removed here.
            // A file cached 8 days ago is deleted on this exit and downloaded again next time.
            DeleteOutDatedFileFromHardDiskCache();
            // Temporary metadata and files for models this user does not own live under
            // nonOwnerModelLocalFolderName, separately from the main cache folder.
            DeleteOutDatedTempMetaDataAndFile();

            selfPlayerJoinedRoom = false;

            // The stream controller was instantiated by this device in Awake, so it is destroyed
            // with it. Otherwise it would outlive the device after a VR/non-VR switch or a forced
            // room close.
            Destroy(this.streamControllerObject);

            Debug.Log("[ModelViewingDevice][OnDestroy][Leave] " + gameObject.GetInstanceID());
        }


        void OnEnable()
        {
            Debug.Log("[ModelViewingDevice][OnEnable] " + gameObject.GetInstanceID());

            // OnEnable can run several times, so the handler is created only once and then rebound
            // to this device on every enable.
            if (this.requestControlHandler == null)
                this.requestControlHandler = new Request3DModelControlHandler();
            if (this.requestControlHandler != null)
                requestControlHandler.SetDevice(this);
            else
                Debug.LogError("[ModelViewingDevice][OnEnable] requestControlHandler is null");

            EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StartListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoomEvent);
            EventBus.StartListeningEvent<PlayerReJoinedRoomEvent>(OnPlayerReJoinedRoomEvent);
            EventBus.StartListeningEvent<VRMeetingMultiplayerAskToRefresh3DModelDataEvent>(OnVRMeetingMultiplayerAskToRefresh3DModelDataEvent);
            EventBus.StartListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            EventBus.StartListeningEvent<PlayerLeftRoomEvent>(OnPlayerLeftRoomEvent);
            EventBus.StartListeningEvent<Open3DModelFileEvent>(On3DModelFileClicked);
            EventBus.StartListeningEvent<VRMeetingMultiplayerPlay3DModelEvent>(OnPlay3DModel);
            EventBus.StartListeningEvent<VRMeetingMultiplayerClose3DModelEvent>(OnBeingRequestedToCloseModel);
            EventBus.StartListeningEvent<StopAllMySharingEvent>(OnStopAllMySharing);
            EventBus.StartListeningEvent<ClearSelfSharedModelsEvent>(OnClearSelfSharedModels);
            EventBus.StartListeningEvent<HostControlBeRequestedToLockShareEvent>(OnHostControlBeRequestedToLockShareEvent);

            EventBus.StartListeningEvent<VRMeetingMultiplayerUpdateClosed3DModelEvent>(OnUpdateClosed3DModel);

            EventBus.StartListeningEvent<VRMeetingMultiplayerPlayNew3DModelEvent>(OnVRMeetingMultiplayerPlayNew3DModelEvent);

            EventBus.StartListeningEvent<PDSSyncMenuIsOpenedEvent>(OnSyncMenuIsOpenedEvent);
            EventBus.StartListeningEvent<PDSSyncMenuIsClosedEvent>(OnSyncMenuIsClosedEvent);
            EventBus.StartListeningEvent<PDSDraw3DDeviceEnableEvent>(OnDraw3DDeviceEnabledOrDisabled);
            EventBus.StartListeningEvent<PDSDraw3DOptionMenuEnableEvent>(OnDraw3DOptionMenuEnabledOrDisabled);
            EventBus.StartListeningEvent<CreateSelfLaserPenEvent>(OnCreateSelfLaserPenEvent);
            EventBus.StartListeningEvent<DestroySelfLaserPenEvent>(OnDestroySelfLaserPenEvent);
            EventBus.StartListeningEvent<CreateLaserPenOptionMenuEvent>(OnCreateLaserPenOptionMenuEvent);
            EventBus.StartListeningEvent<DestroyLaserPenOptionMenuEvent>(OnDestroyLaserPenOptionMenuEvent);
            EventBus.StartListeningEvent<EnableSelfEmojiEvent>(OnEmojiEnabled);
            EventBus.StartListeningEvent<CreateEmojiOptionMenuEvent>(OnCreateEmojiOptionMenuEvent);
            EventBus.StartListeningEvent<DestroyEmojiOptionMenuEvent>(OnDestroyEmojiOptionMenuEvent);
            EventBus.StartListeningEvent<PDSCreateAnnotationToolEvent>(OnCreateAnnotationToolEvent);
            EventBus.StartListeningEvent<PDSOpenAnnotationOptionMenuEvent>(OnOpenAnnotationOptionMenuEvent);
            EventBus.StartListeningEvent<PDSCloseAnnotationOptionMenuEvent>(OnCloseAnnotationOptionMenuEvent);
            EventBus.StartListeningEvent<CreateScreenCaptureToolEvent>(OnCreateScreenCaptureTool);
            EventBus.StartListeningEvent<DestroyScreenCaptureToolEvent>(OnDestroyScreenCaptureTool);
            EventBus.StartListeningEvent<CreateScreenCaptureOptionMenuEvent>(OnCreateScreenCaptureOptionMenuEvent);
            EventBus.StartListeningEvent<DestroyScreenCaptureOptionMenuEvent>(OnDestroyScreenCaptureOptionMenuEvent);
            EventBus.StartListeningEvent<ModelPlacingMenuEnabledEvent>(OnModelPlacingMenuEnabled);
            EventBus.StartListeningEvent<ModelPlacingMenuDisabledEvent>(OnModelPlacingMenuDisabled);
            EventBus.StartListeningEvent<UiStartDragEvent>(OnUiStartDrag);
            EventBus.StartListeningEvent<UiStopDragEvent>(OnUiStopDrag);
            // PDSSettingsChangedEvent is also subscribed to OnVisualQualityLevelSettingsChanged
            // further down. Both handlers run for one settings change.
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);



            EventBus.StartListeningEvent<VRMeetingMultiplayerOtherUserSettingsAllowPermissionRequestChangeEvent>(OnVRMeetingMultiplayerOtherUserSettingsAllowPermissionRequestChangeEvent);
            EventBus.StartListeningEvent<VRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent>(OnVRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent);


            EventBus.StartListeningEvent<PDSQuerySelf3DModelNumEvent>(OnPDSQuerySelf3DModelNumEvent);

            EventBus.StartListeningEvent<LowMemoryStatusEvent>(OnLowMemoryStatus);


            EventBus.StartListeningEvent<Get3DModelDataStartEvent>(OnGet3DModelDataStart);
            EventBus.StartListeningEvent<Get3DModelDataEndEvent>(OnGet3DModelDataEnd);

            //Listen 3DModelControlEvents
            if (this.requestControlHandler != null)
                this.requestControlHandler.ListenEvents();

            EventBus.StartListeningEvent<WebRequestEncounterErrorEvent>(OnWebRequestEncounterErrorEvent);
            EventBus.StartListeningEvent<WebRequestCheckWebRequestSuccessEvent>(OnWebRequestCheckWebRequestSuccessEvent);
            EventBus.StartListeningEvent<PDSMakeSelfPublishModelIsRoomCreatorEvent>(OnPDSMakeSelfPublishModelIsRoomCreatorEvent);
            EventBus.StartListeningEvent<PDSMakeModelIsRoomCreatorEvent>(OnPDSMakeModelIsRoomCreatorEvent);
            EventBus.StartListeningEvent<VRMeetingMultiplayer3DModelSetLockEvent>(OnVRMeetingMultiplayer3DModelSetLockEvent);
            EventBus.StartListeningEvent<VRMeetingMultiplayer3DModelSetAutoRotateEvent>(OnVRMeetingMultiplayer3DModelSetAutoRotateEvent);


            EventBus.StartListeningEvent<VRMeetingMultiplayerHostControlBeAssignedCoHostEvent>(OnVRMeetingMultiplayerHostControlBeAssignedCoHostEvent);
            EventBus.StartListeningEvent<VRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent>(OnVRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent);

            // The join state is read directly here rather than waiting for a join event, because
            // the device can be enabled after the player is already in a room.
            selfPlayerJoinedRoom = VRMeetingMultiplayerManager.instance.IsInRoom();


            // Runs after selfPlayerJoinedRoom is set, so the control-right check sees the current
            // room membership.
            CheckModelControlRightByMeetingType();


            //When enter VRMeeting Room, will to get RoomState (inside have 3DModel data)，so follow to event to get newest state
            VRMeetingMultiplayerManager.instance.GetCurrent3DModelState("[OnEnable]", OnGetMuntiple3DModelStatesCompleteAndClearNoOwnerModel);

            EventBus.StartListeningEvent<RetrieveSharedModelPlacedInfosEvent>(OnRetrievePlacedSharedModelsEvent);

            EventBus.StartListeningEvent<RemovePlacedSharedModelEvent>(OnRemovePlacedSharedModelEvent);

            EventBus.StartListeningEvent<TelemetryRetrieveSharedModelNumberEvent>(OnTelemetryRetrieveSharedModelNumberEvent);


            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnVisualQualityLevelSettingsChanged);

            EventBus.StartListeningEvent<VRMeetingMultiplayer3DModelSetInitScaleEvent>(OnVRMeetingMultiplayer3DModelSetInitScaleEvent);

            EventBus.StartListeningEvent<GetModelMemoryUsageListEvent>(OnGetModelMemoryUsageListEvent);

            EventBus.StartListeningEvent<VRMeetingMultiplayerChangeRoomDisplayGroupEvent>(OnRoomDisplayGroupChanged);
            EventBus.StartListeningEvent<VRMeetingMultiplayerChange3DModelDisplayGroupEvent>(On3DModelDisplayGroupChanged);

            EventBus.StartListeningEvent<AskCloseAll3DModelsEvent>(OnAskCloseAll3DModelsEvent);


            EventBus.StartListeningEvent<VRMeeting.Events.Settings.SetPolygonStreamingBudgetEvent>(OnSetPolygonStreamingBudgetEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.Settings.SetPolygonStreamingBudgetByQualitySettingsEvent>(OnSetPolygonStreamingBudgetByQualitySettingsEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.Settings.RetrievePolygonStreamingBudgetEvent>(OnRetrievePolygonStreamingBudgetEvent);
        }
    }
}
