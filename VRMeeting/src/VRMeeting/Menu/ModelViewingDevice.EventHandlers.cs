/*
 * Event handlers for the partial ModelViewingDevice class, which keep its list of shared 3D
 * models, its per-hand and per-menu state, and its polygon-streaming settings in step with the
 * rest of the meeting. Model-lifecycle handlers close or unshare entries in this.sharedModels when
 * the host locks sharing, when the server reports which models still exist, or when a web request
 * fails in the user's own personal office. Other handlers apply remote lock, auto-rotate and
 * initial-scale changes to one shared model. Query handlers answer by raising a reply event on
 * CommonComponent.EventBus. The streaming setters and SetTriangleBudget write straight into
 * streamController's option objects, and Update polls four waiting stages every frame.
 */
using CommonComponent;
using CommonComponent.WebService.Entities;
using SmartLocalization;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using VRMeeting.Events.Draw3D;
using VRMeeting.Events.Emoji;
using VRMeeting.Events.LaserPen;
using VRMeeting.Events.PlacedObjects;
using VRMeeting.Events.ScreenCapture;
using VRMeeting.Session;
using VRMeeting.Settings;
using VRMeeting.TimeUtils;
using VRMeeting.UI;
using VRMeeting.Users;
using VRMeeting.Utility;

namespace VRMeeting.Menu
{
    public partial class ModelViewingDevice : MonoBehaviour
    {
        /// <summary>
        /// Writes the static isHostLockedShare flag, so every ModelViewingDevice sees the same
        /// value. A lock unshares all models at once and broadcasts a close-model command. An
        /// unlock only clears the flag; models removed earlier are not shared again here.
        /// </summary>
        void OnHostControlBeRequestedToLockShareEvent(VRMeeting.Events.HostControl.HostControlBeRequestedToLockShareEvent inEvent)
        {
            UnityEngine.Debug.Log("[ModelViewingDevice][OnHostControlBeRequestedToLockShareEvent] lock : " + inEvent.isLock);
            ModelViewingDevice.isHostLockedShare = inEvent.isLock;
            if(isHostLockedShare)
            {
                // immediately is true here, unlike the other unshare paths, which pass on whatever
                // their event carries.
                UnShareAllModels(immediately: true);
                CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.UI.CloseModelCommandEvent(true));
            }
        }

        /// <summary>
        /// Passes the event's immediately flag to UnShareAllModels and does nothing else.
        /// </summary>
        void OnStopAllMySharing(VRMeeting.Events.StopAllMySharingEvent theEvent)
        {
            this.UnShareAllModels(theEvent.immediately);
        }


        /// <summary>
        /// Does the same work as OnStopAllMySharing for a different event type, with Enter and
        /// Leave logs around it.
        /// </summary>
        private void OnClearSelfSharedModels(VRMeeting.Events.ModelInteraction.ClearSelfSharedModelsEvent theEvent)
        {
            Debug.Log("[ModelViewingDevice][OnClearSelfSharedModels][Enter]");
            this.UnShareAllModels(theEvent.immediately);
            Debug.Log("[ModelViewingDevice][OnClearSelfSharedModels][Leave]");
        }

        /// <summary>
        /// Linear scan that returns true on the first entry in urdList whose id equals modelId. An
        /// empty urdList always gives false, which makes the caller treat every local model as
        /// gone.
        /// </summary>
        private bool IsModelStillExist(VRMeeting.Events.Multiplayer.VRMeetingMultiplayerUpdateClosed3DModelEvent theEvent, long modelId)
        {
            foreach (UpdateContentRoomDataCoOwnerIds ucrd in theEvent.urdList)
            {
                if (modelId == ucrd.id)
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Brings the local sharedModels list in line with the server's list of open models. For
        /// example, local IDs {1, 2, 3} with urdList ids {2} close and remove models 3 and then 1,
        /// leaving only 2.
        /// </summary>
        private void OnUpdateClosed3DModel(VRMeeting.Events.Multiplayer.VRMeetingMultiplayerUpdateClosed3DModelEvent theEvent)
        {
            Debug.Log("[ModelViewingDevice][OnUpdateClosed3DModel][Enter]");

            // The removals are gathered in a separate list first, because removing from
            // this.sharedModels inside its own foreach would make the enumerator throw
            // InvalidOperationException.
            List<SharedModel> toBeRemovedSharedModels = new List<SharedModel>();
            foreach (SharedModel m in this.sharedModels)
            {
                if (!IsModelStillExist(theEvent, m.ID))
                {
                    toBeRemovedSharedModels.Add(m);
                }
            }

            // 以index反向順序處理刪除
            for (int i = toBeRemovedSharedModels.Count - 1; i >= 0; --i)
            {
                Debug.Log("[ModelViewingDevice][OnUpdateClosed3DModel] close model: " + toBeRemovedSharedModels[i].ID);
                // Close runs before the entry leaves sharedModels, so the model is torn down while
                // the device still tracks it.
                toBeRemovedSharedModels[i].Close();
                // remove form list
                this.sharedModels.Remove(toBeRemovedSharedModels[i]);
            }

            // The search for models with no owner needs online-user data, and the log says that
            // data is only there once the local player has joined the room. Before that, the
            // search is skipped.
            if (this.selfPlayerJoinedRoom)
            {
                Debug.Log("[ModelViewingDevice][OnUpdateClosed3DModel] Player joined room, should have online user data, can search no owner model and help to close them");
                // The search is started through StartToSearchNoOwner3DModels with the value 0.5
                // rather than being done inline here.
                StartToSearchNoOwner3DModels(0.5f);
            }

            Debug.Log("[ModelViewingDevice][OnUpdateClosed3DModel][Leave]");
        }

        /// <summary>
        /// Unity calls Update once per frame. The four pollers always run in this fixed order:
        /// download wait, download confirmation, load wait, load confirmation.
        /// </summary>
        void Update()
        {
            UpdateWaitForDownload();
            UpdateWaitForUserConfirmDownload();
            UpdateWaitForLoad();
            UpdateWaitForUserConfirmLoad();
        }

        //---------------------Menus-----------------------------------

        private void OnDraw3DOptionMenuEnabledOrDisabled(VRMeeting.Events.Draw3D.PDSDraw3DOptionMenuEnableEvent theEvent)
        {
            // numDrawingPenOptionMenus counts how many 3D-draw option menus are open. An enable
            // adds one and a disable takes one away, down to a floor of zero.
            if (theEvent.isEnable)
            {
                this.numDrawingPenOptionMenus++;
            }
            else
            {
                this.numDrawingPenOptionMenus--;
                // The clamp means an unmatched disable cannot push the count negative. For
                // example, one enable followed by two disables leaves 0, not -1, so a later single
                // enable correctly reads as one open menu.
                if (this.numDrawingPenOptionMenus < 0)
                {
                    this.numDrawingPenOptionMenus = 0;
                }
            }
        }

        /// <summary>
        /// There is no upper bound, so each create event without a matching destroy leaves the
        /// laser-pen count one higher.
        /// </summary>
        private void OnCreateLaserPenOptionMenuEvent(VRMeeting.Events.LaserPen.CreateLaserPenOptionMenuEvent theEvent)
        {
            this.numLaserPenOptionMenus++;
        }

        private void OnDestroyLaserPenOptionMenuEvent(VRMeeting.Events.LaserPen.DestroyLaserPenOptionMenuEvent theEvent)
        {
            // This follows the same clamp-at-zero rule as the drawing-pen counter.
            this.numLaserPenOptionMenus--;
            if (this.numLaserPenOptionMenus < 0)
            {
                this.numLaserPenOptionMenus = 0;
            }
        }


        /// <summary>
        /// Counts emoji option menus. It pairs with OnDestroyEmojiOptionMenuEvent below.
        /// </summary>
        private void OnCreateEmojiOptionMenuEvent(VRMeeting.Events.Emoji.CreateEmojiOptionMenuEvent theEvent)
        {
            this.numEmojiOptionMenus++;
        }

        private void OnDestroyEmojiOptionMenuEvent(VRMeeting.Events.Emoji.DestroyEmojiOptionMenuEvent theEvent)
        {
            // A destroy with no prior create leaves the count at 0.
            this.numEmojiOptionMenus--;
            if (this.numEmojiOptionMenus < 0)
            {
                this.numEmojiOptionMenus = 0;
            }
        }

        /// <summary>
        /// Annotation open and close events drive the numStickyNoteOptionMenus counter.
        /// </summary>
        private void OnOpenAnnotationOptionMenuEvent(VRMeeting.Events.Annotation.PDSOpenAnnotationOptionMenuEvent theEvent)
        {
            this.numStickyNoteOptionMenus++;
        }

        private void OnCloseAnnotationOptionMenuEvent(VRMeeting.Events.Annotation.PDSCloseAnnotationOptionMenuEvent theEvent)
        {
            // The clamp protects against a close arriving without a matching open.
            this.numStickyNoteOptionMenus--;
            if (this.numStickyNoteOptionMenus < 0)
            {
                this.numStickyNoteOptionMenus = 0;
            }
        }

        /// <summary>
        /// Counts screen-capture option menus, with the same increment and clamped decrement
        /// pattern as the other menu counters.
        /// </summary>
        private void OnCreateScreenCaptureOptionMenuEvent(VRMeeting.Events.ScreenCapture.CreateScreenCaptureOptionMenuEvent theEvent)
        {
            this.numScreenCaptureOptionMenus++;
        }

        private void OnDestroyScreenCaptureOptionMenuEvent(VRMeeting.Events.ScreenCapture.DestroyScreenCaptureOptionMenuEvent theEvent)
        {
            // A destroy with no prior create leaves the count at 0.
            this.numScreenCaptureOptionMenus--;
            if (this.numScreenCaptureOptionMenus < 0)
            {
                this.numScreenCaptureOptionMenus = 0;
            }
        }


        /// <summary>
        /// Sets a flag for the hand that opened the placing menu. A handId other than LEFT or RIGHT
        /// changes neither flag.
        /// </summary>
        void OnModelPlacingMenuEnabled(VRMeeting.Events.ModelPlacing.ModelPlacingMenuEnabledEvent theEvent)
        {
            if (CommonComponent.Hand.LEFT == theEvent.handId)
            {
                this.isLeftModelPlacingMenuEnabled = true;
            }
            else if (CommonComponent.Hand.RIGHT == theEvent.handId)
            {
                this.isRightModelPlacingMenuEnabled = true;
            }
        }


        /// <summary>
        /// Mirror of OnModelPlacingMenuEnabled: it clears only the flag for the matching hand.
        /// </summary>
        void OnModelPlacingMenuDisabled(VRMeeting.Events.ModelPlacing.ModelPlacingMenuDisabledEvent theEvent)
        {
            if (CommonComponent.Hand.LEFT == theEvent.handId)
            {
                this.isLeftModelPlacingMenuEnabled = false;
            }
            else if (CommonComponent.Hand.RIGHT == theEvent.handId)
            {
                this.isRightModelPlacingMenuEnabled = false;
            }
        }


        /// <summary>
        /// Tracks each hand's UI drag on its own, so a drag with one hand leaves the other hand's
        /// flag alone.
        /// </summary>
        void OnUiStartDrag(VRMeeting.Events.UI.UiStartDragEvent theEvent)
        {
            if (CommonComponent.Hand.LEFT == theEvent.Hand)
            {
                this.isLeftHandDraggingUI = true;
            }
            else if (CommonComponent.Hand.RIGHT == theEvent.Hand)
            {
                this.isRightHandDraggingUI = true;
            }
        }


        /// <summary>
        /// Clears the drag flag for the reporting hand. Any other Hand value is ignored.
        /// </summary>
        void OnUiStopDrag(VRMeeting.Events.UI.UiStopDragEvent theEvent)
        {
            if (CommonComponent.Hand.LEFT == theEvent.Hand)
            {
                this.isLeftHandDraggingUI = false;
            }
            else if (CommonComponent.Hand.RIGHT == theEvent.Hand)
            {
                this.isRightHandDraggingUI = false;
            }
        }
        /// <summary>
        /// A failed web request closes every shared model, but only while the user is in their own
        /// personal office. In any other room this handler changes nothing.
        /// </summary>
        void OnWebRequestEncounterErrorEvent(VRMeeting.Events.WebRequest.WebRequestEncounterErrorEvent inEvent)
        {
            Debug.Log("[ModelViewingDevice][OnWebRequestEncounterErrorEvent][Enter]");
            if (IsInSelfPersonalOffice())
            {
                CloseAllSharedModels();
            }
            Debug.Log("[ModelViewingDevice][OnWebRequestEncounterErrorEvent][Leave]");
        }


        /// <summary>
        /// After a web request check succeeds in the user's own personal office, this asks the
        /// multiplayer manager for the current 3D model state again, passing a log tag and a null
        /// callback.
        /// </summary>
        void OnWebRequestCheckWebRequestSuccessEvent(VRMeeting.Events.WebRequest.WebRequestCheckWebRequestSuccessEvent inEvent)
        {
            Debug.Log("[ModelViewingDevice][OnWebRequestCheckWebRequestSuccessEvent][Enter]");
            if (IsInSelfPersonalOffice())
            {
                VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.GetCurrent3DModelState("[OnWebRequestCheckWebRequestSuccessEvent]", null);
            }
            Debug.Log("[ModelViewingDevice][OnWebRequestCheckWebRequestSuccessEvent][Leave]");
        }

        /// <summary>
        /// Marks each model whose control owner is the local player as published, or not published,
        /// by the room creator, all in one web-service call. The call is made even when no model
        /// matches, in which case ids is an empty array.
        /// </summary>
        void OnPDSMakeSelfPublishModelIsRoomCreatorEvent(VRMeeting.Events.ModelInteraction.PDSMakeSelfPublishModelIsRoomCreatorEvent inEvent)
        {
            Debug.Log("[ModelViewingDevice][OnPDSMakeSelfPublishModelIsRoomCreatorEvent][Enter]");
            VRMeeting.Session.ForceUpdateModelIsPublishedByRoomCreatorInputData fUIPCI = new VRMeeting.Session.ForceUpdateModelIsPublishedByRoomCreatorInputData();

            // get owned model ids
            List<long> arrModelIds = new List<long>();
            string myUserId = GetLocalPlayerID();
            for (int i = 0; i < this.sharedModels.Count; ++i)
            {
                SharedModel sm = this.sharedModels[i];
                // String.Equals is an ordinal comparison that treats two nulls as equal, so a null
                // owner matches only a null local player ID.
                if (String.Equals(sm.metadata.modelControlOwner, myUserId))
                {
                    arrModelIds.Add(sm.ID);
                    Debug.Log("[ModelViewingDevice][OnPDSMakeSelfPublishModelIsRoomCreatorEvent] Add ID : " + sm.ID);
                }
            }
            //   - model RoomData.model.id, owner and token
            fUIPCI.ids = arrModelIds.ToArray();
            // The request is tied to the current file room's token. This line reads SessionData
            // and CurrentFileRoomData without null checks.
            fUIPCI.belongRoomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            //   - isPublishedByRoomCreator
            fUIPCI.isPublishedByRoomCreator = inEvent.isPublishedByRoomCreator;

            // call API
            VRMeeting.Session.VrMeetingWebServiceHelper wsHelper = new VrMeetingWebServiceHelper();
            // The final argument is false here but true in OnPDSMakeModelIsRoomCreatorEvent. That
            // is the only difference between the two requests besides which ids they send.
            wsHelper.ForceUpdateIsPublishByRoomCreatorRequest(fUIPCI,
            // onComplete
            (inStr) =>
            {
                Debug.Log("[ModelViewingDevice][OnPDSMakeSelfPublishModelIsRoomCreatorEvent] complete");
                // Only on success are the other players told to play the 3D models again.
                VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.SendPlay3DModelMessage(CommonComponent.NetworkTargets.OTHERS);

                // The completion event is raised on both success and error, so anything waiting
                // for it is released whatever the outcome.
                CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.ModelInteraction.PDSMakeSelfPublishModelIsRoomCreatorCompleteEvent());
            },
            // onError
            (inErr) =>
            {
                Debug.LogError("[ModelViewingDevice][OnPDSMakeSelfPublishModelIsRoomCreatorEvent] inErr : " + inErr);
                // The error path raises the same completion event as the success path but sends no
                // network message.
                CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.ModelInteraction.PDSMakeSelfPublishModelIsRoomCreatorCompleteEvent());
            },
            false);

            Debug.Log("[ModelViewingDevice][OnPDSMakeSelfPublishModelIsRoomCreatorEvent][Leave]");
        }

        /// <summary>
        /// Sends the published-by-room-creator flag for the single modelId carried by the event,
        /// without checking who owns that model. Both callbacks only log; no completion event is
        /// raised and no message goes to other players.
        /// </summary>
        void OnPDSMakeModelIsRoomCreatorEvent(VRMeeting.Events.ModelInteraction.PDSMakeModelIsRoomCreatorEvent inEvent)
        {
            Debug.Log("[ModelViewingDevice][OnPDSMakeModelIsRoomCreatorEvent][Enter]");
            VRMeeting.Session.ForceUpdateModelIsPublishedByRoomCreatorInputData fUIPCI = new VRMeeting.Session.ForceUpdateModelIsPublishedByRoomCreatorInputData();

            // get model ids
            List<long> arrModelIds = new List<long>();
            arrModelIds.Add(inEvent.modelId);
            string myUserId = GetLocalPlayerID();
            //   - model RoomData.model.id, owner and token
            fUIPCI.ids = arrModelIds.ToArray();
            // This reads the current file room token in the same way as the self-publish path.
            fUIPCI.belongRoomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            //   - isPublishedByRoomCreator
            fUIPCI.isPublishedByRoomCreator = inEvent.isPublishedByRoomCreator;

            // call API
            VRMeeting.Session.VrMeetingWebServiceHelper wsHelper = new VrMeetingWebServiceHelper();
            // The final argument is true, where the self-publish path passes false.
            wsHelper.ForceUpdateIsPublishByRoomCreatorRequest(fUIPCI,
            // onComplete
            (inStr) =>
            {
                Debug.Log("[ModelViewingDevice][OnPDSMakeModelIsRoomCreatorEvent] complete");
            },
            // onError
            (inErr) =>
            {
                Debug.LogError("[ModelViewingDevice][OnPDSMakeModelIsRoomCreatorEvent] inErr : " + inErr);
            },
            true);

            Debug.Log("[ModelViewingDevice][OnPDSMakeModelIsRoomCreatorEvent][Leave]");
        }

        /// <summary>
        /// Returns true only when all five conditions hold: session data and the current room data
        /// exist, the room is a personal office, its custom scene equals the join manager's
        /// personal-office scene, and the room creator is the signed-in account. The &amp;&amp;
        /// operators short-circuit, so the null checks guard the later member reads.
        /// </summary>
        bool IsInSelfPersonalOffice()
        {
            return (null != VRMeetingDataManager.instance.SessionData &&
                    VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null &&
                    VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice &&
                    (CommonComponent.ManagerComponent<VRMeetingJoinRoomManager>.Instance.PersonalOfficeCustomScene ==
                    VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene) &&
                    CommonComponent.SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator)
                    );
        }


        /// <summary>
        /// Answers a query synchronously by raising a reply event that carries GetSelfModelCount().
        /// </summary>
        void OnPDSQuerySelf3DModelNumEvent(VRMeeting.Events.PDS.UI.PDSQuerySelf3DModelNumEvent inEvent)
        {
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.PDS.UI.PDSReturnSelf3DModelNumEvent(GetSelfModelCount()));
        }

        /// <summary>
        /// Passes the low-memory status straight to OnLowMemory. The event's contents are not read.
        /// </summary>
        private void OnLowMemoryStatus(VRMeeting.Events.Memory.LowMemoryStatusEvent inEvent)
        {
            OnLowMemory();
        }

        /// <summary>
        /// Applies a remote lock state to one shared model. A null event is ignored. An unknown
        /// modelId only logs an error and changes nothing.
        /// </summary>
        private void OnVRMeetingMultiplayer3DModelSetLockEvent(VRMeeting.Events.Multiplayer.VRMeetingMultiplayer3DModelSetLockEvent inEvent)
        {
            Debug.Log("[Request3DModelControlHandler][VRMeetingMultiplayer3DModelSetLockEvent][Enter]");
            if (inEvent != null)
            {
                Debug.Log("[Request3DModelControlHandler][VRMeetingMultiplayer3DModelSetLockEvent] modelId: " + inEvent.modelId);
                ModelViewingDevice.SharedModel sharedModel = FindSharedModel(inEvent.modelId);
                if (sharedModel == null)
                {
                    Debug.LogError("[Request3DModelControlHandler][VRMeetingMultiplayer3DModelSetLockEvent] sharedModel not found. modelId: " + inEvent.modelId);
                }
                else
                {
                    sharedModel.SetLock(inEvent.isLocked);
                }
            }
            Debug.Log("[Request3DModelControlHandler][VRMeetingMultiplayer3DModelSetLockEvent][Leave]");
        }


        /// <summary>
        /// Applies a remote auto-rotate setting to the model that matches inEvent.modelId. A null
        /// event is ignored, and a missing model is only logged as an error.
        /// </summary>
        private void OnVRMeetingMultiplayer3DModelSetAutoRotateEvent(VRMeeting.Events.Multiplayer.VRMeetingMultiplayer3DModelSetAutoRotateEvent inEvent)
        {
            Debug.Log("[ModelViewingDevice][VRMeetingMultiplayer3DModelSetAutoRotateEvent][Enter]");
            if (inEvent != null)
            {
                Debug.Log("[ModelViewingDevice][VRMeetingMultiplayer3DModelSetAutoRotateEvent] modelId: " + inEvent.modelId);
                ModelViewingDevice.SharedModel sharedModel = FindSharedModel(inEvent.modelId);
                if (sharedModel == null)
                {
                    Debug.LogError("[ModelViewingDevice][VRMeetingMultiplayer3DModelSetAutoRotateEvent] sharedModel not found. modelId: " + inEvent.modelId);
                }
                else
                {
                    sharedModel.SetAutoRotate(inEvent.isAutoRotating);
                }
            }
            Debug.Log("[ModelViewingDevice][VRMeetingMultiplayer3DModelSetAutoRotateEvent][Leave]");
        }


        /// <summary>
        /// Sets the initial scale of the matching shared model from the event. A null event or an
        /// unknown model leaves all state unchanged.
        /// </summary>
        private void OnVRMeetingMultiplayer3DModelSetInitScaleEvent(VRMeeting.Events.Multiplayer.VRMeetingMultiplayer3DModelSetInitScaleEvent inEvent)
        {
            Debug.Log("[ModelViewingDevice][OnVRMeetingMultiplayer3DModelSetInitScaleEvent][Enter]");
            if (inEvent != null)
            {
                Debug.Log("[ModelViewingDevice][OnVRMeetingMultiplayer3DModelSetInitScaleEvent] modelId: " + inEvent.modelId);
                ModelViewingDevice.SharedModel sharedModel = FindSharedModel(inEvent.modelId);
                if (sharedModel == null)
                {
                    Debug.LogError("[ModelViewingDevice][OnVRMeetingMultiplayer3DModelSetInitScaleEvent] sharedModel not found. modelId: " + inEvent.modelId);
                }
                else
                {
                    sharedModel.SetInitScale(inEvent.scale);
                }
            }
            Debug.Log("[ModelViewingDevice][OnVRMeetingMultiplayer3DModelSetInitScaleEvent][Leave]");
        }

        /// <summary>
        /// Builds one SharedModelPlacedInfo per shared model and returns the list in a reply event.
        /// The reply is raised even when the list is empty.
        /// </summary>
        void OnRetrievePlacedSharedModelsEvent(VRMeeting.Events.PlacedObjects.RetrieveSharedModelPlacedInfosEvent e)
        {
            Debug.Log("[ModelViewingDevice][OnRetrievePlacedSharedModelsEvent][Enter]");
            List<VRMeeting.PlacedObjects.PlacedObjectInfo> allSharedModelInfos = new List<VRMeeting.PlacedObjects.PlacedObjectInfo>();
            VRMeeting.Users.UsersDataHandler usersData = VRMeetingDataManager.instance.UsersData;
            // this.sharedModels is replaced with a fresh list from GetAllSharedModels before the
            // loop. The field is changed here, not just read.
            this.sharedModels = GetAllSharedModels();
            this.sharedModels.ForEach(x =>
            {
                var metadata = x.metadata;
                // A null, empty or whitespace-only owner name is shown as "-".
                string ownerName = (!string.IsNullOrWhiteSpace(metadata.ownerName)) ? metadata.ownerName : "-";

                //UTC time zone to Local time zone
                DateTime dtDateTime = VRMeeting.TimeUtils.TimeUtility.GetDateTimeFromTimeStamp(metadata.createTimeStamp);
                dtDateTime = dtDateTime.ToLocalTime();

                // "hh" is a 12-hour clock and "tt" adds the AM/PM designator. The value was
                // converted from the stored timestamp to local time first.
                string creationDate = dtDateTime.ToString("yyyy/MM/dd hh:mm tt");
                bool isOwn = metadata.modelControlOwner == usersData.Me.Profile.Id;
                // The file type is the text after the last '.'. For example, "part.v2.glb" gives
                // "glb", and a name with no dot gives the whole name.
                var splits = metadata.objectName.Split('.');
                var fileType = splits[splits.Length - 1];
                // -1 stays as the memory value when the model has no ModelMemoryUsageEstimator
                // component.
                float modelMemoryUsageMB = -1;

                if (x.Model == null)
                {
                    Debug.LogError("[ModelViewingDevice][OnRetrievePlacedSharedModelsEvent] model is null : " + x.metadata);
                    // This return leaves only the lambda for this one model. The model is left out
                    // of the reply, and the loop goes on with the next one.
                    return;
                }

                var estimator = x.Model.GetComponent<VRMeeting.RecordMemory.ModelMemoryUsageEstimator>();
                if (estimator != null)
                {
                    Debug.Log("[ModelViewingDevice][OnRetrievePlacedSharedModelsEvent] Estimate memory");
                    modelMemoryUsageMB = estimator.EstimateMemoryUsage(x.metadata.objectName, x.metadata.ownerName, x.metadata.textureAccumulatedSize, x.metadata.IsPolygonStreaming);
                }

                // The info object packs the live model object with the owner ID and name,
                // formatted date, type, ownership flag, ID, streaming flag, memory estimate, file
                // size and display group.
                VRMeeting.PlacedObjects.SharedModelPlacedInfo modelPlacedInfo = new VRMeeting.PlacedObjects.SharedModelPlacedInfo(x.Model, metadata.objectName, metadata.modelControlOwner, ownerName, creationDate, fileType, isOwn, x.ID, metadata.IsPolygonStreaming, modelMemoryUsageMB, metadata.fileSize, metadata.displayGroup);
                allSharedModelInfos.Add(modelPlacedInfo);
            }
            );


            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.PlacedObjects.ReturnSharedModelPlacedInfosEvent(allSharedModelInfos));
        }

        /// <summary>
        /// Collects the memory-usage estimator of every shared model that has a model object and an
        /// estimator, and returns them in a reply event. Like the placed-info handler, it first
        /// replaces this.sharedModels with a fresh list.
        /// </summary>
        void OnGetModelMemoryUsageListEvent(VRMeeting.RecordMemory.GetModelMemoryUsageListEvent evt)
        {
            Debug.Log("[ModelViewingDevice][OnGetContentWindowTextureMemoryUsageListEvent]");
            List<VRMeeting.RecordMemory.ModelMemoryUsageEstimator> list = new List<VRMeeting.RecordMemory.ModelMemoryUsageEstimator>();
            var usersData = VRMeetingDataManager.instance.UsersData;
            this.sharedModels = GetAllSharedModels();
            this.sharedModels.ForEach(x =>
            {
                if (x.Model == null)
                {
                    return;
                }

                var estimator = x.Model.GetComponent<VRMeeting.RecordMemory.ModelMemoryUsageEstimator>();
                if (estimator != null)
                {
                    // Only polygon-streaming models are estimated again at this point. Other
                    // models' estimators are added with whatever estimate they already hold.
                    if (x.metadata.IsPolygonStreaming)
                    {
                        Debug.Log("[ModelViewingDevice][OnGetModelMemoryUsageListEvent] PolygonStreaming model");
                        estimator.EstimateMemoryUsage(x.metadata.objectName, x.metadata.ownerName, x.metadata.textureAccumulatedSize, x.metadata.IsPolygonStreaming);
                    }
                    list.Add(estimator);
                }
            });

            CommonComponent.EventBus.TriggerEvent(new VRMeeting.RecordMemory.ReceiveModelMemoryUsageListEvent(list));
        }

        /// <summary>
        /// Unshares the single model with the event's id, passing false as the second argument.
        /// </summary>
        void OnRemovePlacedSharedModelEvent(VRMeeting.Events.PlacedObjects.RemovePlacedSharedModelEvent e)
        {
            Debug.Log("[ModelViewingDevice][OnRemovePlacedSharedModelEvent][Enter]");
            this.UnShareModel(e.id, false);
        }


        /// <summary>
        /// Replies with the number of shared models. When GetAllSharedModels returns null, the
        /// count sent is 0.
        /// </summary>
        void OnTelemetryRetrieveSharedModelNumberEvent(VRMeeting.Events.TelemetryEvents.TelemetryRetrieveSharedModelNumberEvent theEvent)
        {
            Debug.Log("[ModelViewingDevice][OnTelemetryRetrieveSharedModelNumberEvent][Enter]");
            int theModelNumber = 0;

            List<SharedModel> allSharedModels = this.GetAllSharedModels();
            if (null != allSharedModels)
            {
                theModelNumber = allSharedModels.Count;
            }

            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.TelemetryReturnSharedModelNumberEvent(theModelNumber));
        }


        /// <summary>
        /// Reacts only to the VisualQuality setting. newSettingValue is cast to the VisualQuality
        /// enum and turned into a triangle budget.
        /// </summary>
        private void OnVisualQualityLevelSettingsChanged(VRMeeting.Events.PDS.PDSSettingsChangedEvent theEvent)
        {
            if (VRMeeting.Settings.SettingsItemId.VisualQuality == theEvent.settingItemId)
            {
                VRMeeting.Settings.VisualQuality newVisualQuality = (VRMeeting.Settings.VisualQuality)theEvent.newSettingValue;
                Debug.Log("[ModelViewingDevice][PolygonStreaming][OnVisualQualityLevelSettingsChanged] " + newVisualQuality);
                SetTriangleBudget(newVisualQuality);
            }
        }

        /// <summary>
        /// Each setter below logs its value and writes it into one field of streamController's init
        /// options or MonoBehaviour configuration. Unlike GetTriangleBudget, they do not check
        /// streamController or its option objects for null.
        /// </summary>
        private void SetDistanceFactor(float factor)
        {
            Debug.Log("[ModelViewingDevice][PolygonStreaming][SetDistanceFactor] " + factor);
            streamController.streamControllerInitOptions.DistanceFactor = factor;
        }

        /// <summary>
        /// This writes CloseUpDistance into the init options. The next setter handles the matching
        /// factor.
        /// </summary>
        private void SetCloseUpDistance(float distance)
        {
            Debug.Log("[ModelViewingDevice][PolygonStreaming][SetCloseUpDistance] " + distance);
            streamController.streamControllerInitOptions.CloseUpDistance = distance;
        }

        private void SetCloseUpDistanceFactor(float factor)
        {
            Debug.Log("[ModelViewingDevice][PolygonStreaming][SetCloseUpDistanceFactor] " + factor);
            streamController.streamControllerInitOptions.CloseUpDistanceFactor = factor;
        }

        /// <summary>
        /// MaximumQuality is stored as given, with no range check here.
        /// </summary>
        private void SetMaximumQuality(float quality)
        {
            Debug.Log("[ModelViewingDevice][PolygonStreaming][SetMaximumQuality] " + quality);
            streamController.streamControllerInitOptions.MaximumQuality = quality;
        }

        /// <summary>
        /// The size is given in MB, as the name of the target field shows.
        /// </summary>
        private void SetMaxDownloadSizeInMB(float sizeInMB)
        {
            Debug.Log("[ModelViewingDevice][PolygonStreaming][SetMaxDownloadSizeInMB] " + sizeInMB);
            streamController.streamControllerInitOptions.MaxDownloadSizeInMB = sizeInMB;
        }

        /// <summary>
        /// Occlusion culling, the culling mask, time slicing and rays per frame all live in the
        /// MonoBehaviour configuration, not in the init options.
        /// </summary>
        private void SetOcclusionCulling(bool enabled)
        {
            Debug.Log("[ModelViewingDevice][PolygonStreaming][SetOcclusionCulling] " + enabled);
            streamController.streamControllerMonobehaviourConfiguration.occlusionCulling = enabled;
        }

        private void SetCullingMask(LayerMask cullingMask)
        {
            Debug.Log("[ModelViewingDevice][PolygonStreaming][SetCullingMask] " + cullingMask);
            streamController.streamControllerMonobehaviourConfiguration.cullingMask = cullingMask;
        }

        private void SetTimeSlicing(int timeSlicing)
        {
            Debug.Log("[ModelViewingDevice][PolygonStreaming][SetTimeSlicing] " + timeSlicing);
            streamController.streamControllerMonobehaviourConfiguration.timeSlicing = timeSlicing;
        }

        private void SetRaysPerFrame(int raysPerFrame)
        {
            Debug.Log("[ModelViewingDevice][PolygonStreaming][SetRaysPerFrame] " + raysPerFrame);
            streamController.streamControllerMonobehaviourConfiguration.raysPerFrame = raysPerFrame;
        }

        /// <summary>
        /// removeHiddenNodeMesh and alwaysCountRoots are init-option fields. The hidden-node
        /// setters that follow write into hiddenNodeSettings in the configuration.
        /// </summary>
        private void SetRemoveHiddenNodeMesh(bool enabled)
        {
            Debug.Log("[ModelViewingDevice][PolygonStreaming][SetRemoveHiddenNodeMesh] " + enabled);
            streamController.streamControllerInitOptions.removeHiddenNodeMesh = enabled;
        }

        private void SetAlwaysCountRoots(bool enabled)
        {
            Debug.Log("[ModelViewingDevice][PolygonStreaming][SetAlwaysCountRoots] " + enabled);
            streamController.streamControllerInitOptions.alwaysCountRoots = enabled;
        }

        /// <summary>
        /// This toggles hiddenNodeSettings.enabled. The creation padding, removal padding and
        /// budget-override setters below write into the same nested object.
        /// </summary>
        private void SetHiddenNodeSettings(bool enabled)
        {
            Debug.Log("[ModelViewingDevice][PolygonStreaming][SetHiddenNodeSettings] " + enabled);
            streamController.streamControllerMonobehaviourConfiguration.hiddenNodeSettings.enabled = enabled;
        }

        private void SetCreationPadding(float padding)
        {
            Debug.Log("[ModelViewingDevice][PolygonStreaming][SetCreationPadding] " + padding);
            streamController.streamControllerMonobehaviourConfiguration.hiddenNodeSettings.creationPadding = padding;
        }

        private void SetRemovalPadding(float padding)
        {
            Debug.Log("[ModelViewingDevice][PolygonStreaming][SetRemovalPadding] " + padding);
            streamController.streamControllerMonobehaviourConfiguration.hiddenNodeSettings.removalPadding = padding;
        }

        private void SetAllowHighPriorityBudgetOverride(bool enabled)
        {
            Debug.Log("[ModelViewingDevice][PolygonStreaming][SetAllowHighPriorityBudgetOverride] " + enabled);
            streamController.streamControllerMonobehaviourConfiguration.hiddenNodeSettings.allowHighPriorityBudgetOverride = enabled;
        }

        /// <summary>
        /// The bbox-only partition switch and its padding are two separate configuration fields,
        /// set by this method and the next.
        /// </summary>
        private void SetUseBboxOnlyPartitions(bool enabled)
        {
            Debug.Log("[ModelViewingDevice][PolygonStreaming][SetUseBboxOnlyPartitions] " + enabled);
            streamController.streamControllerMonobehaviourConfiguration.useBboxOnlyPartitions = enabled;
        }

        private void SetBboxOnlyPartitionPadding(float padding)
        {
            Debug.Log("[ModelViewingDevice][PolygonStreaming][SetUseBboxOnlyPartitionPadding] " + padding);
            streamController.streamControllerMonobehaviourConfiguration.bboxOnlyPartitionPadding = padding;
        }

        /// <summary>
        /// The value goes into leafDistanceThreshold, even though the method name says "Use".
        /// </summary>
        private void SetUseLeafDistanceThreshold(float threshold)
        {
            Debug.Log("[ModelViewingDevice][PolygonStreaming][SetUseLeafDistanceThreshold] " + threshold);
            streamController.streamControllerMonobehaviourConfiguration.leafDistanceThreshold = threshold;
        }

        /// <summary>
        /// Chooses the triangle budget: a locally saved budget wins when it parses and lies within
        /// the inclusive lowest-to-highest range; otherwise the visual-quality mapping is used. An
        /// enum value outside Low, Mid and High falls back to mediumQuality.
        /// </summary>
        private void SetTriangleBudget(VisualQuality visualQuality)
        {
            int triangleBudget;

            switch (visualQuality)
            {
                case VisualQuality.Low:
                    triangleBudget = lowQuality;
                    break;
                case VisualQuality.Mid:
                    triangleBudget = mediumQuality;
                    break;
                case VisualQuality.High:
                    triangleBudget = highQuality;
                    break;
                default:
                    triangleBudget = mediumQuality;
                    break;
            }

            string polygonStreamingBudget = VRMeeting.Utility.PDSSettingsUtils.LoadPolygonStreamingBudgetFromLocal();

            int polygonStreamingBudgetAsInt = 0;
            // When parsing fails, polygonStreamingBudgetAsInt stays 0. For example, a saved value
            // of "abc" gives 0, which selects the quality mapping unless 0 is inside the allowed
            // range.
            int.TryParse(polygonStreamingBudget, out polygonStreamingBudgetAsInt);
            // Both bounds are inclusive, so a saved value exactly equal to
            // POLYGON_STREAMING_LOWEST_BUDGET or POLYGON_STREAMING_HIGHEST_BUDGET is accepted and
            // overrides visualQuality.
            if (polygonStreamingBudgetAsInt >= POLYGON_STREAMING_LOWEST_BUDGET && polygonStreamingBudgetAsInt <= POLYGON_STREAMING_HIGHEST_BUDGET)
            {
                Debug.Log("[ModelViewingDevice][PolygonStreaming][SetTriangleBudget] " + polygonStreamingBudgetAsInt);
                streamController.streamControllerInitOptions.TriangleBudget = polygonStreamingBudgetAsInt;
            }
            else
            {
                Debug.Log("[ModelViewingDevice][PolygonStreaming][SetTriangleBudget] " + triangleBudget);
                streamController.streamControllerInitOptions.TriangleBudget = triangleBudget;
            }
        }

        /// <summary>
        /// Returns the current budget, or 0 when streamController or its init options are null.
        /// This makes it the only budget accessor here that can run before the controller is set
        /// up.
        /// </summary>
        private int GetTriangleBudget()
        {
            if (null != streamController && null != streamController.streamControllerInitOptions)
            {
                return streamController.streamControllerInitOptions.TriangleBudget;
            }

            return 0;
        }

        /// <summary>
        /// Writes the event's budget directly, with no range check. Unlike SetTriangleBudget, it
        /// does not read the locally saved budget.
        /// </summary>
        private void OnSetPolygonStreamingBudgetEvent(VRMeeting.Events.Settings.SetPolygonStreamingBudgetEvent inEvent)
        {
            Debug.Log("[ModelViewingDevice][OnSetPolygonStreamingBudgetEvent] polygonStreamingBudget : " + inEvent.polygonStreamingBudget);
            streamController.streamControllerInitOptions.TriangleBudget = inEvent.polygonStreamingBudget;
        }

        /// <summary>
        /// Goes through SetTriangleBudget, so a valid locally saved budget still overrides the
        /// requested quality level.
        /// </summary>
        private void OnSetPolygonStreamingBudgetByQualitySettingsEvent(VRMeeting.Events.Settings.SetPolygonStreamingBudgetByQualitySettingsEvent inEvent)
        {
            Debug.Log("[ModelViewingDevice][OnSetPolygonStreamingBudgetByQualitySettingsEvent] visualQuality : " + inEvent.visualQuality);
            SetTriangleBudget(inEvent.visualQuality);
        }

        /// <summary>
        /// Replies with GetTriangleBudget(), which is 0 when the stream controller or its options
        /// are missing.
        /// </summary>
        private void OnRetrievePolygonStreamingBudgetEvent(VRMeeting.Events.Settings.RetrievePolygonStreamingBudgetEvent inEvent)
        {
            Debug.Log("[ModelViewingDevice][OnRetrievePolygonStreamingBudgetEvent]");
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.Settings.ReturnPolygonStreamingBudgetEvent(GetTriangleBudget()));
        }
    }
}
