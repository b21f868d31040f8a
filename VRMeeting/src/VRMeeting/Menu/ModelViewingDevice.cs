/*
 * Keeps the room's shared 3D models in step across players and carries each one from file to
 * scene. A model this player opens from the file browser waits in openingModels, and a model the
 * room announces lands in sharedModels. GetModelsInState walks both lists, so the UpdateWaitFor...
 * methods move waiting models through SharedModelState: user confirmation, a download through a
 * hard-disk cache, confirmation again under low memory, then a load through TriLib or the
 * StreamController. When this player's model has loaded, ShareModel hands it to the room and moves
 * it into sharedModels. Room events subscribed in OnEnable and removed in OnDisable refresh the
 * list, close models whose owner left, and recompute the right to remove other players' models.
 * Awake has to run first, because it sets the static instance and creates the StreamController
 * that SetVierwerCamera and streamed models use.
 */
using AssetBundleTool;
using CommonComponent;
using RestSharp;
using CommonComponent.WebService.Entities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using TriLibCore;
using TriLibCore.Interfaces;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using UnityEngine.Serialization;
using UnityEngine.Video;
using VRMeeting.Events;
using VRMeeting.Events.Annotation;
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
using VRMeeting.Events.ScreenCapture;
using VRMeeting.Events.Settings;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.Events.WebRequest;
using VRMeeting.Gizmo3D;
using VRMeeting.Menu;
using VRMeeting.Multiplayer;
using VRMeeting.NoneVR.UICanvas;
using VRMeeting.Optimization.Memory;
using VRMeeting.PlacedObjects;
using VRMeeting.RecordMemory;
using VRMeeting.Utility;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Manage all shared 3d model logic
    /// </summary>
    public partial class ModelViewingDevice : MonoBehaviour
    {
        /// <summary>
        /// Set to true by PDSSyncMenuIsOpenedEvent and to false by PDSSyncMenuIsClosedEvent, and
        /// read through IsSyncMenuEnabled.
        /// </summary>
        private bool isSyncMenuEnabled;
        /// <summary>
        /// Per-hand pairs like this one are written through SetHandFlag. A hand value other than
        /// LEFT or RIGHT therefore leaves both flags of the pair as they were. The Is...Enabled
        /// properties read each flag alone, and the IsAny... properties OR the left and right flags
        /// together.
        /// </summary>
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
        /// <summary>
        /// Backing flags for IsLeftHandDraggingUI and IsRightHandDraggingUI, paired with the
        /// UiStartDragEvent and UiStopDragEvent subscriptions made in OnEnable.
        /// </summary>
        private bool isLeftHandDraggingUI;
        private bool isRightHandDraggingUI;
        /// <summary>
        /// Option-menu counters per tool. HaveAnyToolOptionMenus is true while at least one of
        /// these five counters is above zero, so one open emoji menu alone is enough.
        /// </summary>
        private int numEmojiOptionMenus;
        private int numStickyNoteOptionMenus;
        private int numLaserPenOptionMenus;
        private int numDrawingPenOptionMenus;
        private int numScreenCaptureOptionMenus;
        /// <summary>
        /// Per-hand flags for the model placing menu, paired with the ModelPlacingMenuEnabledEvent
        /// and ModelPlacingMenuDisabledEvent subscriptions in OnEnable.
        /// </summary>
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

        /// <summary>
        /// A static, so it is shared by every device. Awake resets it to false, and
        /// On3DModelFileClicked refuses to open a file while it is set.
        /// </summary>
        public static bool IsHostLockedShare
        {
            get
            {
                return isHostLockedShare;
            }
        }

        public string ModelControlOwner
        {
            get { return string.Empty; }
        }

        public bool IsCurrentModelExist
        {
            get { return false; }
        }

        public GameObject CurrentModel
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// The digit separators here group by four: 100_0000 is 1,000,000, 300_0000 is 3,000,000
        /// and 1000_0000 is 10,000,000. lowQuality and highQuality become the public
        /// POLYGON_STREAMING_LOWEST_BUDGET and POLYGON_STREAMING_HIGHEST_BUDGET declared further
        /// down.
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

        /// <summary>
        /// True while a drawing pen is on in either hand. For example, left off and right on gives
        /// true.
        /// </summary>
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

        /// <summary>
        /// True while either hand holds a laser pen. The per-hand flags are set by
        /// CreateSelfLaserPenEvent and cleared by DestroySelfLaserPenEvent.
        /// </summary>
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

        /// <summary>
        /// True while emoji is enabled in either hand. Both per-hand flags come from
        /// EnableSelfEmojiEvent's isEnable value.
        /// </summary>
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

        /// <summary>
        /// True while either hand has the sticky-note tool. The flags follow
        /// PDSCreateAnnotationToolEvent's isCreate value, so a false value clears the hand it
        /// names.
        /// </summary>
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

        /// <summary>
        /// The counters are compared with zero rather than tested for exact values, so a count that
        /// stays above zero keeps this property true.
        /// </summary>
        public bool HaveAnyToolOptionMenus
        {
            get
            {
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

        /// <summary>
        /// Looks at sharedModels alone and asks whether any entry has a GameObject. A model of this
        /// player that has loaded but is still in openingModels, waiting for the room to accept it,
        /// does not count here.
        /// </summary>
        public bool IsAnyModelExist
        {
            get
            {
                return this.isAnyModelExist();
            }
        }

        /// <summary>
        /// Takes the distinct modelControlOwner ids of every entry in sharedModels, loaded or not.
        /// Two models shared by one player therefore yield that player's id once.
        /// </summary>
        public string[] ModelOwners
        {
            get
            {
                return this.GetModelOwners();
            }
        }

        /// <summary>
        /// Counts the entries in sharedModels whose owner is the local player. Models still in
        /// openingModels are not included in the count.
        /// </summary>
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
        /// <summary>
        /// The name of the cache folder under Application.persistentDataPath. This player's own
        /// model files are stored directly in it.
        /// </summary>
        const string hardDiskCacheLocalFolderName = "3DModel";
        /// <summary>
        /// The name of the subfolder inside the cache folder that holds files of models other
        /// players shared.
        /// </summary>
        const string nonOwnerModelLocalFolderName = "temp";
        /// <summary>
        /// DeleteOutDatedFiles compares file ages against this value in days. A file last written
        /// more than 7 days ago is deleted together with its .metadata file.
        /// </summary>
        private const double hardDiskCacheExpiryDay = 7; //時限為 7 天
        #endregion



        #region DestroyByRoomCreator


        /// <summary>
        /// Set first thing in OnDestroy. OnModelLoaded and OnModelLoadFailed check it, so load
        /// callbacks that arrive after destruction neither pool nor share anything.
        /// </summary>
        bool isDestroy;


        // Change the number of files to download at the same time here.
        const int MaxDownloadFilesAtSameTime = 2;
        /// <summary>
        /// Added as a component to this GameObject in Awake.
        /// </summary>
        private AssetBundleTool.AssetBundleHelper abHelper;
        /// <summary>
        /// Assigned in the Inspector. UpdateWaitForLoad hands it to TriLib as the only material
        /// mapper of each non-streamed load.
        /// </summary>
        [SerializeField] private TriLibCore.Mappers.MaterialMapper materialMapper;

        /// <summary>
        /// Created in Awake as a separate root object, not as a child of this device, so OnDestroy
        /// destroys it explicitly.
        /// </summary>
        private GameObject streamControllerObject;
        /// <summary>
        /// Each streamed model's StreamingModel is pointed at this controller in UpdateWaitForLoad,
        /// and SetVierwerCamera gives it its viewer camera.
        /// </summary>
        private StreamController streamController;
        public StreamController StreamController
        {
            get { return streamController; }
        }

        /// <summary>
        /// Set to permanentRoomType or temporaryRoomType by the permanent-status event. Until that
        /// event arrives the field is null, which does not equal permanentRoomType, so
        /// CheckModelControlRightByMeetingType treats the room as not permanent.
        /// </summary>
        private string currentRoomType;
        private bool isSessionInUse;
        /// <summary>
        /// Computed by CheckModelControlRightByMeetingType and checked by UnShareModel before it
        /// removes another player's model. A player's own models never need this flag.
        /// </summary>
        private bool canRemoveModel;
        /// <summary> True: The connecting to the VRmeeting is successful and join a room is successful, so a Photon instance exists. </summary>
        private bool selfPlayerJoinedRoom;
        /// <summary>
        /// Set to true by Get3DModelDataStartEvent and back to false by Get3DModelDataEndEvent.
        /// SearchNoOwner3DModels waits until it is false before it reads the list of online users.
        /// </summary>
        private bool isGettingAndCreating3DModels;//It only indicates whether the 3D model data is being asked for and there may be no 3D model in the current room group.
        /// <summary>
        /// Holds the pending owner search, so that starting a new search stops the previous one and
        /// at most one search runs at a time.
        /// </summary>
        private Coroutine searchNoOwner3DModelsCoroutine;


        /// <summary>
        /// The number of seconds UnShareModel keeps a model in the scene before closing it, when
        /// the model is not closed immediately.
        /// </summary>
        const float waitToForceCloseWinTime = 3.0f;


        #endregion

        /// <summary>
        /// Unity runs Awake before OnEnable, so the pool, the StreamController and the camera are
        /// all ready before any event handler can load a model.
        /// </summary>
        void Awake()
        {
            Debug.Log("[ModelViewingDevice][Awake][Enter] " + gameObject.GetInstanceID());

            // The device that woke last replaces any earlier one as the static instance.
            instance = this;
            // A static field outlives a destroyed device, so a lock left over from a previous
            // device is cleared here.
            isHostLockedShare = false;

            // Taken from components already on this GameObject rather than added.
            // OnPDSSettingsChangedEvent and the permission-request handler call into it.
            modelControlHelper = gameObject.GetComponent<ModelControlHelper>();


            abHelper = gameObject.AddComponent<AssetBundleHelper>();

            // The pool must be initialised before UpdateWaitForLoad calls Get or any Close calls
            // Release.
            modelPooling.Init();

            // Instantiate without a parent creates a scene root object, so the controller is not
            // destroyed along with this device.
            this.streamControllerObject = GameObject.Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.TBDPrefabsCategory.streamControllerPrefab);
            this.streamController = streamControllerObject.GetComponent<StreamController>();

            // Must follow the two assignments above, because SetVierwerCamera reads
            // StreamController and returns with an error log while it is null.
            SetVierwerCamera();


            // The triangle budget comes from the user's visual quality setting. The calls after it
            // pass fixed values to the setters of the same names.
            SetTriangleBudget(PDSSettingsUtils.GetVisualQuality());

            SetDistanceFactor(5);
            SetCloseUpDistance(3.0f);
            SetCloseUpDistanceFactor(5);
            SetMaxDownloadSizeInMB(4);
            SetMaximumQuality(0);
            SetOcclusionCulling(true);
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
            // Without a controller there is nothing to configure, so the method logs an error and
            // leaves the camera unset.
            if (this.StreamController == null)
            {
                Debug.LogError("[ModelViewingDevice][PolygonStreaming][SetVierwerCamera] StreamController is null");

                return;
            }

            // In non-VR mode the 2D canvas camera is preferred. Both the menu manager and the
            // canvas controller may be missing, and each one is checked in turn.
            if (CommonComponent.VRSystem.instance.IsNonVRMode)
            {
                Camera viewCamera = null;

                if (VRMeeting2DMenuManager.instance != null)
                {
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
                    // The headset camera is still assigned in this case. The error log only marks
                    // that the 2D view camera was not found.
                    Debug.LogError("[ModelViewingDevice][PolygonStreaming][SetVierwerCamera] NonVRMode: HmdManager's Camera is assigned to StreamController's viewerCamera.");

                    this.StreamController.streamControllerMonobehaviourConfiguration.viewerCamera = CommonComponent.VRSystem.instance.HmdManager.CameraEyeObj.GetComponent<Camera>();
                }
            }
            else
            {
                Debug.Log("[ModelViewingDevice][PolygonStreaming][SetVierwerCamera] VRMode: HmdManager's Camera is assigned to StreamController's viewerCamera.");
                // In VR mode the headset eye camera is used directly, and the 2D menu is not
                // consulted at all.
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
            // Set before any cleanup, so that load callbacks arriving during or after teardown
            // return without touching the pool.
            isDestroy = true;
            // Sweeps expired files from both cache folders. The own-model folder is swept first,
            // then the temp folder for other players' models.
            DeleteOutDatedFileFromHardDiskCache();
            DeleteOutDatedTempMetaDataAndFile();

            selfPlayerJoinedRoom = false;

            // The controller is a scene root object rather than a child, so it has to be destroyed
            // here or it would outlive the device.
            Destroy(this.streamControllerObject);

            Debug.Log("[ModelViewingDevice][OnDestroy][Leave] " + gameObject.GetInstanceID());
        }


        void OnEnable()
        {
            Debug.Log("[ModelViewingDevice][OnEnable] " + gameObject.GetInstanceID());

            // The handler is created once and kept across disable and enable cycles, but it is
            // given this device again on every enable.
            if (this.requestControlHandler == null)
                this.requestControlHandler = new Request3DModelControlHandler();
            if (this.requestControlHandler != null)
                requestControlHandler.SetDevice(this);
            else
                Debug.LogError("[ModelViewingDevice][OnEnable] requestControlHandler is null");

            // Each subscription made here has a matching removal in OnDisable, so the two lists
            // must be edited together.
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
            // PDSSettingsChangedEvent is subscribed a second time further down, with
            // OnVisualQualityLevelSettingsChanged, so both handlers run for every settings change.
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

            // Read from the manager so that a device enabled while already in a room starts with
            // the right value. It has to be set before the next call, whose formula requires it to
            // be true.
            selfPlayerJoinedRoom = VRMeetingMultiplayerManager.instance.IsInRoom();


            // In a temporary room this gives true once joined. In a permanent room it gives true
            // only for the creator or a co-host, and it is always false while the player is not in
            // a room.
            CheckModelControlRightByMeetingType();


            //When enter VRMeeting Room, will to get RoomState (inside have 3DModel data)，so follow to event to get newest state
            VRMeetingMultiplayerManager.instance.GetCurrent3DModelState("[OnEnable]", OnGetMuntiple3DModelStatesCompleteAndClearNoOwnerModel);

            EventBus.StartListeningEvent<RetrieveSharedModelPlacedInfosEvent>(OnRetrievePlacedSharedModelsEvent);

            EventBus.StartListeningEvent<RemovePlacedSharedModelEvent>(OnRemovePlacedSharedModelEvent);

            EventBus.StartListeningEvent<TelemetryRetrieveSharedModelNumberEvent>(OnTelemetryRetrieveSharedModelNumberEvent);


            // This is the second subscription to PDSSettingsChangedEvent. Removing either
            // subscription in OnDisable leaves the other one in place.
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

        void OnDisable()
        {
            Debug.Log("[ModelViewingDevice][OnDisable] " + gameObject.GetInstanceID());
            // Every handler OnEnable subscribed is removed, so a disabled or destroyed device no
            // longer reacts and the next OnEnable does not subscribe twice.
            EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StopListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoomEvent);
            EventBus.StopListeningEvent<PlayerReJoinedRoomEvent>(OnPlayerReJoinedRoomEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerAskToRefresh3DModelDataEvent>(OnVRMeetingMultiplayerAskToRefresh3DModelDataEvent);
            EventBus.StopListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            EventBus.StopListeningEvent<PlayerLeftRoomEvent>(OnPlayerLeftRoomEvent);
            EventBus.StopListeningEvent<Open3DModelFileEvent>(On3DModelFileClicked);
            EventBus.StopListeningEvent<VRMeetingMultiplayerPlay3DModelEvent>(OnPlay3DModel);
            EventBus.StopListeningEvent<VRMeetingMultiplayerClose3DModelEvent>(OnBeingRequestedToCloseModel);
            EventBus.StopListeningEvent<StopAllMySharingEvent>(OnStopAllMySharing);
            EventBus.StopListeningEvent<ClearSelfSharedModelsEvent>(OnClearSelfSharedModels);
            EventBus.StopListeningEvent<HostControlBeRequestedToLockShareEvent>(OnHostControlBeRequestedToLockShareEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerUpdateClosed3DModelEvent>(OnUpdateClosed3DModel);
            EventBus.StopListeningEvent<VRMeetingMultiplayerPlayNew3DModelEvent>(OnVRMeetingMultiplayerPlayNew3DModelEvent);
            EventBus.StopListeningEvent<PDSSyncMenuIsOpenedEvent>(OnSyncMenuIsOpenedEvent);
            EventBus.StopListeningEvent<PDSSyncMenuIsClosedEvent>(OnSyncMenuIsClosedEvent);
            EventBus.StopListeningEvent<PDSDraw3DDeviceEnableEvent>(OnDraw3DDeviceEnabledOrDisabled);
            EventBus.StopListeningEvent<PDSDraw3DOptionMenuEnableEvent>(OnDraw3DOptionMenuEnabledOrDisabled);
            EventBus.StopListeningEvent<CreateSelfLaserPenEvent>(OnCreateSelfLaserPenEvent);
            EventBus.StopListeningEvent<DestroySelfLaserPenEvent>(OnDestroySelfLaserPenEvent);
            EventBus.StopListeningEvent<CreateLaserPenOptionMenuEvent>(OnCreateLaserPenOptionMenuEvent);
            EventBus.StopListeningEvent<DestroyLaserPenOptionMenuEvent>(OnDestroyLaserPenOptionMenuEvent);
            EventBus.StopListeningEvent<EnableSelfEmojiEvent>(OnEmojiEnabled);
            EventBus.StopListeningEvent<CreateEmojiOptionMenuEvent>(OnCreateEmojiOptionMenuEvent);
            EventBus.StopListeningEvent<DestroyEmojiOptionMenuEvent>(OnDestroyEmojiOptionMenuEvent);
            EventBus.StopListeningEvent<PDSCreateAnnotationToolEvent>(OnCreateAnnotationToolEvent);
            EventBus.StopListeningEvent<PDSOpenAnnotationOptionMenuEvent>(OnOpenAnnotationOptionMenuEvent);
            EventBus.StopListeningEvent<PDSCloseAnnotationOptionMenuEvent>(OnCloseAnnotationOptionMenuEvent);
            EventBus.StopListeningEvent<CreateScreenCaptureToolEvent>(OnCreateScreenCaptureTool);
            EventBus.StopListeningEvent<DestroyScreenCaptureToolEvent>(OnDestroyScreenCaptureTool);
            EventBus.StopListeningEvent<CreateScreenCaptureOptionMenuEvent>(OnCreateScreenCaptureOptionMenuEvent);
            EventBus.StopListeningEvent<DestroyScreenCaptureOptionMenuEvent>(OnDestroyScreenCaptureOptionMenuEvent);
            EventBus.StopListeningEvent<ModelPlacingMenuEnabledEvent>(OnModelPlacingMenuEnabled);
            EventBus.StopListeningEvent<ModelPlacingMenuDisabledEvent>(OnModelPlacingMenuDisabled);
            EventBus.StopListeningEvent<UiStartDragEvent>(OnUiStartDrag);
            EventBus.StopListeningEvent<UiStopDragEvent>(OnUiStopDrag);
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerOtherUserSettingsAllowPermissionRequestChangeEvent>(OnVRMeetingMultiplayerOtherUserSettingsAllowPermissionRequestChangeEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent>(OnVRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent);
            EventBus.StopListeningEvent<PDSQuerySelf3DModelNumEvent>(OnPDSQuerySelf3DModelNumEvent);
            EventBus.StopListeningEvent<LowMemoryStatusEvent>(OnLowMemoryStatus);
            EventBus.StopListeningEvent<Get3DModelDataStartEvent>(OnGet3DModelDataStart);
            EventBus.StopListeningEvent<Get3DModelDataEndEvent>(OnGet3DModelDataEnd);
            EventBus.StopListeningEvent<WebRequestEncounterErrorEvent>(OnWebRequestEncounterErrorEvent);
            EventBus.StopListeningEvent<WebRequestCheckWebRequestSuccessEvent>(OnWebRequestCheckWebRequestSuccessEvent);
            EventBus.StopListeningEvent<PDSMakeSelfPublishModelIsRoomCreatorEvent>(OnPDSMakeSelfPublishModelIsRoomCreatorEvent);
            EventBus.StopListeningEvent<PDSMakeModelIsRoomCreatorEvent>(OnPDSMakeModelIsRoomCreatorEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayer3DModelSetLockEvent>(OnVRMeetingMultiplayer3DModelSetLockEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayer3DModelSetAutoRotateEvent>(OnVRMeetingMultiplayer3DModelSetAutoRotateEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerHostControlBeAssignedCoHostEvent>(OnVRMeetingMultiplayerHostControlBeAssignedCoHostEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent>(OnVRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent);
            EventBus.StopListeningEvent<RetrieveSharedModelPlacedInfosEvent>(OnRetrievePlacedSharedModelsEvent);
            EventBus.StopListeningEvent<RemovePlacedSharedModelEvent>(OnRemovePlacedSharedModelEvent);
            EventBus.StopListeningEvent<TelemetryRetrieveSharedModelNumberEvent>(OnTelemetryRetrieveSharedModelNumberEvent);
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnVisualQualityLevelSettingsChanged);
            EventBus.StopListeningEvent<VRMeetingMultiplayer3DModelSetInitScaleEvent>(OnVRMeetingMultiplayer3DModelSetInitScaleEvent);
            EventBus.StopListeningEvent<GetModelMemoryUsageListEvent>(OnGetModelMemoryUsageListEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerChangeRoomDisplayGroupEvent>(OnRoomDisplayGroupChanged);
            EventBus.StopListeningEvent<VRMeetingMultiplayerChange3DModelDisplayGroupEvent>(On3DModelDisplayGroupChanged);
            EventBus.StopListeningEvent<AskCloseAll3DModelsEvent>(OnAskCloseAll3DModelsEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.Settings.SetPolygonStreamingBudgetEvent>(OnSetPolygonStreamingBudgetEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.Settings.SetPolygonStreamingBudgetByQualitySettingsEvent>(OnSetPolygonStreamingBudgetByQualitySettingsEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.Settings.RetrievePolygonStreamingBudgetEvent>(OnRetrievePolygonStreamingBudgetEvent);
            // Non-null here because OnEnable creates the handler, and Unity calls OnDisable only
            // after OnEnable.
            this.requestControlHandler.StopListeningEvents();
        }

        #region Shared models

        /// <summary> The device that woke last. </summary>
        public static ModelViewingDevice instance;

        /// <summary> Set while the host locks sharing: no model can be opened then. </summary>
        private static bool isHostLockedShare;

        /// <summary>
        /// A stored polygon-streaming budget applies only within these bounds: the low and high
        /// quality budgets.
        /// </summary>
        public const int POLYGON_STREAMING_LOWEST_BUDGET = lowQuality, POLYGON_STREAMING_HIGHEST_BUDGET = highQuality;

        /// <summary>
        /// currentRoomType holds one of these two values once the permanent-status event has
        /// arrived.
        /// </summary>
        const string permanentRoomType = "Permanent", temporaryRoomType = "Temporary";
        /// <summary>
        /// Multiplied by Time.deltaTime in AutoRotate, so one full turn takes 360 / 30 = 12 seconds
        /// whatever the frame rate.
        /// </summary>
        const float autoRotateDegreesPerSecond = 30f;

        /// <summary>
        /// Roots are taken with Get in UpdateWaitForLoad and returned with Release by Close, by a
        /// failed load, and by a load that finishes after its model was closed.
        /// </summary>
        private ModelPooling modelPooling = new ModelPooling();
        /// <summary> The models of the room (each has its room id), loaded or on their way. </summary>
        private List<SharedModel> sharedModels = new List<SharedModel>();
        /// <summary> This player's opened files until the room has taken them. </summary>
        private List<SharedModel> openingModels = new List<SharedModel>();
        /// <summary>
        /// Models whose displayGroup differs from this value are deactivated by ApplyDisplayGroup.
        /// Files opened locally are stamped with it.
        /// </summary>
        private int currentDisplayGroup;
        /// <summary>
        /// Toggled by the co-host assign and unassign events. It feeds the right to remove other
        /// players' models.
        /// </summary>
        private bool isCoHost;
        /// <summary> Set by a low memory status: from then on each model asks the user before it loads. </summary>
        private bool isLowMemory;

        /// <summary>
        /// The way of a model from its file to the scene. A model another player shared waits for
        /// the user to confirm its download; after a low memory status every model waits for the
        /// user to confirm its load.
        /// </summary>
        public enum SharedModelState
        {
            /// <summary>
            /// The steps run in the order listed. A model shared by another player starts here,
            /// while a model owned by this player starts at WaitForDownload.
            /// </summary>
            WaitForUserConfirmDownload,
            WaitForDownload,
            Downloading,
            /// <summary>
            /// Reached instead of WaitForLoad when isLowMemory is set as the download finishes.
            /// </summary>
            WaitForUserConfirmLoad,
            WaitForLoad,
            Loading,
            Loaded,
            /// <summary>
            /// Set by SharedModel.Close. Download and load callbacks compare the state before they
            /// act, so a closed model is not advanced any further.
            /// </summary>
            Closed
        }

        /// <summary>
        /// A model of the room: its entry in the room's list (metadata), its state and, once
        /// loaded, its GameObject (Model, a child of the device).
        /// </summary>
        public class SharedModel
        {
            public ContentRoomModelData metadata;
            public SharedModelState state;
            public GameObject Model;
            /// <summary>
            /// Set when the download finishes, whether the file came from the cache or the network.
            /// The loaders read the file from this path.
            /// </summary>
            public string localFilePath;
            /// <summary>
            /// Keeps AskUserToConfirm from raising a second question for a model whose answer is
            /// still pending.
            /// </summary>
            public bool isAskedToConfirm;
            /// <summary>
            /// Set through SetLock.
            /// </summary>
            public bool isLocked;
            /// <summary>
            /// Defaults to 1, meaning unscaled. It is applied in OnModelLoaded, so a scale set
            /// before the load still takes effect.
            /// </summary>
            public float initScale = 1f;
            /// <summary>
            /// SharedModel is not a MonoBehaviour, so this coroutine runs on the owning device.
            /// </summary>
            private Coroutine autoRotateCoroutine;
            private readonly ModelViewingDevice device;

            public SharedModel(ModelViewingDevice inDevice, ContentRoomModelData inMetadata, SharedModelState inState)
            {
                device = inDevice;
                metadata = inMetadata;
                state = inState;
            }

            /// <summary>
            /// For a file this player just opened, On3DModelFileClicked does not set the id, so it
            /// keeps its default value until ShareModel's callback replaces the metadata.
            /// </summary>
            public long ID
            {
                get { return metadata.id; }
            }

            /// <summary> Takes the model out of the scene; its root goes back to the pool. </summary>
            public void Close()
            {
                // The state is set first, so a download or load still in flight sees Closed and
                // stops.
                state = SharedModelState.Closed;
                SetAutoRotate(false);
                if (Model != null)
                {
                    // The root goes back to the pool rather than being destroyed, and Model is
                    // cleared so that IsAnyModelExist no longer counts this model.
                    device.modelPooling.Release(Model);
                    Model = null;
                }
            }

            /// <summary> A locked model refuses requests for its control. </summary>
            public void SetLock(bool inIsLocked)
            {
                isLocked = inIsLocked;
            }

            /// <summary> While on, the model turns around its up axis. </summary>
            public void SetAutoRotate(bool isAutoRotating)
            {
                // Any rotation already running is stopped first, so calling this twice with true
                // still leaves a single coroutine.
                if (autoRotateCoroutine != null)
                {
                    device.StopCoroutine(autoRotateCoroutine);
                    autoRotateCoroutine = null;
                }
                if (isAutoRotating)
                {
                    autoRotateCoroutine = device.StartCoroutine(AutoRotate());
                }
            }

            /// <summary> The model's scale when shown; a model not loaded yet takes it on load. </summary>
            public void SetInitScale(float scale)
            {
                // The scale is uniform: 2 gives a localScale of (2, 2, 2).
                initScale = scale;
                if (Model != null)
                {
                    Model.transform.localScale = Vector3.one * initScale;
                }
            }

            private IEnumerator AutoRotate()
            {
                // Runs until SetAutoRotate or Close stops it. Frames without a Model are skipped
                // instead of ending the loop. At 60 fps each frame turns 30 × 1/60 = 0.5 degrees.
                while (true)
                {
                    if (Model != null)
                    {
                        Model.transform.Rotate(0f, autoRotateDegreesPerSecond * Time.deltaTime, 0f);
                    }
                    yield return null;
                }
            }
        }

        public SharedModel FindSharedModel(long id)
        {
            // Searches sharedModels only, so files still opening are not found. It returns null
            // when no model has the id, and the first match when several do.
            return this.sharedModels.Find(m => m.ID == id);
        }

        private List<SharedModel> GetAllSharedModels()
        {
            // Returns a copy, so a caller can close models while walking the result.
            return new List<SharedModel>(this.sharedModels);
        }

        private string GetLocalPlayerID()
        {
            var me = VRMeetingDataManager.instance.UsersData.Me;
            // Returns an empty string when the local user is not known yet.
            return me != null ? me.Profile.Id : string.Empty;
        }

        private bool IsOwnModel(SharedModel model)
        {
            // When the local id is empty, a model whose owner is also empty counts as owned by
            // this player.
            return model.metadata.modelControlOwner == GetLocalPlayerID();
        }

        private int GetSelfModelCount()
        {
            return this.sharedModels.Count(IsOwnModel);
        }

        private int GetMyOwnedModelNumber()
        {
            return GetSelfModelCount();
        }

        private bool isAnyModelExist()
        {
            return this.sharedModels.Any(m => m.Model != null);
        }

        private string[] GetModelOwners()
        {
            return this.sharedModels.Select(m => m.metadata.modelControlOwner).Distinct().ToArray();
        }

        private void CloseSharedModel(SharedModel model)
        {
            // Close runs first, then the model is removed from whichever list holds it. Removing
            // an item that is not in a List returns false and leaves the list unchanged.
            model.Close();
            this.sharedModels.Remove(model);
            this.openingModels.Remove(model);
        }

        private void CloseAllSharedModels()
        {
            Debug.Log("[ModelViewingDevice][CloseAllSharedModels] " + this.sharedModels.Count);
            // Walks sharedModels alone, so entries in openingModels are left as they are.
            this.sharedModels.ForEach(m => m.Close());
            this.sharedModels.Clear();
        }

        /// <summary>
        /// Takes the model out of the room (the other players are told) and closes it, at once when
        /// immediately, else after waitToForceCloseWinTime. Another player's model needs the right
        /// to remove models.
        /// </summary>
        private void UnShareModel(long id, bool immediately)
        {
            SharedModel model = FindSharedModel(id);
            if (model == null)
            {
                Debug.LogError("[ModelViewingDevice][UnShareModel] sharedModel not found. modelId: " + id);
                return;
            }
            // A player may always remove a model they own. Removing another player's model
            // requires canRemoveModel, which CheckModelControlRightByMeetingType computes.
            if (!IsOwnModel(model) && !this.canRemoveModel)
            {
                Debug.LogWarning("[ModelViewingDevice][UnShareModel] no right to remove the model of " + model.metadata.modelControlOwner);
                return;
            }
            Debug.Log("[ModelViewingDevice][UnShareModel] " + id + " immediately: " + immediately);
            // The room list is updated first, and only in its completion callback are the other
            // players sent the play message.
            VRMeetingMultiplayerManager.instance.UnShare3DModel(id, () => VRMeetingMultiplayerManager.instance.SendPlay3DModelMessage(CommonComponent.NetworkTargets.OTHERS));
            // The model is removed from the list at once, so FindSharedModel stops finding it even
            // while a delayed close is still waiting.
            this.sharedModels.Remove(model);
            if (immediately)
            {
                model.Close();
            }
            else
            {
                // The model stays visible for waitToForceCloseWinTime, which is 3 seconds, and is
                // then closed.
                StartCoroutine(ForceCloseAfterWait(model));
            }
        }

        private IEnumerator ForceCloseAfterWait(SharedModel model)
        {
            yield return new WaitForSeconds(waitToForceCloseWinTime);
            model.Close();
        }

        /// <summary> Unshares all of this player's models; files still opening are dropped. </summary>
        private void UnShareAllModels(bool immediately)
        {
            Debug.Log("[ModelViewingDevice][UnShareAllModels] immediately: " + immediately);
            // Both loops walk a ToList copy, because CloseSharedModel and UnShareModel remove
            // items from the very lists being filtered, and changing a List while enumerating it
            // throws.
            this.openingModels.ToList().ForEach(CloseSharedModel);
            // Each model owned by this player goes through UnShareModel, so the removal right is
            // never in question here.
            foreach (SharedModel model in this.sharedModels.Where(IsOwnModel).ToList())
            {
                UnShareModel(model.ID, immediately);
            }
        }

        /// <summary>
        /// In a permanent meeting room only its creator and co-hosts may remove models others
        /// shared; in other rooms every player in the room may.
        /// </summary>
        private void CheckModelControlRightByMeetingType()
        {
            var room = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData;
            bool isRoomCreator = room != null && CommonComponent.SocialManager.instance.IsSignInAccount(room.creator);
            // For example: joined, in a permanent room, neither creator nor co-host gives false.
            // Joined in a temporary room gives true. Not joined gives false in every room.
            this.canRemoveModel = this.selfPlayerJoinedRoom && (this.currentRoomType != permanentRoomType || isRoomCreator || this.isCoHost);
            Debug.Log("[ModelViewingDevice][CheckModelControlRightByMeetingType] canRemoveModel: " + this.canRemoveModel);
        }

        private void StartToSearchNoOwner3DModels(float delay)
        {
            if (this.searchNoOwner3DModelsCoroutine != null)
            {
                // The previous search is cancelled, so two leaves 0.2 seconds apart lead to one
                // search, 0.5 seconds after the second leave.
                StopCoroutine(this.searchNoOwner3DModelsCoroutine);
            }
            this.searchNoOwner3DModelsCoroutine = StartCoroutine(SearchNoOwner3DModels(delay));
        }

        /// <summary>
        /// Models whose owner is no longer in the room are taken out of the room and closed, except
        /// those published by the room creator, which stay.
        /// </summary>
        private IEnumerator SearchNoOwner3DModels(float delay)
        {
            // The delay runs before the wait for pending model data, so the whole wait can be
            // longer than the delay.
            yield return new WaitForSeconds(delay);
            // The online user data comes with the 3D model data, so a request in flight is awaited.
            yield return new WaitUntil(() => !this.isGettingAndCreating3DModels);
            // This list is kept up to date by the other-player join and leave handlers.
            List<string> onlineUserIds = VRMeetingDataManager.instance.UsersData.OnlineUserIds;
            // The filter covers every state from waiting to loaded. The ToList copy is needed
            // because CloseSharedModel removes items from sharedModels inside the loop.
            foreach (SharedModel model in this.sharedModels.Where(m => !m.metadata.isPublishedByRoomCreator && !onlineUserIds.Contains(m.metadata.modelControlOwner)).ToList())
            {
                Debug.Log("[ModelViewingDevice][SearchNoOwner3DModels] owner left, close model: " + model.ID);
                // Passing null means no play message goes out to the others. The local copy is
                // closed right away.
                VRMeetingMultiplayerManager.instance.UnShare3DModel(model.ID, null);
                CloseSharedModel(model);
            }
            // Cleared so that the next StartToSearchNoOwner3DModels does not stop a coroutine that
            // has already finished.
            this.searchNoOwner3DModelsCoroutine = null;
        }

        private void OnGetMuntiple3DModelStatesCompleteAndClearNoOwnerModel()
        {
            Debug.Log("[ModelViewingDevice][OnGetMuntiple3DModelStatesCompleteAndClearNoOwnerModel]");
            StartToSearchNoOwner3DModels(0f);
        }

        /// <summary>
        /// Affects models whose download finishes from this point on. Models already in WaitForLoad
        /// or later are not sent back to ask the user.
        /// </summary>
        private void OnLowMemory()
        {
            Debug.LogWarning("[ModelViewingDevice][OnLowMemory] models now ask the user before they load");
            this.isLowMemory = true;
        }

        #endregion

        #region Open, download and load

        /// <summary>
        /// The file browser opened a model file: it is queued as this player's model, unless the
        /// host locked sharing. Once loaded it is shared with the room.
        /// </summary>
        private void On3DModelFileClicked(Open3DModelFileEvent theEvent)
        {
            Debug.Log("[ModelViewingDevice][On3DModelFileClicked] " + theEvent.url);
            // While the host lock is on, the file is ignored, not queued, so it is not retried
            // when the lock lifts.
            if (isHostLockedShare)
            {
                Debug.LogWarning("[ModelViewingDevice][On3DModelFileClicked] the host locked sharing");
                return;
            }
            var me = VRMeetingDataManager.instance.UsersData.Me;
            // The cache check later compares url, fileSize and updateTimeStamp, which come from
            // the event. createTimeStamp is the current time in Unix seconds.
            ContentRoomModelData metadata = new ContentRoomModelData
            {
                url = theEvent.url,
                objectName = theEvent.objectName,
                ownerName = me != null ? me.Profile.Name : string.Empty,
                modelControlOwner = GetLocalPlayerID(),
                createTimeStamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                updateTimeStamp = theEvent.updateTimeStamp,
                fileSize = theEvent.fileSize,
                IsPolygonStreaming = theEvent.isPolygonStreaming,
                displayGroup = this.currentDisplayGroup
            };
            // The model goes to openingModels at WaitForDownload, skipping confirmation, since
            // this player chose the file.
            this.openingModels.Add(new SharedModel(this, metadata, SharedModelState.WaitForDownload));
        }

        /// <summary> A model of the room not held here yet is queued; another player's model waits for the user's confirmation. </summary>
        private void OnVRMeetingMultiplayerPlayNew3DModelEvent(VRMeetingMultiplayerPlayNew3DModelEvent theEvent)
        {
            // A model the room announces again is ignored. Only sharedModels is checked, because
            // opening models do not have a room id yet.
            if (FindSharedModel(theEvent.modelData.id) != null)
            {
                return;
            }
            Debug.Log("[ModelViewingDevice][OnVRMeetingMultiplayerPlayNew3DModelEvent] " + theEvent.modelData.id + " " + theEvent.modelData.objectName);
            SharedModel model = new SharedModel(this, theEvent.modelData, SharedModelState.WaitForDownload);
            // Another player's model asks before downloading, while this player's own model goes
            // straight to the download queue.
            if (!IsOwnModel(model))
            {
                model.state = SharedModelState.WaitForUserConfirmDownload;
            }
            this.sharedModels.Add(model);
        }

        private List<SharedModel> GetModelsInState(SharedModelState state)
        {
            // Concatenates both lists into a new list, so callers may change states or lists while
            // walking the result.
            return this.sharedModels.Concat(this.openingModels).Where(m => m.state == state).ToList();
        }

        private void UpdateWaitForUserConfirmDownload()
        {
            AskUserToConfirm(SharedModelState.WaitForUserConfirmDownload, SharedModelState.WaitForDownload);
        }

        private void UpdateWaitForUserConfirmLoad()
        {
            AskUserToConfirm(SharedModelState.WaitForUserConfirmLoad, SharedModelState.WaitForLoad);
        }

        /// <summary>
        /// Asks the user once about each model waiting in waitState: yes moves it on to nextState,
        /// no closes it.
        /// </summary>
        private void AskUserToConfirm(SharedModelState waitState, SharedModelState nextState)
        {
            // Models whose question is still pending are skipped, so a repeated call raises no
            // second question for them.
            foreach (SharedModel model in GetModelsInState(waitState).Where(m => !m.isAskedToConfirm))
            {
                model.isAskedToConfirm = true;
                // The boolean tells the question apart: true asks about downloading the model and
                // false asks about loading it.
                EventBus.TriggerEvent(new Ask3DModelConfirmEvent(model, waitState == SharedModelState.WaitForUserConfirmDownload, isConfirmed =>
                {
                    Debug.Log("[ModelViewingDevice][AskUserToConfirm] " + model.metadata.objectName + " " + waitState + ": " + isConfirmed);
                    // An answer that comes after the model has left waitState is dropped. That
                    // happens, for example, when the model was closed in the meantime.
                    if (model.state != waitState)
                    {
                        return;
                    }
                    // Cleared before the state change, so a model that comes back to waitState
                    // later can be asked again.
                    model.isAskedToConfirm = false;
                    if (isConfirmed)
                    {
                        model.state = nextState;
                    }
                    else
                    {
                        CloseSharedModel(model);
                    }
                }));
            }
        }

        /// <summary> Starts the downloads of waiting models, at most MaxDownloadFilesAtSameTime at once. </summary>
        private void UpdateWaitForDownload()
        {
            // For example, with a limit of 2 and one download running, there is 1 free slot and
            // one model starts. Take with zero or a negative count yields nothing.
            int freeDownloads = MaxDownloadFilesAtSameTime - GetModelsInState(SharedModelState.Downloading).Count;
            foreach (SharedModel model in GetModelsInState(SharedModelState.WaitForDownload).Take(freeDownloads))
            {
                // The state is set before the coroutine starts, so the next call already counts
                // this model as downloading.
                model.state = SharedModelState.Downloading;
                StartCoroutine(DownloadThroughHardDiskCache(model));
            }
        }

        /// <summary>
        /// Gets the model's file into the hard-disk cache (this player's models in its folder,
        /// others' in its temp folder). A cached file whose .metadata still records the same url,
        /// size and update time is used as it is; else the file is downloaded and its .metadata
        /// written.
        /// </summary>
        private IEnumerator DownloadThroughHardDiskCache(SharedModel model)
        {
            string folder = GetHardDiskCacheFolder(IsOwnModel(model));
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, GetHardDiskCacheFileName(model.metadata.url));
            // Three lines: url, size and update time. A change in any of them makes the comparison
            // below fail, and the file is fetched again.
            string metaData = model.metadata.url + "\n" + model.metadata.fileSize + "\n" + model.metadata.updateTimeStamp;
            if (File.Exists(path) && File.Exists(path + metaDataFileExtension) && File.ReadAllText(path + metaDataFileExtension) == metaData)
            {
                Debug.Log("[ModelViewingDevice][DownloadThroughHardDiskCache] cached: " + path);
            }
            else
            {
                Debug.Log("[ModelViewingDevice][DownloadThroughHardDiskCache] download: " + model.metadata.url);
                UnityWebRequest request = UnityWebRequest.Get(model.metadata.url);
                yield return request.SendWebRequest();
                // A failed request closes the model, which removes it from both lists. No file or
                // .metadata is written in that case.
                if (request.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogError("[ModelViewingDevice][DownloadThroughHardDiskCache] " + model.metadata.url + ": " + request.error);
                    CloseSharedModel(model);
                    yield break;
                }
                // Written aside and moved in, so a load reading the same cached file never sees it half written.
                File.WriteAllBytes(path + ".download", request.downloadHandler.data);
                // Overwrites the earlier copy, if one exists, in a single move.
                File.Move(path + ".download", path, true);
                // The .metadata is written after the file, so a file counts as cached only once
                // its record matches.
                File.WriteAllText(path + metaDataFileExtension, metaData);
            }
            // A model closed while downloading is not advanced. The file it fetched still stays in
            // the cache.
            if (model.state == SharedModelState.Downloading)
            {
                model.localFilePath = path;
                model.state = this.isLowMemory ? SharedModelState.WaitForUserConfirmLoad : SharedModelState.WaitForLoad;
            }
        }

        private static string GetHardDiskCacheFolder(bool isOwnModel)
        {
            string folder = Path.Combine(Application.persistentDataPath, hardDiskCacheLocalFolderName);
            // This player's models go in persistentDataPath/3DModel, and other players' models go
            // in persistentDataPath/3DModel/temp.
            return isOwnModel ? folder : Path.Combine(folder, nonOwnerModelLocalFolderName);
        }

        private static string GetHardDiskCacheFileName(string url)
        {
            using (MD5 md5 = MD5.Create())
            {
                // The name is the MD5 of the url as 32 uppercase hex digits without dashes,
                // followed by the extension of the url's path. A query string is not part of
                // AbsolutePath, so it never enters the extension. The url must be absolute, or the
                // Uri constructor throws.
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(url))).Replace("-", "") + Path.GetExtension(new Uri(url).AbsolutePath);
            }
        }

        private void DeleteOutDatedFileFromHardDiskCache()
        {
            // Called from OnDestroy. GetFiles does not recurse, so this sweep does not reach into
            // the temp subfolder.
            DeleteOutDatedFiles(GetHardDiskCacheFolder(true));
        }

        private void DeleteOutDatedTempMetaDataAndFile()
        {
            DeleteOutDatedFiles(GetHardDiskCacheFolder(false));
        }

        /// <summary> Deletes the folder's cached files written more than hardDiskCacheExpiryDay days ago, with their .metadata. </summary>
        private static void DeleteOutDatedFiles(string folder)
        {
            // A folder that was never created means nothing has been cached, so there is nothing
            // to delete.
            if (!Directory.Exists(folder))
            {
                return;
            }
            // The .metadata files are not candidates themselves. Each one is deleted together with
            // its data file.
            foreach (string path in Directory.GetFiles(folder).Where(p => Path.GetExtension(p) != metaDataFileExtension))
            {
                // For example, a file last written 8 days ago gives 8 > 7 and is deleted, while
                // one written exactly 7 days ago is kept. A cache hit does not rewrite the file,
                // so its age counts from the download, not from the last use.
                if ((DateTime.UtcNow - File.GetLastWriteTimeUtc(path)).TotalDays > hardDiskCacheExpiryDay)
                {
                    Debug.Log("[ModelViewingDevice][DeleteOutDatedFiles] " + path);
                    File.Delete(path);
                    // File.Delete does not throw when the file is missing, so a data file without
                    // a .metadata file is also handled.
                    File.Delete(path + metaDataFileExtension);
                }
            }
        }

        /// <summary>
        /// Loads the downloaded models under this device: a polygon-streaming model streams through
        /// the device's StreamController, another model loads through TriLib.
        /// </summary>
        private void UpdateWaitForLoad()
        {
            foreach (SharedModel model in GetModelsInState(SharedModelState.WaitForLoad))
            {
                // Loading is set before the load starts, so a later call does not start a second
                // load of the same model.
                model.state = SharedModelState.Loading;
                // The pooled root is made a child of this device. The loaded model is built under
                // it.
                GameObject root = this.modelPooling.Get(model.metadata.objectName, transform);
                if (model.metadata.IsPolygonStreaming)
                {
                    StreamingModel streamingModel = Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.TBDPrefabsCategory.streamModelPrefab, root.transform).GetComponent<StreamingModel>();
                    streamingModel.streamController = this.streamController;
                    // The cached path is turned into a file URI for the streaming component.
                    streamingModel.sourceUrl = new Uri(model.localFilePath).AbsoluteUri;
                    // Both callbacks carry the same root, so a failed or stale load can hand that
                    // root back to the pool.
                    streamingModel.SetLoadedCallback(() => OnModelLoaded(model, root));
                    streamingModel.SetLoadFailedCallback(e => OnModelLoadFailed(model, root, e));
                }
                else
                {
                    AssetLoaderOptions options = AssetLoader.CreateDefaultLoaderOptions();
                    options.MaterialMappers = new TriLibCore.Mappers.MaterialMapper[] { this.materialMapper };
                    // TriLib loads into root with the material mapper set just above. Success and
                    // failure lead to OnModelLoaded and OnModelLoadFailed.
                    AssetLoader.LoadModelFromFile(model.localFilePath, context => OnModelLoaded(model, root), error => OnModelLoadFailed(model, root, error.GetInnerException()), root, options);
                }
            }
        }

        private void OnModelLoaded(SharedModel model, GameObject root)
        {
            // A streamed model calls back again each time it is shown: a loaded model stays as it is.
            if (this.isDestroy || model.state == SharedModelState.Loaded)
            {
                return;
            }
            // The model left Loading while its load ran, for example because it was closed. The
            // new root is handed back and not attached to the model.
            if (model.state != SharedModelState.Loading)
            {
                this.modelPooling.Release(root);
                return;
            }
            Debug.Log("[ModelViewingDevice][OnModelLoaded] " + model.metadata.objectName);
            model.Model = root;
            model.state = SharedModelState.Loaded;
            // Applies any scale set while the model was still loading.
            model.SetInitScale(model.initScale);
            // A pooled root may already carry an estimator from an earlier model, so one is added
            // only when none is there.
            ModelMemoryUsageEstimator estimator = root.GetComponent<ModelMemoryUsageEstimator>();
            if (estimator == null)
            {
                estimator = root.AddComponent<ModelMemoryUsageEstimator>();
            }
            estimator.EstimateMemoryUsage(model.metadata.objectName, model.metadata.ownerName, model.metadata.textureAccumulatedSize, model.metadata.IsPolygonStreaming);
            // A model outside the current display group loads inactive.
            ApplyDisplayGroup(model);
            // This player's newly opened model is shared with the room only after it has loaded.
            if (this.openingModels.Contains(model))
            {
                ShareModel(model);
            }
        }

        private void OnModelLoadFailed(SharedModel model, GameObject root, Exception e)
        {
            Debug.LogError("[ModelViewingDevice][OnModelLoadFailed] " + model.metadata.objectName + ": " + e.Message);
            // After OnDestroy the model is left as it is.
            if (!this.isDestroy)
            {
                this.modelPooling.Release(root);
                CloseSharedModel(model);
            }
        }

        /// <summary> Adds this player's loaded model to the room's list, then tells the other players. </summary>
        private void ShareModel(SharedModel model)
        {
            // Outside a room the model stays loaded but remains in openingModels.
            if (!VRMeetingMultiplayerManager.instance.IsInRoom())
            {
                Debug.Log("[ModelViewingDevice][ShareModel] not in a room, the model stays local: " + model.metadata.objectName);
                return;
            }
            VRMeetingMultiplayerManager.instance.Share3DModel(model.metadata, sharedData =>
            {
                Debug.Log("[ModelViewingDevice][ShareModel] " + sharedData.objectName + " shared as " + sharedData.id);
                // The room's copy of the metadata, which carries the assigned id, replaces the
                // local one before the model moves to sharedModels.
                model.metadata = sharedData;
                this.openingModels.Remove(model);
                this.sharedModels.Add(model);
                VRMeetingMultiplayerManager.instance.SendPlay3DModelMessage(CommonComponent.NetworkTargets.OTHERS);
            });
        }

        private void ApplyDisplayGroup(SharedModel model)
        {
            if (model.Model != null)
            {
                // For example, with the current group 2 and a model in group 1, SetActive(false)
                // is applied. A model that is not loaded yet is handled in OnModelLoaded.
                model.Model.SetActive(model.metadata.displayGroup == this.currentDisplayGroup);
            }
        }

        #endregion

        #region Room events

        private void OnPlayerJoinedRoomEvent(PlayerJoinedRoomEvent theEvent)
        {
            Debug.Log("[ModelViewingDevice][OnPlayerJoinedRoomEvent]");
            // Set before CheckModelControlRightByMeetingType, whose formula requires it.
            this.selfPlayerJoinedRoom = true;
            CheckModelControlRightByMeetingType();
            VRMeetingMultiplayerManager.instance.GetCurrent3DModelState("[OnPlayerJoinedRoomEvent]", OnGetMuntiple3DModelStatesCompleteAndClearNoOwnerModel);
        }

        private void OnPlayerReJoinedRoomEvent(PlayerReJoinedRoomEvent theEvent)
        {
            Debug.Log("[ModelViewingDevice][OnPlayerReJoinedRoomEvent]");
            this.selfPlayerJoinedRoom = true;
            // Asks for the room's current models again, with the same follow-up owner search as a
            // first join.
            VRMeetingMultiplayerManager.instance.GetCurrent3DModelState("[OnPlayerReJoinedRoomEvent]", OnGetMuntiple3DModelStatesCompleteAndClearNoOwnerModel);
        }

        private void OnPlayerLeftRoomEvent(PlayerLeftRoomEvent theEvent)
        {
            Debug.Log("[ModelViewingDevice][OnPlayerLeftRoomEvent]");
            // Cleared before closing, so no removal rights remain. Every model in sharedModels is
            // then closed locally.
            this.selfPlayerJoinedRoom = false;
            CloseAllSharedModels();
        }

        private void OnOtherPlayerJoinedRoom(OtherPlayerJoinedRoomEvent theEvent)
        {
            Debug.Log("[ModelViewingDevice][OnOtherPlayerJoinedRoom] " + theEvent.userId);
            // SearchNoOwner3DModels reads this list.
            VRMeetingDataManager.instance.UsersData.OnlineUserIds.Add(theEvent.userId);
        }

        /// <summary> The models of a player who left are closed after a short wait. </summary>
        private void OnOtherPlayerLeftRoom(OtherPlayerLeftRoomEvent theEvent)
        {
            Debug.Log("[ModelViewingDevice][OnOtherPlayerLeftRoom] " + theEvent.userId);
            VRMeetingDataManager.instance.UsersData.OnlineUserIds.Remove(theEvent.userId);
            // A short delay of 0.5 seconds before models whose owner is gone are closed.
            StartToSearchNoOwner3DModels(0.5f);
        }

        private void OnVRMeetingMultiplayerAskToRefresh3DModelDataEvent(VRMeetingMultiplayerAskToRefresh3DModelDataEvent theEvent)
        {
            // No callback is passed, so this refresh is not followed by an owner search.
            VRMeetingMultiplayerManager.instance.GetCurrent3DModelState("[OnVRMeetingMultiplayerAskToRefresh3DModelDataEvent]", null);
        }

        private void OnPlay3DModel(VRMeetingMultiplayerPlay3DModelEvent theEvent)
        {
            VRMeetingMultiplayerManager.instance.GetCurrent3DModelState("[OnPlay3DModel]", null);
        }

        private void OnBeingRequestedToCloseModel(VRMeetingMultiplayerClose3DModelEvent theEvent)
        {
            SharedModel model = FindSharedModel(theEvent.modelId);
            if (model == null)
            {
                Debug.LogError("[ModelViewingDevice][OnBeingRequestedToCloseModel] sharedModel not found. modelId: " + theEvent.modelId);
                return;
            }
            // Closed locally. Unlike UnShareModel, no message is sent to the room.
            CloseSharedModel(model);
        }

        private void OnAskCloseAll3DModelsEvent(AskCloseAll3DModelsEvent theEvent)
        {
            CloseAllSharedModels();
        }

        private void OnGet3DModelDataStart(Get3DModelDataStartEvent theEvent)
        {
            this.isGettingAndCreating3DModels = true;
        }

        private void OnGet3DModelDataEnd(Get3DModelDataEndEvent theEvent)
        {
            this.isGettingAndCreating3DModels = false;
        }

        private void OnRoomDisplayGroupChanged(VRMeetingMultiplayerChangeRoomDisplayGroupEvent theEvent)
        {
            Debug.Log("[ModelViewingDevice][OnRoomDisplayGroupChanged] " + theEvent.displayGroup);
            // Every model is shown or hidden against the new group. Models still in openingModels
            // are not touched here.
            this.currentDisplayGroup = theEvent.displayGroup;
            this.sharedModels.ForEach(ApplyDisplayGroup);
        }

        private void On3DModelDisplayGroupChanged(VRMeetingMultiplayerChange3DModelDisplayGroupEvent theEvent)
        {
            SharedModel model = FindSharedModel(theEvent.modelId);
            if (model == null)
            {
                Debug.LogError("[ModelViewingDevice][On3DModelDisplayGroupChanged] sharedModel not found. modelId: " + theEvent.modelId);
                return;
            }
            // The new group is stored in the metadata and then applied to the loaded GameObject.
            model.metadata.displayGroup = theEvent.displayGroup;
            ApplyDisplayGroup(model);
        }

        private void OnVRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent(VRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent theEvent)
        {
            // Any isPermanent value other than true gives temporaryRoomType, and the removal right
            // is recomputed right after.
            this.currentRoomType = theEvent.isPermanent ? permanentRoomType : temporaryRoomType;
            CheckModelControlRightByMeetingType();
        }

        private void OnVRMeetingMultiplayerHostControlBeAssignedCoHostEvent(VRMeetingMultiplayerHostControlBeAssignedCoHostEvent theEvent)
        {
            this.isCoHost = true;
            CheckModelControlRightByMeetingType();
        }

        private void OnVRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent(VRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent theEvent)
        {
            this.isCoHost = false;
            CheckModelControlRightByMeetingType();
        }

        private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent theEvent)
        {
            if (VRMeeting.Settings.SettingsItemId.AllowPermissionRequest == theEvent.settingItemId)
            {
                // newSettingValue is cast to bool, so it has to hold a boxed bool for this
                // setting.
                this.modelControlHelper.SetAllowPermissionRequest(GetLocalPlayerID(), (bool)theEvent.newSettingValue);
            }
        }

        private void OnVRMeetingMultiplayerOtherUserSettingsAllowPermissionRequestChangeEvent(VRMeetingMultiplayerOtherUserSettingsAllowPermissionRequestChangeEvent theEvent)
        {
            this.modelControlHelper.SetAllowPermissionRequest(theEvent.userId, theEvent.isAllowPermissionRequest);
        }

        #endregion

        #region Tools

        private static void SetHandFlag(CommonComponent.Hand hand, bool value, ref bool isLeft, ref bool isRight)
        {
            // Hand values other than LEFT and RIGHT change neither flag.
            if (CommonComponent.Hand.LEFT == hand)
            {
                isLeft = value;
            }
            else if (CommonComponent.Hand.RIGHT == hand)
            {
                isRight = value;
            }
        }

        private void OnSyncMenuIsOpenedEvent(PDSSyncMenuIsOpenedEvent theEvent)
        {
            this.isSyncMenuEnabled = true;
        }

        private void OnSyncMenuIsClosedEvent(PDSSyncMenuIsClosedEvent theEvent)
        {
            this.isSyncMenuEnabled = false;
        }

        private void OnDraw3DDeviceEnabledOrDisabled(PDSDraw3DDeviceEnableEvent theEvent)
        {
            // isEnable sets or clears the pen of the named hand.
            SetHandFlag(theEvent.handId, theEvent.isEnable, ref this.isLeftDrawingPenEnabled, ref this.isRightDrawingPenEnabled);
        }

        private void OnCreateSelfLaserPenEvent(CreateSelfLaserPenEvent theEvent)
        {
            // Creating a laser pen always sets the flag for the hand it names.
            SetHandFlag(theEvent.handId, true, ref this.isLeftLaserPenEnabled, ref this.isRightLaserPenEnabled);
        }

        private void OnDestroySelfLaserPenEvent(DestroySelfLaserPenEvent theEvent)
        {
            // Destroying a laser pen clears the flag for that hand only, so the other hand's pen
            // stays on.
            SetHandFlag(theEvent.handId, false, ref this.isLeftLaserPenEnabled, ref this.isRightLaserPenEnabled);
        }

        private void OnEmojiEnabled(EnableSelfEmojiEvent theEvent)
        {
            SetHandFlag(theEvent.handId, theEvent.isEnable, ref this.isLeftEmojiEnabled, ref this.isRightEmojiEnabled);
        }

        private void OnCreateAnnotationToolEvent(PDSCreateAnnotationToolEvent theEvent)
        {
            // isCreate false clears the hand's sticky-note flag.
            SetHandFlag(theEvent.handId, theEvent.isCreate, ref this.isLeftStickyNoteEnabled, ref this.isRightStickyNoteEnabled);
        }

        private void OnCreateScreenCaptureTool(CreateScreenCaptureToolEvent theEvent)
        {
            // Creating a screen-capture tool sets the flag for the named hand, and
            // DestroyScreenCaptureToolEvent clears it.
            SetHandFlag(theEvent.handId, true, ref this.isLeftScreenCapturerEnabled, ref this.isRightScreenCapturerEnabled);
        }

        private void OnDestroyScreenCaptureTool(DestroyScreenCaptureToolEvent theEvent)
        {
            SetHandFlag(theEvent.handId, false, ref this.isLeftScreenCapturerEnabled, ref this.isRightScreenCapturerEnabled);
        }

        #endregion
    }
}
