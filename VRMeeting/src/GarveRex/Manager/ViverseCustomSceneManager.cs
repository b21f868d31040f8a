/*
 * Turns placeholder objects from a custom scene, announced as Add... events on the EventBus, into
 * working scene features. Each handler either attaches and configures components on the event's
 * GameObject, or instantiates a Resources or prefab-manager template in its place and often
 * destroys the placeholder afterwards. Handlers are subscribed only while this component is
 * enabled, so events raised while it is disabled are not handled. Per-instance counters give
 * portal, deep-link and transfer buttons sequential indices and cap big screens. A flag carries a
 * Gaussian splat platform failure forward until the local avatar exists. Area triggers, interact
 * buttons and timeline events all build their reaction components through SetInteractReaction and
 * the parent-scoped lookup below it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using GaussianSplatting.Runtime;
using GarveRex.Events;
using GarveRex.Models;
using GarveRex.Scripts;
using VRMeeting;
using VRMeeting.Teleport;
using VRMeeting.Menu;
using VRMeeting.Table;
using VRMeeting.Table.FixedChair;
using VRMeeting.Interact;
using VRMeeting.Viverse.CustomScene;
using VRMeeting.Viverse.Portal;
using VRMeeting.Assistant;
using VRMeeting.AI;
using VRMeeting.RoomSubregion;
using VRMeeting.Viverse.Bulletin;
using VRMeeting.PDSBigScreen;
using VRMeeting.Data;
using VRMeeting.Minimap;
using VRMeeting.Events.AvatarEvents;
using CommonComponent;
using VRMeeting.NoneVR.UICanvas;
using VRMeeting.Events.UI;

namespace GarveRex.Manager
{
    public class ViverseCustomSceneManager : ManagerComponent<ViverseCustomSceneManager>
    {
        /// <summary>
        /// Counts big screens whose prefab had a PDSBigScreenController; OnAddBigScreen refuses new
        /// screens once it reaches 3. Nothing in this class lowers or resets it, so the cap holds
        /// for this component's whole lifetime, across every scene it handles.
        /// </summary>
        private int bigScreenCount = 0;
        /// <summary>
        /// Next index handed to a portal button, starting at 0. It is only taken and incremented
        /// after the portal prefab has passed every component check, so configured portals get 0,
        /// 1, 2 without gaps.
        /// </summary>
        private int portalBtnCount = 0;
        /// <summary>
        /// Next deep-link index, starting at 0. It is taken and incremented before the prefab is
        /// loaded, so an event whose prefab or components fail still uses up an index.
        /// </summary>
        private int deeplinkBtnCount = 0;
        /// <summary>
        /// Next transfer index, starting at 0. It is written into the transfer data before Setup
        /// and advanced afterwards, so three transfer buttons handled in order hold 0, 1 and 2.
        /// </summary>
        private int transferBtnCount = 0;

        /// <summary>
        /// Set when a Gaussian splat model is dropped because the platform is not Windows.
        /// OnAvatarCreateEvent reports it once and clears it, so several dropped models still cause
        /// one report.
        /// </summary>
        private bool showGsNotSupportedLater = false;

        #region Mono
        /// <summary>
        /// Every StartListeningEvent here has a matching StopListeningEvent in OnDisable with the
        /// same handler. A new event type needs both lines, or its handler would keep running on a
        /// disabled or destroyed component.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<AddTeleportArea>(OnAddTeleportArea);
            EventBus.StartListeningEvent<AddNonTeleportArea>(OnAddNonTeleportArea);
            EventBus.StartListeningEvent<AddSpawLocation>(OnAddSpawLocation);
            EventBus.StartListeningEvent<AddBigScreen>(OnAddBigScreen);
            EventBus.StartListeningEvent<AddSeat>(OnAddSeat);
            EventBus.StartListeningEvent<AddChairStyle>(OnAddChairStyle);
            
            EventBus.StartListeningEvent<AddSubRegion>(OnAddSubRegion);
            EventBus.StartListeningEvent<AddRoomSoundSetting>(OnAddRoomSoundSetting);

            EventBus.StartListeningEvent<AddPortalButton>(OnAddPortalButton);
            EventBus.StartListeningEvent<AddDeepLinkButton>(OnAddDeepLinkButton);
            EventBus.StartListeningEvent<AddTransferButton>(OnAddTransferButton);
            EventBus.StartListeningEvent<AddBulletin>(OnAddBulletin);
            EventBus.StartListeningEvent<AddDecoWall>(OnAddDecoWall);

            EventBus.StartListeningEvent<AddTimeLineEvent>(OnAddTimeLineEvent);
            EventBus.StartListeningEvent<AddAreaTrigger>(OnAddAreaTrigger);
            EventBus.StartListeningEvent<AddInteractButton>(OnAddInteractButton);

            EventBus.StartListeningEvent<AddPolygonStreamModel>(OnAddPolygonStreamModel);
            EventBus.StartListeningEvent<AddMiniMapFloor>(OnAddMiniMapFloor);
            EventBus.StartListeningEvent<AddAssistantNpcSetting>(OnAddAssistantNpcSetting);

            EventBus.StartListeningEvent<AddGaussianSplatModel>(OnAddGaussianSplatModel);
            // This subscription exists only to deliver the deferred Gaussian splat report once an
            // avatar exists.
            EventBus.StartListeningEvent<CreateAvatarEvent>(OnAvatarCreateEvent);
        }

        /// <summary>
        /// Mirrors OnEnable one for one, so re-enabling the component does not leave duplicate
        /// subscriptions behind.
        /// </summary>
        private void OnDisable()
        {
            EventBus.StopListeningEvent<AddTeleportArea>(OnAddTeleportArea);
            EventBus.StopListeningEvent<AddNonTeleportArea>(OnAddNonTeleportArea);
            EventBus.StopListeningEvent<AddSpawLocation>(OnAddSpawLocation);
            EventBus.StopListeningEvent<AddBigScreen>(OnAddBigScreen);
            EventBus.StopListeningEvent<AddSeat>(OnAddSeat);
            EventBus.StopListeningEvent<AddChairStyle>(OnAddChairStyle);

            EventBus.StopListeningEvent<AddSubRegion>(OnAddSubRegion);
            EventBus.StopListeningEvent<AddRoomSoundSetting>(OnAddRoomSoundSetting);

            EventBus.StopListeningEvent<AddPortalButton>(OnAddPortalButton);
            EventBus.StopListeningEvent<AddDeepLinkButton>(OnAddDeepLinkButton);
            EventBus.StopListeningEvent<AddTransferButton>(OnAddTransferButton);
            EventBus.StopListeningEvent<AddBulletin>(OnAddBulletin);
            EventBus.StopListeningEvent<AddDecoWall>(OnAddDecoWall);

            EventBus.StopListeningEvent<AddTimeLineEvent>(OnAddTimeLineEvent);
            EventBus.StopListeningEvent<AddAreaTrigger>(OnAddAreaTrigger);
            EventBus.StopListeningEvent<AddInteractButton>(OnAddInteractButton);

            EventBus.StopListeningEvent<AddPolygonStreamModel>(OnAddPolygonStreamModel);
            EventBus.StopListeningEvent<AddMiniMapFloor>(OnAddMiniMapFloor);
            EventBus.StopListeningEvent<AddAssistantNpcSetting>(OnAddAssistantNpcSetting);

            EventBus.StopListeningEvent<AddGaussianSplatModel>(OnAddGaussianSplatModel);
            EventBus.StopListeningEvent<CreateAvatarEvent>(OnAvatarCreateEvent);
        }

        /// <summary>
        /// Delivers the deferred Gaussian splat report once a local avatar is created outside the
        /// lobby scene. Remote avatars, null events and the lobby all return before the flag is
        /// read, so the flag survives them. A later local avatar in another scene then still gets
        /// the report.
        /// </summary>
        private void OnAvatarCreateEvent(CreateAvatarEvent eventArg)
        {
            if(eventArg == null || eventArg.avatar == null)
            {
                return;
            }

            // Only the local user's avatar triggers the report. Remote avatars joining would
            // otherwise raise it on every client.
            if(!eventArg.isLocal)
            {
                return;
            }
            
            string sceneName = SceneManager.GetActiveScene().name;
            // The scene is matched by its exact name, so any other scene name lets the check
            // through.
            if(sceneName == "TalratixLobby")
            {
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAvatarCreateEvent)}](): Current Scene is {sceneName}, so return.");
                return;
            }
            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAvatarCreateEvent)}](): Current Scene Name: {sceneName}.");

            // The error event carries only a string key. Clearing the flag afterwards makes the
            // report fire once per set of dropped models rather than once per avatar creation.
            if(showGsNotSupportedLater)
            {
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAvatarCreateEvent)}]: Not Show Load Error Dialog");
                EventBus.TriggerEvent(new FileRequestErrorEvent("STRING_GaussianSplatModelNotSupported"));
                showGsNotSupportedLater = false;
            }
        }
        #endregion

        #region Add Teleport
        /// <summary>
        /// Marks the placeholder as a valid teleport target by adding a TeleportableObject tagged
        /// Valid. AddComponent adds a new component on each call, so a second event for the same
        /// object gives it a second TeleportableObject.
        /// </summary>
        private void OnAddTeleportArea(AddTeleportArea theEvent)
        {
            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddTeleportArea)}]");
            GameObject go = theEvent.theGameobject;
            if (go == null)
            {
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddTeleportArea)}]: go: null");
                return;
            }

            TeleportableObject tpObj = go.AddComponent<TeleportableObject>();
            if (null != tpObj)
            {
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddTeleportArea)}]: Add teleportable component");
                tpObj.CurrentTeleportingTag = TeleportingTag.Valid;
                // GetMask returns 0 when no layer named "Teleport" exists. In that case the object
                // keeps its own layer, and only the component and tag are applied.
                var mask = LayerMask.GetMask(new string[] { "Teleport" });
                if (mask > 0)
                {
                    go.layer = LayerMask.NameToLayer("Teleport");
                }
            }
        }
        #endregion

        #region Add NonTeleport
        /// <summary>
        /// Same steps as OnAddTeleportArea, but the tag is Invalid. The object is still moved to
        /// the Teleport layer when that layer exists; only the tag tells the two kinds of area
        /// apart.
        /// </summary>
        private void OnAddNonTeleportArea(AddNonTeleportArea theEvent)
        {
            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddNonTeleportArea)}]");
            GameObject go = theEvent.theGameobject;
            if (go == null)
            {
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddNonTeleportArea)}]: go: null");
                return;
            }

            TeleportableObject tpObj = go.AddComponent<TeleportableObject>();
            if (null != tpObj)
            {
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddNonTeleportArea)}]: Add non teleportable component");
                tpObj.CurrentTeleportingTag = TeleportingTag.Invalid;
                var mask = LayerMask.GetMask(new string[] { "Teleport" });
                if (mask > 0)
                {
                    go.layer = LayerMask.NameToLayer("Teleport");
                }
            }
        }
        #endregion

        #region Add SpawLocation
        /// <summary>
        /// Adds one VRMeetingAvatarSpawnLocations to the placeholder. It then adds one
        /// VRMeetingAvatarSpawnInfo for each listed entry whose go is set. Every info component
        /// lives on the placeholder itself, not on the entry objects, and a null list leaves the
        /// locations component with no infos.
        /// </summary>
        private void OnAddSpawLocation(AddSpawLocation theEvent)
        {
            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddSpawLocation)}]");
            GameObject go = theEvent.theGameobject;
            if (go == null)
            {
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddSpawLocation)}]: go: null");
                return;
            }

            go.AddComponent<VRMeeting.VRMeetingAvatarSpawnLocations>();

            if (theEvent.listSpawInfo != null)
            {
                // Each entry's world position and rotation are copied once, at event time. Moving
                // the entry objects later does not change the stored spawn poses.
                foreach (var item in theEvent.listSpawInfo)
                {
                    if (null != item.go)
                    {
                        Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddSpawLocation)}]: spawInfo: {item.go.name}");
                        VRMeeting.VRMeetingAvatarSpawnInfo theSpawnInfo = go.AddComponent<VRMeeting.VRMeetingAvatarSpawnInfo>();
                        if (null != theSpawnInfo)
                        {
                            Debug.Log($"[SpawnLocation]:[AddSpawInfoComponent]: {go.name}");
                            theSpawnInfo.avatarSpawnPosition = item.go.transform.position;
                            theSpawnInfo.avatarSpawnRotation = item.go.transform.rotation;
                            // Negative radii are clamped to zero before storing, so -2 becomes 0
                            // while 1.5 stays 1.5.
                            var theRadius = item.radius;
                            if (theRadius < 0)
                            {
                                theRadius = 0;
                            }
                            theSpawnInfo.avatarSpawnRadius = theRadius;
                        }
                    }
                }
            }
        }
        #endregion

        #region Add BigScreen
        /// <summary>
        /// Replaces the placeholder with an instance of the BigScreen root from Resources, at most
        /// three times per component. Once the cap is reached the handler returns before touching
        /// the placeholder, so a fourth placeholder stays in the scene exactly as authored.
        /// </summary>
        private void OnAddBigScreen(AddBigScreen theEvent)
        {
            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddBigScreen)}]");
            if (bigScreenCount >= 3)
            {
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddBigScreen)}]: max limit");
                return;
            }

            GameObject go = theEvent.theGameobject;
            if (go == null)
            {
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddBigScreen)}]: go: null");
                return;
            }

            // Loaded from a Resources path on each event; a missing resource logs and leaves the
            // placeholder in place.
            UnityEngine.Object theObj = Resources.Load("BigScreen/BigScreenRoot");
            if (null == theObj)
            {
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddBigScreen)}]: tempBigScreenObj: null");
                return;
            }

            // The instance is swapped in only when Instantiate yields a GameObject. A null result
            // leaves the placeholder in the scene.
            GameObject theGameObj = GameObject.Instantiate(theObj) as GameObject;
            if (null != theGameObj)
            {
                PDSBigScreenController pdsBigScreenController = theGameObj.GetComponent<PDSBigScreenController>();
                if (null != pdsBigScreenController)
                {
                    // The screen index comes from the event, cast to int, not from bigScreenCount.
                    // Two placeholders with the same screenIndex therefore get the same index.
                    pdsBigScreenController.SetScreenIndex((int)theEvent.screenIndex);
                    Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddBigScreen)}]: index : {theEvent.screenIndex}");
                    bigScreenCount++;
                }

                // The instance takes the placeholder's parent and then its local scale, position
                // and rotation, so it sits exactly where the placeholder was in parent space. The
                // counter only rises when the controller was found, but this swap and the destroy
                // happen either way.
                theGameObj.transform.SetParent(theEvent.theGameobject.transform.parent);
                theGameObj.transform.localScale = theEvent.theGameobject.transform.localScale;
                theGameObj.transform.localPosition = theEvent.theGameobject.transform.localPosition;
                theGameObj.transform.localRotation = theEvent.theGameobject.transform.localRotation;
                GameObject.Destroy(theEvent.theGameobject);
            }
        }
        #endregion

        #region Add Seat
        /// <summary>
        /// Turns the placeholder into a custom-shaped Table and builds one seat target per usable
        /// listSeat entry. Null entries, entries without a seatObj, and template instances lacking
        /// TeleportableSeat are logged and skipped. The table still gets seats assigned and set up,
        /// possibly with an empty array.
        /// </summary>
        private void OnAddSeat(AddSeat theEvent)
        {
            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddSeat)}]");
            GameObject go = theEvent.theGameobject;
            if (go == null)
            {
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddSeat)}]: go: null");
                return;
            }

            Table table = go.AddComponent<Table>();
            if (null != table)
            {
                // Runs right after the Table is added, before any seats are assigned to it.
                table.ForceSetShapeAndSizeToCustom();
                List<TeleportableSeat> listSeat = new List<TeleportableSeat>();

                // A null or empty list skips the template load entirely, and the table is given an
                // empty seat array.
                if (theEvent.listSeat != null && theEvent.listSeat.Count > 0)
                {
                    // The template is loaded once per event and reused for every seat in the loop.
                    var seatTemplate = Resources.Load("Table/SeatTarget") as GameObject;
                    if (seatTemplate != null)
                    {
                        for (int i = 0; i < theEvent.listSeat.Count; i++)
                        {
                            if (theEvent.listSeat[i] == null)
                            {
                                Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddSeat)}]: theEvent.listSeat[n]: null");
                                continue;
                            }

                            if (theEvent.listSeat[i].seatObj == null)
                            {
                                Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddSeat)}]: theEvent.listSeat[n].seatObj: null");
                                continue;
                            }

                            // The authored seat object gets a ChairHelper carrying the same index
                            // as the seat target created below, linking the two by that index.
                            var chair = theEvent.listSeat[i].seatObj.AddComponent<ChairHelper>();
                            chair.SeatIndex = (int)theEvent.listSeat[i].index;

                            // The target becomes a child of the table and takes the authored
                            // seat's world position. Its local scale is fixed at 0.1 and its local
                            // rotation reset, so the authored seat's scale and rotation do not
                            // carry over.
                            var seatObj = GameObject.Instantiate(seatTemplate, table.transform);
                            seatObj.transform.position = theEvent.listSeat[i].seatObj.transform.position;
                            seatObj.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                            seatObj.transform.localRotation = Quaternion.identity;

                            // A target without TeleportableSeat is skipped, but its instance stays
                            // under the table, and the authored seat keeps the ChairHelper added
                            // above.
                            var teleportableSeat = seatObj.GetComponent<TeleportableSeat>();
                            if (teleportableSeat == null)
                            {
                                Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddSeat)}]: teleportableSeat: null");
                                continue;
                            }

                            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddSeat)}]: Add Seat");
                            teleportableSeat.SeatIndex = (int)theEvent.listSeat[i].index;
                            teleportableSeat.CurrentTeleportingTag = TeleportingTag.Valid;
                            listSeat.Add(teleportableSeat);
                        }
                    }
                }

                // Seats are assigned before SetupSeats is called. The array keeps listSeat order
                // minus skipped entries: entries with index 4, null, then 7 give targets with
                // indices 4 and 7.
                table.AssignSeats(listSeat.ToArray());
                table.SetupSeats();

                // Added after the seats are set up, and added again on every AddSeat event.
                table.gameObject.AddComponent<AlwaysOnTableHandler>();
            }
        }
        #endregion

        #region Add ChairStyle
        /// <summary>
        /// Builds the chair style list for the scene. The first entry is "DefaultRegion" with
        /// defaultChairStyle, followed by one entry per listChairStyle item whose subRegion carries
        /// an ISubregion, keyed by that subregion's id. A default plus two items, one of which has
        /// a null subRegion, yields two entries.
        /// </summary>
        private void OnAddChairStyle(AddChairStyle theEvent)
        {
            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddChairStyle)}]");

            GameObject go = theEvent.theGameobject;
            if (go == null)
            {
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddChairStyle)}]: go: null");
                return;
            }

            // One AvatarChairStyleDevice serves all events. FindObjectOfType only finds active
            // objects, and when none is found a new one is created under the placeholder's parent.
            var device = GameObject.FindObjectOfType<AvatarChairStyleDevice>();
            if (null == device)
            {
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddChairStyle)}]: Create Chair Style Device");
                // Setting transform.parent through the initializer keeps the new object's world
                // pose, which is at the origin.
                device = new GameObject("ChairStyleDevice")
                {
                    transform =
                    {
                        parent = theEvent.theGameobject.transform.parent,
                    }
                }.AddComponent<AvatarChairStyleDevice>();
            }

            if (null != device)
            {
                CustomSceneAvatarChairStyleData defaultChairStyleData = new CustomSceneAvatarChairStyleData();
                defaultChairStyleData.regionId = "DefaultRegion";
                // chairId stores the enum's name as text, the same form used for the per-region
                // entries below.
                defaultChairStyleData.chairId = theEvent.defaultChairStyle.ToString();

                List<CustomSceneAvatarChairStyleData> listChairStyleData = new List<CustomSceneAvatarChairStyleData>();
                listChairStyleData.Add(defaultChairStyleData);
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddChairStyle)}]: Default Chair Style: {theEvent.defaultChairStyle}");

                if (theEvent.listChairStyle != null)
                {
                    for (int i = 0; i < theEvent.listChairStyle.Count; i++)
                    {
                        if (theEvent.listChairStyle[i] != null)
                        {
                            if (theEvent.listChairStyle[i].subRegion == null)
                            {
                                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddChairStyle)}]: theEvent.listChairStyle[i].subRegion: null");
                                continue;
                            }

                            // Subregion objects without an ISubregion component are logged and
                            // left out of the list.
                            ISubregion subRegionInfo = theEvent.listChairStyle[i].subRegion.GetComponent<ISubregion>();
                            if (subRegionInfo != null)
                            {
                                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddChairStyle)}]: Add Chair Style: {subRegionInfo.SubregionId} {theEvent.listChairStyle[i].chairStyleType}");
                                CustomSceneAvatarChairStyleData newChairStyleData = new CustomSceneAvatarChairStyleData();
                                newChairStyleData.regionId = subRegionInfo.SubregionId;
                                newChairStyleData.chairId = theEvent.listChairStyle[i].chairStyleType.ToString();
                                listChairStyleData.Add(newChairStyleData);
                            }
                            else
                            {
                                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddChairStyle)}]: subRegionInfo: null");
                            }
                            
                        }
                    }
                }
                else
                {
                    Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddChairStyle)}]: theEvent.listChairStyle is null");
                }

                // The default entry is always first in the array handed to the device, even when
                // listChairStyle is null.
                device.AddChairStyle(listChairStyleData.ToArray());
            }
        }
        #endregion

        #region Add SubRegion
        /// <summary>
        /// Ensures a SubregionDevice exists somewhere in the scene. If an active one is found, the
        /// event does nothing; otherwise the device goes on this placeholder, and no other event
        /// data is read.
        /// </summary>
        private void OnAddSubRegion(AddSubRegion theEvent)
        {
            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddSubRegion)}]");
            GameObject go = theEvent.theGameobject;
            if (go == null)
            {
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddSubRegion)}]: go: null");
                return;
            }

            var device = GameObject.FindObjectOfType<SubregionDevice>();
            if (null == device)
            {
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddSubRegion)}]: Add Sub Region Device");
                go.AddComponent<SubregionDevice>();
            }
        }
        #endregion

        #region Add Room Sound Setting
        /// <summary>
        /// Collects subregion-id and AudioSource pairs and hands them, with the default audio, to a
        /// RoomSoundSettingDevice. A device already in the scene is reused; otherwise one is added
        /// to the placeholder.
        /// </summary>
        private void OnAddRoomSoundSetting(AddRoomSoundSetting theEvent)
        {
            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[AddRoomSoundSetting]");
            GameObject go = theEvent.theGameobject;
            if (go == null)
            {
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[AddRoomSoundSetting]: go: null");
                return;
            }

            var device = GameObject.FindObjectOfType<RoomSoundSettingDevice>();
            if (null == device)
            {
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[AddRoomSoundSetting]: Create RoomSoundSetting Device");
                device = go.AddComponent<RoomSoundSettingDevice>();
            }

            if (null != device)
            {
                List<KeyValuePair<string, AudioSource>> listAudioSourceSetting = new List<KeyValuePair<string, AudioSource>>();
                foreach (var item in theEvent.listAudioRegionSetting)
                {
                    // Entries without an AudioSource or a subregion are skipped, so those regions
                    // fall back to the default audio.
                    if (null != item.voiceAudioSourceSetting && null != item.subRegion)
                    {
                        // Subregions whose object lacks an ISubregion are dropped without a log,
                        // unlike in OnAddChairStyle.
                        ISubregion subRegionInfo = item.subRegion.GetComponent<ISubregion>();
                        if (subRegionInfo != null)
                        {
                            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[AddRoomSoundSetting]: {subRegionInfo.SubregionId}");
                            listAudioSourceSetting.Add(new KeyValuePair<string, AudioSource>(subRegionInfo.SubregionId, item.voiceAudioSourceSetting));
                        }
                    }
                }

                // The list keeps event order and is passed as built. Repeated subregion ids are
                // not merged here.
                device.SetCustomSceneDataByVisualScripting(theEvent.theDefaultAudio, listAudioSourceSetting);
            }
        }
        #endregion

        #region Add Portal Button
        /// <summary>
        /// Instantiates the portal switcher prefab and gives it the placeholder's parent and local
        /// pose. It then wires the authored visuals into the switcher's two UI helpers: the normal
        /// set to the normal button, and the "opened" set to the pressed button. The placeholder is
        /// kept, and its transform is passed to both helpers and to the deep-link setup.
        /// </summary>
        private void OnAddPortalButton(AddPortalButton theEvent)
        {
            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddPortalButton)}]");

            if (theEvent.theGameobject == null)
            {
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddPortalButton)}]: go: null");
                return;
            }

            UnityEngine.Object portalPrefab = Resources.Load("CustomScenePrefabs/CustomSceneOpenPortalSwitcherObj");
            if(null == portalPrefab)
            {
                Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddPortalButton)}]: portalPrefab is null");
                return;
            }
            GameObject portalObj = GameObject.Instantiate(portalPrefab) as GameObject;
            if(null == portalObj)
            {
                Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddPortalButton)}]: portalObj is null");
                return;
            }
            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddPortalButton)}]: setup portalObj");
            portalObj.transform.SetParent(theEvent.theGameobject.transform.parent);
            portalObj.transform.localScale = theEvent.theGameobject.transform.localScale;
            portalObj.transform.localPosition = theEvent.theGameobject.transform.localPosition;
            portalObj.transform.localRotation = theEvent.theGameobject.transform.localRotation;

            // The prefab must carry the poster helper and the switcher on its root. The switcher's
            // normal and pressed buttons must each carry a ViverseCustomSceneOpenPortalUiHelper.
            ViverseDeeplinkPosterUiHelper deeplinkPosterUiHelper = portalObj.GetComponent<ViverseDeeplinkPosterUiHelper>();
            if(null == deeplinkPosterUiHelper)
            {
                Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddPortalButton)}]: deeplinkPosterUiHelper is null");
                return;
            }
            var portalBtn = portalObj.GetComponent<ViverseOpenSuperAppPortalBtnSwitcher>();
            if(null == portalBtn)
            {
                Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddPortalButton)}]: portalBtn is null");
                return;
            }
            var portalBtnNormalUiHelper = portalBtn.normalBtn.gameObject.GetComponent<ViverseCustomSceneOpenPortalUiHelper>();
            var portalBtnPressedUiHelper = portalBtn.pressedBtn.gameObject.GetComponent<ViverseCustomSceneOpenPortalUiHelper>();
            if (null == portalBtnNormalUiHelper || null == portalBtnPressedUiHelper)
            {
                Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddPortalButton)}]: PortalUiHelper is null");
                return;
            }
            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddPortalButton)}]: Setup Button");

            // Only the normal-state helper receives an index. It is taken after all checks have
            // passed, so indices stay contiguous among configured portals.
            portalBtnNormalUiHelper.SetIndex(portalBtnCount);
            portalBtnCount++;

            // Start state is the normal visual shown and the hover and pressed visuals hidden;
            // null visuals are skipped. The same three-step reset appears in each button handler
            // below.
            if (theEvent.normalButton != null)
            {
                theEvent.normalButton.SetActive(true);
            }
            if (theEvent.hoverButton != null)
            {
                theEvent.hoverButton.SetActive(false);
            }
            if (theEvent.pressedButton != null)
            {
                theEvent.pressedButton.SetActive(false);
            }

            portalBtnNormalUiHelper.SetupInteractBtn(theEvent.normalButton, theEvent.hoverButton, theEvent.pressedButton, theEvent.theGameobject.transform);
            // The pressed helper gets the "opened" visual set, so the switcher can show a separate
            // look once the portal is open.
            portalBtnPressedUiHelper.SetupInteractBtn(theEvent.openedNormalButton, theEvent.openedHoverButton, theEvent.openedPressedButton, theEvent.theGameobject.transform);

            portalBtnNormalUiHelper.DelayTime = theEvent.delayTime;

            // The destination defaults to the placeholder's world position and Euler angles. When
            // portalObject is set, its pose is used instead, and the object is hidden so it acts
            // only as a marker.
            Vector3 targetPosition = theEvent.theGameobject.transform.position;
            Vector3 targetEulerAngles = theEvent.theGameobject.transform.eulerAngles;
            if (theEvent.portalObject == null)
            {
                Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddPortalButton)}]: theEvent.portalObject is null");
            }
            else
            {
                targetPosition = theEvent.portalObject.transform.position;
                targetEulerAngles = theEvent.portalObject.transform.eulerAngles;
                theEvent.portalObject.SetActive(false);
            }

            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddPortalButton)}]: portal link tag: {theEvent.portalLinkTag}");
            
            deeplinkPosterUiHelper.SetCustomSceneDeepLink(portalBtnNormalUiHelper, portalBtnPressedUiHelper,
                targetPosition, targetEulerAngles, theEvent.portalLinkTag, null, null, theEvent.theGameobject.transform);
        }
        #endregion

        #region Add DeepLink Button
        /// <summary>
        /// Builds a direct-link button. The link data gets the next deep-link index and either an
        /// intent package or a URI. The Resources prefab is then placed on the placeholder's
        /// collider by SetupButtonCollider, given the authored visuals, and finally receives the
        /// delay and link data.
        /// </summary>
        private void OnAddDeepLinkButton(AddDeepLinkButton theEvent)
        {
            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddDeepLinkButton)}]");

            if (theEvent.theGameobject == null)
            {
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddDeepLinkButton)}]: go: null");
                return;
            }

            CustomSceneDirectLinkData directLinkData = new CustomSceneDirectLinkData();
            directLinkData.index = deeplinkBtnCount;
            deeplinkBtnCount++;
            // packageName takes precedence over url: with both set, only intentPackage is filled.
            // With both empty, the data carries only its index.
            if (!string.IsNullOrEmpty(theEvent.packageName))
            {
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddDeepLinkButton)}]: packageName: {theEvent.packageName}");
                directLinkData.intentPackage = theEvent.packageName;
            }
            else if (!string.IsNullOrEmpty(theEvent.url))
            {
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddDeepLinkButton)}]: url: {theEvent.url}");
                directLinkData.Uri = theEvent.url;
            }

            UnityEngine.Object btnTemp = Resources.Load("CustomScenePrefabs/CustomSceneDirectLinkObj");
            if (null == btnTemp)
            {
                Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddDeepLinkButton)}]: linkTemplate is null");
                return;
            }
            GameObject linkBtn = GameObject.Instantiate(btnTemp) as GameObject;
            if(null == linkBtn)
            {
                Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddDeepLinkButton)}]: linkBtn is null");
                return;
            }

            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddDeepLinkButton)}]: Setup Button Collider");

            // Runs before the helper lookups, so a return further down still leaves the button
            // parented and the collider swapped.
            SetupButtonCollider(linkBtn, theEvent.theGameobject, theEvent.btnCollider);

            ViverseCustomSceneInteractButtonUiHelper btnUiHelper = linkBtn.GetComponent<ViverseCustomSceneInteractButtonUiHelper>();
            if (null == btnUiHelper)
            {
                Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddDeepLinkButton)}]: btnUiHelper is null");
                return;
            }
            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddDeepLinkButton)}]: Setup Button Hover");


            if (theEvent.normalButton != null)
            {
                theEvent.normalButton.SetActive(true);
            }
            if (theEvent.hoverButton != null)
            {
                theEvent.hoverButton.SetActive(false);
            }
            if (theEvent.pressedButton != null)
            {
                theEvent.pressedButton.SetActive(false);
            }

            btnUiHelper.SetupInteractBtn(theEvent.normalButton, theEvent.hoverButton, theEvent.pressedButton);
            
            // The link data goes to a different helper on the same prefab than the visual states.
            ViverseOpenSuperAppPortalUiHelper portalUiHelper = linkBtn.GetComponent<ViverseOpenSuperAppPortalUiHelper>();
            if (null == portalUiHelper)
            {
                Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddDeepLinkButton)}]: portalUiHelper is null");
                return;
            }

            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddDeepLinkButton)}]: Setup Link Data");
            
            // The delay is set on the helper before the link data is handed over.
            portalUiHelper.DelayTime = theEvent.delayTime;
            portalUiHelper.SetupCustomSceneDirectLinkData(directLinkData);
        }

        /// <summary>
        /// Parents btnObj under the given collider's object, or under sourObj when no collider is
        /// given, with an identity local pose, then clones the box. With zero offset, unit scale
        /// and no rotation under that transform, the copied size and center describe the same box
        /// in world space. The source collider is disabled so only the clone receives hits.
        /// </summary>
        private void SetupButtonCollider(GameObject btnObj, GameObject sourObj, BoxCollider sourCollider)
        {
            if(sourCollider != null)
            {
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(SetupButtonCollider)}]");
                btnObj.transform.SetParent(sourCollider.transform);
                btnObj.transform.localPosition = Vector3.zero;
                btnObj.transform.localScale = Vector3.one;
                btnObj.transform.localRotation = Quaternion.identity;

                var newBoxCollider = btnObj.AddComponent<BoxCollider>();
                newBoxCollider.size = sourCollider.size;
                newBoxCollider.center = sourCollider.center;
                sourCollider.enabled = false;
                newBoxCollider.enabled = true;
            }
            else
            {
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(SetupButtonCollider)}]: theEvent.btnCollider is null");
                btnObj.transform.SetParent(sourObj.transform);
                btnObj.transform.localPosition = Vector3.zero;
                btnObj.transform.localScale = Vector3.one;
                btnObj.transform.localRotation = Quaternion.identity;

                // The fallback only looks for a BoxCollider on sourObj itself, not on its
                // children. Without one, the button gets no collider here.
                BoxCollider collider = sourObj.GetComponent<BoxCollider>();
                if(collider != null)
                {
                    var newBoxCollider = btnObj.AddComponent<BoxCollider>();
                    newBoxCollider.size = collider.size;
                    newBoxCollider.center = collider.center;
                    collider.enabled = false;
                    newBoxCollider.enabled = true;
                }
            }
        }
        #endregion

        #region Add Transfer Button
        /// <summary>
        /// Requires a destinationObject and flattens its world position and Euler rotation at event
        /// time into the six float fields of CustomSceneTransferData. Moving the destination later
        /// does not change the stored values.
        /// </summary>
        private void OnAddTransferButton(AddTransferButton theEvent)
        {
            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddTransferButton)}]");
            if (theEvent.theGameobject == null)
            {
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddTransferButton)}]: go: null");
                return;
            }

            if(null == theEvent.destinationObject)
            {
                Debug.LogError($"[{nameof(ViverseCustomSceneManager)}][{nameof(OnAddTransferButton)}] destinationObject is null");
                return;
            }

            UnityEngine.Object btnTemp = Resources.Load("CustomScenePrefabs/CustomSceneTransferObj");
            if(null == btnTemp)
            {
                Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddTransferButton)}]: transferBtnObj is null");
                return;
            }
            GameObject transferBtn = GameObject.Instantiate(btnTemp) as GameObject;
            if(null == transferBtn)
            {
                Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddTransferButton)}]: transferBtn is null");
                return;
            }
            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddTransferButton)}]: Set Button");
            // Collider placement runs before the helper check, as in the deep-link handler.
            SetupButtonCollider(transferBtn, theEvent.theGameobject, theEvent.btnCollider);

            ViverseCustomSceneTransferUiHelper transferHelper = transferBtn.GetComponent<ViverseCustomSceneTransferUiHelper>();
            if(null == transferHelper)
            {
                Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddTransferButton)}]: transferHelper is null");
                return;
            }
            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddTransferButton)}]: Set Transfer Button");


            if (theEvent.normalButton != null)
            {
                theEvent.normalButton.SetActive(true);
            }
            if (theEvent.hoverButton != null)
            {
                theEvent.hoverButton.SetActive(false);
            }
            if (theEvent.pressedButton != null)
            {
                theEvent.pressedButton.SetActive(false);
            }

            transferHelper.SetupInteractBtn(theEvent.normalButton, theEvent.hoverButton, theEvent.pressedButton);

            CustomSceneTransferData customSceneTransferData = new CustomSceneTransferData();
            // For example, a destination at (1, 0, -3) turned -90° about Y stores position 1, 0,
            // -3 and rotation 0, 270, 0, since Unity reports Euler angles in the 0–360 range.
            customSceneTransferData.destPositionX = theEvent.destinationObject.transform.position.x;
            customSceneTransferData.destPositionY = theEvent.destinationObject.transform.position.y;
            customSceneTransferData.destPositionZ = theEvent.destinationObject.transform.position.z;
            var euler = theEvent.destinationObject.transform.rotation.eulerAngles;
            customSceneTransferData.destRotationX = euler.x;
            customSceneTransferData.destRotationY = euler.y;
            customSceneTransferData.destRotationZ = euler.z;
            customSceneTransferData.index = transferBtnCount;
            // Setup receives the data before DelayTime is set and before the counter advances, so
            // this button keeps the current count as its index.
            transferHelper.Setup(customSceneTransferData);
            transferHelper.DelayTime = theEvent.delayTime;
            transferBtnCount++;
        }
        #endregion

        #region Add Bulletin
        /// <summary>
        /// Creates a new "Bulletin" object with a ViverseBulletinUIHelper, tags it with bulletinTag
        /// and points it at bulletinTransform. It is then parented under the placeholder with an
        /// identity local pose, so it follows the placeholder and the placeholder is kept.
        /// </summary>
        private void OnAddBulletin(AddBulletin theEvent)
        {
            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddBulletin)}]");
            if (theEvent.theGameobject == null)
            {
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddBulletin)}]: go: null");
                return;
            }

            // A new GameObject starts at the world origin in the active scene. The local pose
            // reset below is what puts it on the placeholder after reparenting.
            GameObject uiObj = new GameObject("Bulletin");
            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddBulletin)}]: Set Bulletin: tag: {theEvent.bulletinTag}");

            ViverseBulletinUIHelper bulletin = uiObj.AddComponent<ViverseBulletinUIHelper>();
            bulletin.SetUITag(theEvent.bulletinTag);
            bulletin.uiTransform = theEvent.bulletinTransform;
            uiObj.transform.SetParent(theEvent.theGameobject.transform);
            uiObj.transform.localPosition = Vector3.zero;
            uiObj.transform.localRotation = Quaternion.identity;
            uiObj.transform.localScale = Vector3.one;
        }
        #endregion

        #region Add Deco Wall
        /// <summary>
        /// Swaps the placeholder for an instance of the prefab manager's deco wall template. The
        /// placeholder is destroyed on both the success path and the null-instance path.
        /// </summary>
        private void OnAddDecoWall(AddDecoWall theEvent)
        {
            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddDecoWall)}]");
            if (theEvent.theGameobject == null)
            {
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddDecoWall)}]: go: null");
                return;
            }

            var decoWall = GameObject.Instantiate(VRMeeting.VRMeetingPrefabManager.instance.InMeetingPrefab.ViverserelatedPrefabsCategory.viverseDecoWallTemplate);
            if (null == decoWall)
            {
                Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddDecoWall)}]: decoWall is null");
                GameObject.Destroy(theEvent.theGameobject);
                return;
            }
            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddDecoWall)}]: Set Deco Wall");
            decoWall.transform.SetParent(theEvent.theGameobject.transform.parent);
            decoWall.transform.position = theEvent.theGameobject.transform.position;
            // The wall is turned 180° about Y relative to the placeholder, so it faces the
            // opposite way: Y 30 becomes 210, and X and Z are copied unchanged. Position is copied
            // in world space; scale is copied as local scale under the same parent.
            decoWall.transform.eulerAngles = new Vector3(theEvent.theGameobject.transform.eulerAngles.x, theEvent.theGameobject.transform.eulerAngles.y + 180, theEvent.theGameobject.transform.eulerAngles.z);
            decoWall.transform.localScale = theEvent.theGameobject.transform.localScale;

            GameObject.Destroy(theEvent.theGameobject);
        }
        #endregion

        #region AddTimeLineEvent
        /// <summary>
        /// Collects the event's reactions into a TimeLineEventController on the placeholder,
        /// reusing an existing one. Each reaction is converted by SetInteractReaction and added
        /// with its start time. SortReaction runs once, after every reaction has been added.
        /// </summary>
        private void OnAddTimeLineEvent(AddTimeLineEvent theEvent)
        {
            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddTimeLineEvent)}]");
            if (theEvent.theGameobject == null)
            {
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddTimeLineEvent)}]: go: null");
                return;
            }

            var ctrl = theEvent.theGameobject.GetComponent<VRMeeting.Interact.TimeLineEventController>();
            if (ctrl == null)
            {
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddTimeLineEvent)}]: Add TimeLineEventController");
                ctrl = theEvent.theGameobject.AddComponent<TimeLineEventController>();
            }

            if(ctrl == null)
            {
                return;
            }

            // The id is written even on a reused controller, replacing its previous id.
            ctrl.id = theEvent.uniqueID;

            foreach (GarveRex.Models.InteractReaction reaction in theEvent.listReaction)
            {
                if(null == reaction)
                {
                    Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddTimeLineEvent)}]: reaction: null");
                    continue;
                }

                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddTimeLineEvent)}]: {reaction.interactType}");
                // The start time is read from the concrete timeline model for each known type. Any
                // other interactType keeps time 0.
                float time = 0;
                switch (reaction.interactType)
                {
                    case GarveRex.Models.InteractType.PlayVideo:
                        time = (reaction as GarveRex.Models.TimeLinePlayVideo).startTime;
                        break;
                    case GarveRex.Models.InteractType.StopVideo:
                        time = (reaction as GarveRex.Models.TimeLineCloseVideo).startTime;
                        break;
                    case GarveRex.Models.InteractType.PlayAudio:
                        time = (reaction as GarveRex.Models.TimeLinePlayAudio).startTime;
                        break;
                    case GarveRex.Models.InteractType.StopAudio:
                        time = (reaction as GarveRex.Models.TimeLineStopAudio).startTime;
                        break;
                    case GarveRex.Models.InteractType.CreateWeb:
                        time = (reaction as GarveRex.Models.TimeLineCreateWeb).startTime;
                        break;
                    case GarveRex.Models.InteractType.CloseWeb:
                        time = (reaction as GarveRex.Models.TimeLineCloseWeb).startTime;
                        break;
                    case GarveRex.Models.InteractType.ShowObject:
                        time = (reaction as GarveRex.Models.TimeLineShowObject).startTime;
                        break;
                    case GarveRex.Models.InteractType.HideObject:
                        time = (reaction as GarveRex.Models.TimeLineHideObject).startTime;
                        break;
                    case GarveRex.Models.InteractType.PlayAnimatior:
                        time = (reaction as GarveRex.Models.TimeLinePlayAnimatior).startTime;
                        break;
                    case GarveRex.Models.InteractType.StopAnimatior:
                        time = (reaction as GarveRex.Models.TimeLineStopAnimatior).startTime;
                        break;
                    default:
                        break;

                }

                // execute, set by SetInteractReaction, is true for the start forms (play, create,
                // show) and false for the stop forms.
                bool execute = false;
                var interactReaction = SetInteractReaction(reaction, out execute);
                if (interactReaction == null)
                {
                    Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddTimeLineEvent)}]: interactReaction: null");
                    continue;
                }

                ctrl.AddReaction(interactReaction, execute, time);
            }

            // Runs once after the loop, so all reactions from this event are present when sorting.
            ctrl.SortReaction();
        }
        #endregion

        #region Add Area Trigger
        /// <summary>
        /// Configures an AreaTriggerController on the placeholder, reusing an existing one. Id,
        /// outside behaviour and radius are set first. Converted reactions and the listed timeline
        /// objects are registered next, and SetInit runs last, after everything is added.
        /// </summary>
        private void OnAddAreaTrigger(AddAreaTrigger theEvent)
        {
            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddAreaTrigger)}]");
            if (theEvent.theGameobject == null)
            {
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddAreaTrigger)}]: go: null");
                return;
            }

            var areaTrigger = theEvent.theGameobject.GetComponent<AreaTriggerController>();
            if (areaTrigger == null)
            {
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddAreaTrigger)}]: Add AreaTrigger");
                areaTrigger = theEvent.theGameobject.AddComponent<AreaTriggerController>();
            }

            if(areaTrigger == null)
            {
                return;
            }

            areaTrigger.id = theEvent.uniqueID;
            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddAreaTrigger)}]: id: {areaTrigger.id}");
            areaTrigger.keepActiveWhenGoOutside = theEvent.keepActiveWhenGoOutside;
            areaTrigger.SetRadius(theEvent.triggerRadius);

            foreach (GarveRex.Models.InteractReaction reaction in theEvent.listReaction)
            {
                if(null == reaction)
                {
                    Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddAreaTrigger)}]: reaction: null");
                    continue;
                }

                bool execute = false;
                var interactReaction = SetInteractReaction(reaction, out execute);
                if(interactReaction == null)
                {
                    Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddAreaTrigger)}]: interactReaction: null");
                    continue;
                }

                areaTrigger.AddReaction(interactReaction, execute);
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddAreaTrigger)}]: {reaction.interactType}");
            }

            // Entries without a timeLineObject are skipped without a log; startEvent is passed
            // along unchanged.
            foreach (TimeLineEventModel timeLineEvt in theEvent.listTimeLineEvent)
            {
                if (timeLineEvt == null)
                {
                    continue;
                }

                if (timeLineEvt.timeLineObject == null)
                {
                    continue;
                }

                areaTrigger.AddTimeLineEvent(timeLineEvt.timeLineObject, timeLineEvt.startEvent);
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddAreaTrigger)}]: timeLineEvt: {timeLineEvt.timeLineObject.name} start: {timeLineEvt.startEvent}");
            }

            // Called after every reaction and timeline link is registered, so initialisation sees
            // the complete setup.
            areaTrigger.SetInit();
        }
        #endregion

        #region Add Interact Button
        /// <summary>
        /// Instantiates the interact button prefab and places it onto boxCollider, or onto the
        /// placeholder, through SetupButtonCollider. It then applies the authored visuals and wires
        /// a ButtonTriggerController on the placeholder with the event's id, multiplayer flag,
        /// reactions and timeline links.
        /// </summary>
        private void OnAddInteractButton(AddInteractButton theEvent)
        {
            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddInteractButton)}]");
            if (theEvent.theGameobject == null)
            {
                Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddInteractButton)}]: go: null");
                return;
            }

            UnityEngine.Object interactBtnTemp = Resources.Load("CustomScenePrefabs/CustomSceneInteractButton");
            if(null == interactBtnTemp)
            {
                Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddInteractButton)}]: tempInteractBtn is null");
                return;
            }
            GameObject interactBtnObj = GameObject.Instantiate(interactBtnTemp) as GameObject;
            if(null == interactBtnObj)
            {
                Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddInteractButton)}]: btnObj is null");
                return;
            }

            SetupButtonCollider(interactBtnObj, theEvent.theGameobject, theEvent.boxCollider);

            ViverseCustomSceneInteractButtonUiHelper interactButtonUiHelper = interactBtnObj.GetComponent<ViverseCustomSceneInteractButtonUiHelper>();
            if(null == interactButtonUiHelper)
            {
                Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddInteractButton)}]: interactButtonUiHelper is null");
                return;
            }

            if (theEvent.normalButton != null)
            {
                theEvent.normalButton.SetActive(true);
            }
            if (theEvent.hoverButton != null)
            {
                theEvent.hoverButton.SetActive(false);
            }
            if (theEvent.pressedButton != null)
            {
                theEvent.pressedButton.SetActive(false);
            }

            interactButtonUiHelper.SetupInteractBtn(theEvent.normalButton, theEvent.hoverButton, theEvent.pressedButton);
            // SetupButton only runs when the trigger component is newly added. A placeholder that
            // already had a ButtonTriggerController keeps its earlier button link, and the new
            // instance is not handed to it.
            var buttonTrigger = theEvent.theGameobject.GetComponent<ButtonTriggerController>();
            if(null == buttonTrigger)
            {
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddInteractButton)}]: add button trigger");
                buttonTrigger = theEvent.theGameobject.AddComponent<ButtonTriggerController>();
                buttonTrigger.SetupButton(interactBtnObj);
            }

            if(null == buttonTrigger)
            {
                return;
            }

            // The id and multiplayer flag are written whether the trigger was just added or
            // reused.
            buttonTrigger.id = theEvent.uniqueID;
            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddInteractButton)}]: id: {buttonTrigger.id}");
            buttonTrigger.isMultiPlayer = theEvent.enableMultiPlayer;

            foreach (GarveRex.Models.InteractReaction reaction in theEvent.listReaction)
            {
                if(null == reaction)
                {
                    Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddInteractButton)}]: reaction: null");
                    continue;
                }

                bool execute = false;
                var interactReaction = SetInteractReaction(reaction, out execute);
                if(interactReaction == null)
                {
                    Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddInteractButton)}]: interactReaction: null");
                    continue;
                }

                // The multiplayer flag is copied onto each reaction component as well as the
                // trigger.
                interactReaction.isMultiPlayer = theEvent.enableMultiPlayer;
                buttonTrigger.AddReaction(interactReaction, execute);
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddInteractButton)}]: {reaction.interactType}");
            }

            foreach (TimeLineEventModel timeLineEvt in theEvent.listTimeLineEvent)
            {
                if (timeLineEvt == null)
                {
                    continue;
                }

                if (timeLineEvt.timeLineObject == null)
                {
                    continue;
                }

                buttonTrigger.AddTimeLineEvent(timeLineEvt.timeLineObject, timeLineEvt.startEvent);
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddInteractButton)}]: timeLineEvt: {timeLineEvt.timeLineObject.name} start: {timeLineEvt.startEvent}");
            }
        }
        #endregion

        #region Tool
        /// <summary>
        /// Maps a model reaction to a runtime reaction component. Each start/stop pair resolves to
        /// one component type, found or created on the target's parent through
        /// vfcCustromSceneGetComponentInChildOrCreate and keyed by the target's name. execute
        /// reports whether the reaction is the start form. Unknown types return null with execute
        /// false, which every caller skips.
        /// </summary>
        private InteractReactionBase SetInteractReaction(GarveRex.Models.InteractReaction reaction, out bool execute)
        {
            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(SetInteractReaction)}]");
            if(reaction == null)
            {
                Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(SetInteractReaction)}]: reaction: null");
                execute = false;
                return null;
            }

            InteractReactionBase interactReaction = null;
            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(SetInteractReaction)}]: type: {reaction.interactType}");
            switch (reaction.interactType)
            {
                case GarveRex.Models.InteractType.PlayVideo:
                case GarveRex.Models.InteractType.StopVideo:
                    {
                        // PlayVideo gives execute true and StopVideo false. Both resolve to the
                        // same InteractVideo for a given player, so play and stop reactions on one
                        // player share one component.
                        execute = reaction.interactType == GarveRex.Models.InteractType.PlayVideo ? (true) :(false);
                        VideoPlayer videoPlayer = (reaction.interactType == GarveRex.Models.InteractType.PlayVideo ? 
                            (reaction as GarveRex.Models.PlayVideo).videoPlayer : 
                            (reaction as GarveRex.Models.StopVideo).videoPlayer);
                        InteractVideo interactVideo = vfcCustromSceneGetComponentInChildOrCreate<InteractVideo>(videoPlayer.gameObject);
                        interactVideo.SetupSource(videoPlayer);
                        interactReaction = interactVideo;
                    }
                    break;
                case GarveRex.Models.InteractType.PlayAudio:
                case GarveRex.Models.InteractType.StopAudio:
                    {
                        execute = reaction.interactType == GarveRex.Models.InteractType.PlayAudio ? (true) : (false);
                        AudioSource audioSource = reaction.interactType == GarveRex.Models.InteractType.PlayAudio ?
                            (reaction as GarveRex.Models.PlayAudio).audioSource :
                            (reaction as GarveRex.Models.StopAudio).audioSource;
                        InteractAudio interactAudio = vfcCustromSceneGetComponentInChildOrCreate<InteractAudio>(audioSource.gameObject);
                        interactAudio.SetupSource(audioSource);
                        interactReaction = interactAudio;
                    }
                    break;
                case GarveRex.Models.InteractType.CreateWeb:
                case GarveRex.Models.InteractType.CloseWeb:
                    {
                        execute = reaction.interactType == GarveRex.Models.InteractType.CreateWeb ? (true) : (false);
                        GameObject webObject = reaction.interactType == GarveRex.Models.InteractType.CreateWeb ?
                            (reaction as GarveRex.Models.CreateWeb).webObject :
                            (reaction as GarveRex.Models.CloseWeb).webObject;
                        // Only CreateWeb carries a URL; CloseWeb passes an empty string to the
                        // same component.
                        string url = reaction.interactType == GarveRex.Models.InteractType.CreateWeb ?
                            (reaction as GarveRex.Models.CreateWeb).url :
                            "";
                        InteractWeb interactWeb = vfcCustromSceneGetComponentInChildOrCreate<InteractWeb>(webObject);
                        interactWeb.SetupSource(webObject, url);
                        interactReaction = interactWeb;
                    }
                    break;
                case GarveRex.Models.InteractType.ShowObject:
                case GarveRex.Models.InteractType.HideObject:
                    {
                        execute = reaction.interactType == GarveRex.Models.InteractType.ShowObject ? (true) : (false);
                        GameObject theObject = reaction.interactType == GarveRex.Models.InteractType.ShowObject ?
                            (reaction as GarveRex.Models.ShowObject).theObject :
                            (reaction as GarveRex.Models.HideObject).theObject;
                        InteractObject interactObject = vfcCustromSceneGetComponentInChildOrCreate<InteractObject>(theObject);
                        interactObject.SetupSource(theObject);
                        interactReaction = interactObject;
                    }
                    break;
                case GarveRex.Models.InteractType.PlayAnimatior:
                    {
                        // The animator types get separate cases because only the play form has a
                        // statePlay; the stop form passes an empty play state.
                        execute = true;
                        Animator theAnimator = (reaction as GarveRex.Models.PlayAnimatior).animator;
                        string stateDefault = (reaction as GarveRex.Models.PlayAnimatior).stateDefault;
                        string statePlay = (reaction as GarveRex.Models.PlayAnimatior).statePlay;
                        InteractAnimator interactAnimator = vfcCustromSceneGetComponentInChildOrCreate<InteractAnimator>(theAnimator.gameObject);
                        interactAnimator.SetupSource(theAnimator, stateDefault, statePlay);
                        interactReaction = interactAnimator;
                    }
                    break;
                case GarveRex.Models.InteractType.StopAnimatior:
                    {
                        execute = false;
                        Animator theAnimator = (reaction as GarveRex.Models.StopAnimatior).animator;
                        string stateDefault = (reaction as GarveRex.Models.StopAnimatior).stateDefault;
                        InteractAnimator interactAnimator = vfcCustromSceneGetComponentInChildOrCreate<InteractAnimator>(theAnimator.gameObject);
                        interactAnimator.SetupSource(theAnimator, stateDefault, "");
                        interactReaction = interactAnimator;
                    }
                    break;
                default:
                    execute = false;
                    break;
            }

            return interactReaction;
        }

        /// <summary>
        /// Searches the parent of sourceObject, not its children, for a component of type T whose
        /// id equals sourceObject's name, and adds one with that id when none matches. Players
        /// "Intro" and "Outro" under one parent give two InteractVideo components on that parent,
        /// and a later request for "Intro" returns the first. T must derive from
        /// InteractReactionBase, as the casts assume, and sourceObject must have a parent.
        /// </summary>
        internal static T vfcCustromSceneGetComponentInChildOrCreate<T>(GameObject sourceObject) where T : Component
        {
            T[] sourceList = sourceObject.transform.parent.gameObject.GetComponents<T>();
            if (sourceList == null || sourceList.Length == 0)
            {
                var component = sourceObject.transform.parent.gameObject.AddComponent<T>();
                (component as InteractReactionBase).id = sourceObject.name;
                return component;
            }

            // Ids are matched against the object's name, so two targets with the same name under
            // one parent share a component.
            foreach (T source in sourceList)
            {
                if ((source as InteractReactionBase).id == sourceObject.name)
                {
                    return source;
                }
            }

            var newComponent = sourceObject.transform.parent.gameObject.AddComponent<T>();
            (newComponent as InteractReactionBase).id = sourceObject.name;
            return newComponent;
        }
        #endregion

        #region Add PolygonStreamModel
        /// <summary>
        /// Returns at once and leaves the real setup to a coroutine on this component. Deactivating
        /// this GameObject or destroying it before the stream controller appears stops that setup.
        /// </summary>
        private void OnAddPolygonStreamModel(AddPolygonStreamModel theEvent)
        {
            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddPolygonStreamModel)}]");
            StartCoroutine(WaitForStreamControllerReady(theEvent));
        }

        private IEnumerator WaitForStreamControllerReady(AddPolygonStreamModel theEvent)
        {
            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[WaitForStreamControllerReady()");
            // Checks once per frame until both the ModelViewingDevice singleton and its
            // StreamController exist. The coroutine keeps waiting for as long as either is
            // missing.
            yield return new WaitUntil(() => 
                ModelViewingDevice.instance != null && 
                ModelViewingDevice.instance.StreamController != null);
            OnAddPolygonStreamModelDelay(theEvent);
        }

        /// <summary>
        /// Reads PolygonStreamingModelData from the placeholder and spawns the common stream model
        /// prefab as its child. It copies the source URL, normals option, quality priority and
        /// light probe usage onto the StreamingModel, and the placeholder stays as the model's
        /// parent.
        /// </summary>
        private void OnAddPolygonStreamModelDelay(AddPolygonStreamModel theEvent)
        {
            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[OnAddPolygonStreamModelDelay()");
            // This check runs after the wait, so a placeholder destroyed in the meantime is caught
            // by Unity's null comparison.
            if (theEvent.theGameobject == null)
            {
                Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddPolygonStreamModelDelay)}]: go: null");
                return;
            }

            PolygonStreamingModelData data = theEvent.theGameobject.GetComponent<PolygonStreamingModelData>();
            if (data == null)
            {
                Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddPolygonStreamModelDelay)}]: data == null");
                return;
            }

            StreamController streamController = ModelViewingDevice.instance.StreamController;
            if (streamController == null)
            {
                Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddPolygonStreamModelDelay)}]: streamController == null");
                return;
            }

            var streamModelPrefab = VRMeetingPrefabManager.instance.CommonPrefab.TBDPrefabsCategory.streamModelPrefab;
            GameObject streamModelGo = GameObject.Instantiate<GameObject>(streamModelPrefab, theEvent.theGameobject.transform);
            if (null == streamModelGo)
            {
                Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddPolygonStreamModelDelay)}]: streamModelGo == null");
                return;
            }

            var streamModel = streamModelGo.GetComponent<StreamingModel>();
            if (null == streamModel)
            {
                Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddPolygonStreamModelDelay)}]: streamModel == null");
                return;
            }

            streamModel.streamController = streamController;
            streamModel.sourceUrl = data.sourceURL;
            streamModel.normals = data.normalOption;
            // qualityPriority is cast to int for the runtime options.
            streamModel.StreamingRuntimeOptionsSettings.qualityPriority = (int)data.qualityPriority;
            streamModel.lightProbeUsage = data.lightProbeUsage;
        }
        #endregion
        #region UpdateMiniMap Floor
        /// <summary>
        /// Copies a MiniMapFloorDrawer's X/Z bounds and floor list into a new MinimapFloorData on
        /// the same object, then removes the drawer. An object without a drawer is left unchanged.
        /// A drawer with floors F1 (Y 0–3) and F2 (Y 3–6) yields a Floors array of length 2 with
        /// the same names and ranges.
        /// </summary>
        private void OnAddMiniMapFloor(AddMiniMapFloor evt)
        {
            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddMiniMapFloor)}]");
            if (evt.theGameobject == null)
            {
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddMiniMapFloor)}]: go: null");
                return;
            }
            MiniMapFloorDrawer drawer = evt.theGameobject.GetComponent<MiniMapFloorDrawer>();
            if (null != drawer)
            {
                MinimapFloorData data = evt.theGameobject.AddComponent<MinimapFloorData>();
                data.MinX = drawer.minX;
                data.MaxX = drawer.maxX;
                data.MinZ = drawer.minZ;
                data.MaxZ = drawer.maxZ;
                data.Floors = new MinimapFloorData.FloorData[drawer.floors.Length];
                for (int i = 0; i < drawer.floors.Length; i++)
                {
                    data.Floors[i] = new MinimapFloorData.FloorData();
                    data.Floors[i].FloorName = drawer.floors[i].FloorName;
                    data.Floors[i].MinY = drawer.floors[i].MinY;
                    data.Floors[i].MaxY = drawer.floors[i].MaxY;
                }
                // Destroy removes the drawer only at the end of the frame, after its values have
                // already been copied above.
                GameObject.Destroy(drawer);
            }
        }
        #endregion
        #region Add Assistant Npc Setting
        /// <summary>
        /// Adds AssistantNpcSettings to the placeholder, using the placeholder's world position and
        /// Euler rotation as the guide pose and a fixed ViversePod character type. The settings are
        /// then passed to the AssistantManager singleton. A null or empty npcId is stored as an
        /// empty string.
        /// </summary>
        private void OnAddAssistantNpcSetting(AddAssistantNpcSetting theEvent)
        {
            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddAssistantNpcSetting)}]");
            GameObject go = theEvent.theGameobject;
            if (go == null)
            {
                Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddAssistantNpcSetting)}]: go: null");
                return;
            }

            AssistantNpcSettings ans = go.AddComponent<AssistantNpcSettings>();
            if (null != ans)
            {
                ans.NpcId = string.IsNullOrEmpty(theEvent.npcId) ? "" : theEvent.npcId;
                ans.GuidePosition = go.transform.position;
                ans.GuideRotation = go.transform.rotation.eulerAngles;
                ans.NpcCharacterType = AssistantManager.NpcCharacterType.ViversePod;
                AssistantManager.instance.SetCustomSceneDataByVisualScripting(ans);
            }
        }
        #endregion
        #region Add GaussianSplaModel

        /// <summary>
        /// Instantiates the Gaussian splat prefab in the placeholder's place and copies the render
        /// settings from GaussianSplatModelData. Every exit, success or failure, destroys the
        /// placeholder. Only the Windows player and the Windows editor get past the platform check;
        /// other platforms set the flag that OnAvatarCreateEvent reports later.
        /// </summary>
        private void OnAddGaussianSplatModel(AddGaussianSplatModel theEvent)
        {
            UnityEngine.Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddGaussianSplatModel)}]");

            if (theEvent.theGameobject == null)
            {
                UnityEngine.Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddGaussianSplatModel)}]: go: null");
                return;
            }

            GaussianSplatModelData data = theEvent.theGameobject.GetComponent<GaussianSplatModelData>();
            if (null == data)
            {
                Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddGaussianSplatModel)}]: data: null");
                GameObject.Destroy(theEvent.theGameobject);
                return;
            }

            if(null == data.asset)
            {
                Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddGaussianSplatModel)}]: GaussianSplatModelData.asset is null.");
                GameObject.Destroy(theEvent.theGameobject);
                return;
            }

            // Runs after the data checks, so missing data on a non-Windows platform is logged as
            // an error and does not set the flag.
            if (Application.platform != RuntimePlatform.WindowsPlayer && Application.platform != RuntimePlatform.WindowsEditor)
            {
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddGaussianSplatModel)}]: Gaussian Splat Model is not supported on this platform: {Application.platform}.");
                showGsNotSupportedLater = true;
                GameObject.Destroy(theEvent.theGameobject);
                return;
            }

            if(VRMeetingPrefabManager.instance.CommonPrefab.TBDPrefabsCategory.gaussianModelPrefab == null)
            {
                Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddGaussianSplatModel)}]: gaussianModelPrefab: null");
                GameObject.Destroy(theEvent.theGameobject);
                return;
            }

            // Instantiated under the placeholder so its pose starts relative to it.
            GameObject gaussianModelGo = GameObject.Instantiate<GameObject>(VRMeetingPrefabManager.instance.CommonPrefab.TBDPrefabsCategory.gaussianModelPrefab, theEvent.theGameobject.transform);
            if(null == gaussianModelGo)
            {
                Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddGaussianSplatModel)}]: gaussianModelGo is null");
                GameObject.Destroy(theEvent.theGameobject);
                return;
            }

            GaussianSplatRenderer theGSRender = gaussianModelGo.GetComponent<GaussianSplatRenderer>();
            if(null == theGSRender)
            {
                Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddGaussianSplatModel)}]: GaussianSplatRenderer is null.");
                GameObject.Destroy(theEvent.theGameobject);
                return;
            }

            // SetParent keeps the world pose by default, and local scale and position are then
            // overwritten with the placeholder's. Rotation is not overwritten, so the world
            // rotation inherited from the placeholder remains. Moving the model to the parent
            // first is what lets it survive the placeholder's Destroy.
            gaussianModelGo.transform.SetParent(theEvent.theGameobject.transform.parent);
            gaussianModelGo.transform.localScale = theEvent.theGameobject.transform.localScale;
            gaussianModelGo.transform.localPosition = theEvent.theGameobject.transform.localPosition;
            // Settings are copied field by field from the data component; the asset is also used
            // for the format log below.
            theGSRender.m_Asset = data.asset;
            theGSRender.m_RenderOrder = data.renderOrder;
            theGSRender.m_SplatScale = data.splatScale;
            theGSRender.m_OpacityScale = data.opacityScale;
            theGSRender.m_SHOrder = data.shOrder;
            theGSRender.m_SHOnly = data.shOnly;
            theGSRender.m_SortNthFrame = data.sortNthFrame;

            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddGaussianSplatModel)}]: qualityInfo=(formatPos: {theGSRender.m_Asset.posFormat}, formatScale: {theGSRender.m_Asset.scaleFormat}, " +
                $"formatColor: {theGSRender.m_Asset.colorFormat}, formatSH: {theGSRender.m_Asset.shFormat})");

            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(OnAddGaussianSplatModel)}]: m_RenderOrder: {theGSRender.m_RenderOrder}, m_SplatScale: {theGSRender.m_SplatScale}, " +
                $"m_OpacityScale: {theGSRender.m_OpacityScale}, m_SHOrder: {theGSRender.m_SHOrder}, m_SHOnly: {theGSRender.m_SHOnly}, m_SortNthFrame: {theGSRender.m_SortNthFrame}");

            // Started for every model created, so several models each run their own camera wait.
            // It runs on this component, so the placeholder's Destroy that follows does not stop
            // it.
            StartCoroutine(TurnOffMsaaWait());
            GameObject.Destroy(theEvent.theGameobject);
        }

        /// <summary>
        /// Picks the view camera by mode. In non-VR mode it uses the ViewCamera of an
        /// OnlineRoomStateCanvasController found under the 2D menu manager; otherwise it uses the
        /// HMD eye camera. In non-VR mode it returns null until that controller and its camera
        /// exist, and TurnOffMsaaWait relies on that to keep polling.
        /// </summary>
        private Camera GetCamera()
        {
            Camera theCamera = null;

            if(VRSystem.instance.IsNonVRMode)
            {
                var onlineRoomStateCanvasController = VRMeeting2DMenuManager.instance.GetComponentInChildren<OnlineRoomStateCanvasController>();
                if(onlineRoomStateCanvasController != null)
                {
                    theCamera = onlineRoomStateCanvasController.ViewCamera;
                }

                if(theCamera != null)
                {
                    Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(GetCamera)}]: Camera available for NonVR Mode.");
                }
            }
            else
            {
                theCamera = VRSystem.instance.HmdManager.CameraEyeObj.GetComponent<Camera>();
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[{nameof(GetCamera)}]: Camera available for VR Mode.");
            }

            return theCamera;
        }

        /// <summary>
        /// Calls GetCamera each frame until a camera is found, then clears allowMSAA on it. It does
        /// the same for the spectator debugging clone if found by name and for the desktop 2D
        /// menu's UI camera if present; missing optional cameras are only logged.
        /// </summary>
        private IEnumerator TurnOffMsaaWait()
        {
            Camera theCamera = null;
            yield return new WaitUntil(()=>
            {
                theCamera = GetCamera();
                return theCamera != null;
            }
            );
            theCamera.allowMSAA = false;
            Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[TurnOffMSAA]: Turn off MSAA for Camera- {theCamera.name}.");

            // GameObject.Find matches only active objects by exact name, and the ?. operator
            // yields null when none is found.
            theCamera = GameObject.Find("SpectatorDebuggingCamera(Clone)")?.GetComponent<Camera>();
            if(theCamera != null)
            {
                theCamera.allowMSAA = false;
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[TurnOffMSAA]: Turn off MSAA for Camera- {theCamera.name}.");
            }
            else
            {
                Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[TurnOffMSAA]: SpectatorDebuggingCamera(Clone) not available.");
            }

            // The UI-camera step is skipped without a log when the 2D menu manager is null. When
            // the manager exists but the controller or its camera does not, an error is logged.
            if(VRMeeting2DMenuManager.instance != null)
            {
                var desktopViewer2DMenuController = VRMeeting2DMenuManager.instance.GetComponentInChildren<DesktopViewer2DMenuController>();
                if (desktopViewer2DMenuController != null && desktopViewer2DMenuController.UICamera != null)
                {
                    theCamera = desktopViewer2DMenuController.UICamera;
                    theCamera.allowMSAA = false;
                    Debug.Log($"[{nameof(ViverseCustomSceneManager)}]:[TurnOffMSAA]: Turn off MSAA for Camera- {desktopViewer2DMenuController.name}_{theCamera.name}.");
                }
                else
                {
                    Debug.LogError($"[{nameof(ViverseCustomSceneManager)}]:[TurnOffMSAA]: DesktopViewer2DMenuController Camera not available.");
                }
            }
        }
        #endregion
    }
}
