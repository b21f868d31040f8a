/*
 * Drives the chat panel for an AI NPC assistant. While enabled, it listens on the event bus for
 * messages that create, extend or clear user and NPC chat bubbles or change the assistant status,
 * and passes each one to the serialized view. User actions flow the other way: buttons and
 * keyboard callbacks raise start or stop conversation events, or send typed and pasted text
 * through AssistantManager. The last status seen and a flag marking text-only requests decide what
 * happens when reply audio finishes: the panel either returns to standby or starts listening
 * again. Placement has two modes, either beside the NPC at headset height (docked into a 2D viewer
 * panel in non-VR mode) or above the NPC at a fixed height, turned toward the headset every frame
 * by a coroutine.
 */
using CommonComponent;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.AI;
using VRMeeting.Events.Assistant;
using VRMeeting.Events.UI;
using VRMeeting.Menu;
using VRMeeting.NoneVR.UICanvas;
using VRMeeting.UI.Event;

namespace VRMeeting.UI.NPC
{
    public class NpcAiChatFullUiController : MonoBehaviour
    {
        /// <summary>
        /// View that draws bubbles, icons and the input field; most handlers call it without a null
        /// check, so it must be assigned before the component is enabled, and only OnPasteBtnClick
        /// tests it for null.
        /// </summary>
        [SerializeField]
        private NpcAiChatFullUiView chatUIView = default(NpcAiChatFullUiView);
        /// <summary>
        /// Status from the previous SetAiNpcUiStatusEvent; it is written at the end of that
        /// handler, so inside the switch it still holds the prior value, and
        /// OnStartListeningButtonClick reads it to decide whether a reply must be interrupted
        /// first.
        /// </summary>
        AiSolutionStatus lastStatus = AiSolutionStatus.Standby;

        /// <summary>
        /// Optional; when it is null the input field handlers only log and open no keyboard.
        /// </summary>
        [SerializeField]
        private BaseKeyBoardSpawner keyboardSpawner = default(BaseKeyBoardSpawner);
        /// <summary>
        /// World Y used in simple mode both for the panel and for the look target, so the facing
        /// coroutine only ever changes the panel's yaw.
        /// </summary>
        private const float SIMPLE_MODE_UI_HEIGHT = 2.46f;
        /// <summary>
        /// Handle of the running facing coroutine, kept so at most one runs and full mode can stop
        /// it.
        /// </summary>
        private Coroutine uiFaceUserAvatarCoroutine = null;
        /// <summary>
        /// Set only by OnSendTextBtnClick and reset when reply audio finishes after Processing,
        /// Responding or Indeterminate; while true, finished audio leads to standby instead of
        /// restarting listening.
        /// </summary>
        private bool isLastSentTextOnly = false;

        #region Public Functions

        /// <summary>
        /// Each subscription here has a matching unsubscribe in OnDisable, so re-enabling the panel
        /// does not register handlers twice.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<VRMeeting.UI.Event.CreateUserChatTextEvent>(OnCreateUserChatTextEvent);
            EventBus.StartListeningEvent<VRMeeting.UI.Event.CreateAiNpcChatTextEvent>(OnCreateAiNpcChatTextEvent);
            EventBus.StartListeningEvent<VRMeeting.UI.Event.AppendLatestUserChatTextEvent>(OnAppendLatestUserChatTextEvent);
            EventBus.StartListeningEvent<VRMeeting.UI.Event.AppendLatestAiNpcChatTextEvent>(OnAppendLatestAiNpcChatTextEvent);
            EventBus.StartListeningEvent<VRMeeting.UI.Event.SetAiNpcUiStatusEvent>(OnSetAiNpcUiStatusEvent);
            EventBus.StartListeningEvent<VRMeeting.UI.Event.ClearAllAiNpcUiTextEvent>(OnClearAllAiNpcUiTextEvent);
            EventBus.StartListeningEvent<VRMeeting.UI.Event.UpdateAiSolutionNameOnUiEvent>(OnUpdateAiSolutionNameOnUiEvent);

            // The greeting is shown on every enable, so a reopened panel starts in its standby
            // look.
            chatUIView.ShowGreetingText();

            EventBus.StartListeningEvent<InformAiNpcUiOtherPanelOpenEvent>(OnInformAiNpcUiOtherPanelOpenEvent);
        }

        /// <summary>
        /// Standby and stop are raised before the handlers are removed, so this controller's own
        /// status handler still receives Standby, shows the greeting and resets lastStatus.
        /// </summary>
        private void OnDisable()
        {
            EventBus.TriggerEvent<SetAiNpcUiStatusEvent>(new SetAiNpcUiStatusEvent(AiSolutionStatus.Standby));
            EventBus.TriggerEvent<StopAssistantConversationEvent>(new StopAssistantConversationEvent(false, Hand.RIGHT));

            EventBus.StopListeningEvent<VRMeeting.UI.Event.CreateUserChatTextEvent>(OnCreateUserChatTextEvent);
            EventBus.StopListeningEvent<VRMeeting.UI.Event.CreateAiNpcChatTextEvent>(OnCreateAiNpcChatTextEvent);
            EventBus.StopListeningEvent<VRMeeting.UI.Event.AppendLatestUserChatTextEvent>(OnAppendLatestUserChatTextEvent);
            EventBus.StopListeningEvent<VRMeeting.UI.Event.AppendLatestAiNpcChatTextEvent>(OnAppendLatestAiNpcChatTextEvent);
            EventBus.StopListeningEvent<VRMeeting.UI.Event.SetAiNpcUiStatusEvent>(OnSetAiNpcUiStatusEvent);
            EventBus.StopListeningEvent<VRMeeting.UI.Event.ClearAllAiNpcUiTextEvent>(OnClearAllAiNpcUiTextEvent);
            EventBus.StopListeningEvent<VRMeeting.UI.Event.UpdateAiSolutionNameOnUiEvent>(OnUpdateAiSolutionNameOnUiEvent);

            Debug.Log("[NpcAiChatFullUiController][OnDisable] Clear AI history when UI closed");
            // History is cleared on every disable, so reopening the panel starts a new
            // conversation with the AI solution.
            AssistantManager.instance.ClearCurrentAiSolutionHistory();

            EventBus.StopListeningEvent<InformAiNpcUiOtherPanelOpenEvent>(OnInformAiNpcUiOtherPanelOpenEvent);
        }

        /// <summary>
        /// Unlike OnDisable, this also stops downloads, audio, response data and the audio wait.
        /// The handlers are already unsubscribed by this point, so the Standby status raised below
        /// reaches only other listeners.
        /// </summary>
        private void OnDestroy()
        {
            Debug.Log("[NpcAiChatFullUiController][OnDestroy][Enter]");
            EventBus.TriggerEvent<StopAssistantConversationEvent>(new StopAssistantConversationEvent(false, Hand.RIGHT));
            Debug.Log("[NpcAiChatFullUiController][OnDestroy] Try to stop NPC audio playing, downloading data handling, and handled response info");
            AssistantManager.instance.StopCurrentAiSolutionDownloadingData();
            AssistantManager.instance.AssistantUIController.ClearAudioSource(false);
            AssistantManager.instance.AssistantUIController.ClearResponseData();
            AssistantManager.instance.AssistantUIController.StopWaitAudioPlayingFinished();

            EventBus.TriggerEvent<SetAiNpcUiStatusEvent>(new SetAiNpcUiStatusEvent(AiSolutionStatus.Standby));
            Debug.Log("[NpcAiChatFullUiController][OnDestroy][Leave]");
        }

        /// <summary>
        /// Full mode: places the panel 1 unit from the NPC, 80 degrees to the NPC's left of its
        /// forward, at headset height. In non-VR mode it is then docked into the viewer panel, e.g.
        /// a 1920x1080 reference gives scale 1080*0.8/880 ≈ 0.982, x = 960 - 600*0.982/2 - 10 ≈
        /// 655.5 and y = 1080*0.06 = 64.8.
        /// </summary>
        public void SetupUiLocation(Transform inAiNpcTrans)
        {
            Debug.Log("[NpcAiChatFullUiController][SetupUiLocation][Enter]");
            Vector3 tempRoomCanvasPos = RotateAroundTransformForward(inAiNpcTrans, 1, -80);
            // Keeps the computed x and z but takes the headset's height, so the panel sits at the
            // user's eye level.
            tempRoomCanvasPos = new Vector3(tempRoomCanvasPos.x, VRSystem.instance.HmdManager.CameraHeadObj.transform.position.y, tempRoomCanvasPos.z);

            transform.position = tempRoomCanvasPos;

            // In non-VR mode the world position set above is replaced by local placement inside
            // the 2D canvas, if the viewer panel is found.
            if (VRSystem.instance.IsNonVRMode)
            {
                ViewerContentWindowPanelController tempViewerContentWindowPanelController = VRMeeting2DMenuManager.instance.GetComponentInChildren<ViewerContentWindowPanelController>();
                if (null != tempViewerContentWindowPanelController)
                {
                    UnityEngine.UI.CanvasScaler tempCanvasScaler = tempViewerContentWindowPanelController.transform.parent.GetComponent<UnityEngine.UI.CanvasScaler>();
                    float tempScaleFactor = 1;
                    float tempPosX = 340;
                    float tempPosY = 50;
                    if (null != tempCanvasScaler)
                    {
                        Debug.Log("[NpcAiChatFullUiController][SetupUiLocation] Screen.width : " + Screen.width.ToString() + " Screen.height : " + Screen.height.ToString());
                        Debug.Log("[NpcAiChatFullUiController][SetupUiLocation] tempCanvasScaler res : " + tempCanvasScaler.referenceResolution.ToString());
                        tempScaleFactor = tempCanvasScaler.referenceResolution.y * 0.8f/ 880.0f;
                        // A 640-wide reference uses a fixed x of 280 instead of the centring
                        // formula below.
                        if (tempCanvasScaler.referenceResolution.x == 640)
                        {
                            tempPosX = 280;
                            tempPosY = tempCanvasScaler.referenceResolution.y * 0.06f;
                        }
                        else
                        {
                            tempPosX = tempCanvasScaler.referenceResolution.x / 2 - 600 * tempScaleFactor / 2 - 10;
                            tempPosY = tempCanvasScaler.referenceResolution.y * 0.06f;
                        }
                    }
                    else
                    {
                        Debug.LogError("[NpcAiChatFullUiController][SetupUiLocation] tempCanvasScaler is null");
                        // Without a CanvasScaler, the same formula runs on the screen's pixel
                        // size, with a 15-unit margin and a fixed y of 50.
                        tempScaleFactor = Screen.height * 0.8f / 880.0f;
                        tempPosX = Screen.width / 2f - 600 * tempScaleFactor / 2 - 15;
                        tempPosY = 50;
                    }
                    // worldPositionStays is false so the local values below are taken directly in
                    // the viewer panel's space.
                    transform.SetParent(tempViewerContentWindowPanelController.transform, false);
                    transform.localPosition = new Vector3(tempPosX, tempPosY, 0.0f);
                    transform.localRotation = Quaternion.identity;
                    transform.localScale = new Vector3(tempScaleFactor, tempScaleFactor, tempScaleFactor);
                    chatUIView.SetCanvasByDevice();
                }
                else
                {
                    // When no viewer panel is found, the panel stays at the world position
                    // computed above.
                    Debug.LogError("[NpcAiChatFullUiController][SetupUiLocation] OnlineRoomStateCanvasController is null");
                }
            }
            
            // Leaving simple mode stops the facing coroutine, which would otherwise keep
            // overwriting the rotation every frame.
            if (null != uiFaceUserAvatarCoroutine)
            {
                StopCoroutine(uiFaceUserAvatarCoroutine);
                uiFaceUserAvatarCoroutine = null;
            }

            Debug.Log("[NpcAiChatFullUiController][SetupUiLocation][Leave]");
        }

        /// <summary>
        /// Simple mode: detaches the panel from any parent, undoing the non-VR docking, places it
        /// over the NPC at the fixed height with the NPC's rotation turned 180 degrees, then starts
        /// the facing coroutine.
        /// </summary>
        private void SetupSimpleModeUiPos(Transform inAiNpcTrans)
        {
            Debug.Log("[NpcAiChatFullUiController][SetupSimpleModeUiPos][Enter]");
            this.transform.SetParent(null);
            this.transform.position = new Vector3(inAiNpcTrans.position.x, SIMPLE_MODE_UI_HEIGHT, inAiNpcTrans.position.z);
            this.transform.rotation = inAiNpcTrans.rotation;
            this.transform.Rotate(0, 180, 0);

            if (VRSystem.instance.IsNonVRMode)
            {
                // The two scales differ because the panel keeps world units in VR, and in non-VR
                // it is scaled down after being detached from the canvas.
                this.transform.localScale = new Vector3(0.002f, 0.002f, 0.002f);
            }
            else
            {
                this.transform.localScale = new Vector3(1f, 1f, 1f);
            }
            

            // Stops any earlier coroutine first, so repeated switches to simple mode never leave
            // two coroutines fighting over the rotation.
            if (null != uiFaceUserAvatarCoroutine)
            {
                StopCoroutine(uiFaceUserAvatarCoroutine);
                uiFaceUserAvatarCoroutine = null;
            }
            uiFaceUserAvatarCoroutine = StartCoroutine(UiFaceUserAvatar());
            Debug.Log("[NpcAiChatFullUiController][SetupSimpleModeUiPos][Leave]");
        }

        /// <summary>
        /// Turn UI to user's avatar
        /// </summary>
        /// <returns></returns>
        private IEnumerator UiFaceUserAvatar()
        {
            // Runs once per frame until stopped by a mode switch. The headset point is flattened
            // to the panel's height, LookAt aims +Z at it and the 180-degree turn then points +Z
            // away from the user, matching the flip used when the panel is first placed.
            while (true)
            {
                Vector3 tempHmdPos = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
                tempHmdPos = new Vector3(tempHmdPos.x, SIMPLE_MODE_UI_HEIGHT, tempHmdPos.z);

                this.transform.LookAt(tempHmdPos);
                this.transform.Rotate(0, 180, 0);

                yield return null;
            }
        }

        /// <summary>
        /// Returns the point at radius along the center's forward, turned by angleDegrees about its
        /// up axis. With radius 1 and -80 degrees, the point 1 unit ahead swings 80 degrees to the
        /// left, still 1 unit away. A null center returns Vector3.zero, so the caller's panel ends
        /// up at the origin's x and z.
        /// </summary>
        private Vector3 RotateAroundTransformForward(Transform inCenterTransform, float radius, float angleDegrees)
        {
            if (null == inCenterTransform)
            {
                Debug.LogError("[NpcAiChatFullUiController][RotateAroundTransformForward] inCenterTransform is null");
                return Vector3.zero;
            }
            
            Vector3 tempCenterPos = inCenterTransform.position;
            // Get the world-space forward direction of the transform
            Vector3 forwardDirection = inCenterTransform.forward * radius;

            // Calculate the old position based on the current position and radius
            Vector3 tempPointIn90Degree = tempCenterPos + forwardDirection;

            // Create a rotation quaternion around the transform's up axis
            Quaternion rotation = Quaternion.AngleAxis(angleDegrees, inCenterTransform.up);

            // Rotate the direction vector
            Vector3 directionToRotate = tempPointIn90Degree - tempCenterPos;
            // The center is added and then subtracted, so the vector being rotated is just forward
            // times radius.
            Vector3 rotatedDirection = rotation * directionToRotate;

            // Calculate the new position after rotation
            Vector3 newPosition = tempCenterPos + rotatedDirection;

            return newPosition;
        }

        /// <summary>
        /// If the assistant is busy (Responding, Processing or Indeterminate), the current reply is
        /// torn down the same way as in OnDestroy before a new listening session starts, so old
        /// audio or data cannot overlap the new request.
        /// </summary>
        public void OnStartListeningButtonClick()
        {
            Debug.Log("[NpcAiChatFullUiController][OnStartListeningButtonClick][Enter]");

            if (lastStatus == AiSolutionStatus.Responding || lastStatus == AiSolutionStatus.Processing || lastStatus == AiSolutionStatus.Indeterminate)
            {
                Debug.Log("[NpcAiChatFullUiController][OnStartListeningButtonClick] Last status is : " + lastStatus.ToString() + ", stop conversation first");
                EventBus.TriggerEvent<StopAssistantConversationEvent>(new StopAssistantConversationEvent(false, Hand.RIGHT));
                Debug.Log("[NpcAiChatFullUiController][OnStartListeningButtonClick] Try to stop NPC audio playing, downloading data handling, and handled response info");
                AssistantManager.instance.StopCurrentAiSolutionDownloadingData();
                AssistantManager.instance.AssistantUIController.ClearAudioSource(false);
                AssistantManager.instance.AssistantUIController.ClearResponseData();
                AssistantManager.instance.AssistantUIController.StopWaitAudioPlayingFinished();
            }

            EventBus.TriggerEvent<StartAssistantConversationEvent>(new StartAssistantConversationEvent(false, Hand.RIGHT));
            // Listening is set through the bus rather than directly, so this controller's own
            // handler updates the icon and lastStatus like every other listener.
            EventBus.TriggerEvent<SetAiNpcUiStatusEvent>(new SetAiNpcUiStatusEvent(AiSolutionStatus.Listening));

            Debug.Log("[NpcAiChatFullUiController][OnStartListeningButtonClick][Leave]");
        }

        public void OnStopListeningButtonClick()
        {
            Debug.Log("[NpcAiChatFullUiController][OnStopListeningButtonClick][Enter]");

            // Standby is raised before the stop, so the greeting and icon change even if stopping
            // the conversation triggers further events.
            EventBus.TriggerEvent<SetAiNpcUiStatusEvent>(new SetAiNpcUiStatusEvent(AiSolutionStatus.Standby));
            EventBus.TriggerEvent<StopAssistantConversationEvent>(new StopAssistantConversationEvent(false, Hand.RIGHT));

            Debug.Log("[NpcAiChatFullUiController][OnStopListeningButtonClick][Leave]");
        }

        /// <summary>
        /// Opens the shared in-room keyboard. In non-VR mode only the language is set; in VR the
        /// key callback is registered only when the keyboard is in use, and OnKeyPress then mirrors
        /// keyboard text into the view.
        /// </summary>
        public void OnInputFieldSelect()
        {
            Debug.Log("[NpcAiChatFullUiController][OnInputFieldSelect][Enter]");
            if (null != keyboardSpawner)
            {
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetPrivate(false);
                keyboardSpawner.CreateOrReOpenInRoomKeyboard(null, CurrentKeyboardPlace.Room);
                if (VRSystem.instance.IsNonVRMode)
                {
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyboardLanguage(KeyboardLanguageType.VIEWER_CANVAS);
                }
                else if (keyboardSpawner.IsCurrentKeyboardUsed())
                {
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyPressedCallback(OnKeyPress);
                }
            }
            Debug.Log("[NpcAiChatFullUiController][OnInputFieldSelect][Leave] IsCurrentKeyboardVisible : " + ManagerComponent<MultiLanguageKeyboardManager>.Instance.IsCurrentKeyboardVisible()
                + ", CurrentKeyboardLanguageType : " + ManagerComponent<MultiLanguageKeyboardManager>.Instance.GetCurrentKeyboardLanguageType().ToString());
        }

        public void OnInputFieldDeSelect()
        {
            Debug.Log("[NpcAiChatFullUiController][OnInputFieldDeSelect][Enter]");
            if (null != keyboardSpawner)
            {
                keyboardSpawner.CloseInRoomKeyboard();
            }
            Debug.Log("[NpcAiChatFullUiController][OnInputFieldDeSelect][Leave]");
        }

        /// <summary>
        /// Same keyboard opening as OnInputFieldSelect, but without the non-VR language switch.
        /// </summary>
        public void OnChatTextFieldClick()
        {
            Debug.Log("[NpcAiChatFullUiController][OnChatTextFieldClick][Enter]");
            if (null != keyboardSpawner)
            {
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetPrivate(false);
                keyboardSpawner.CreateOrReOpenInRoomKeyboard(null, CurrentKeyboardPlace.Room);
                if (!VRSystem.instance.IsNonVRMode && keyboardSpawner.IsCurrentKeyboardUsed())
                {
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyPressedCallback(OnKeyPress);
                }
            }
            Debug.Log("[NpcAiChatFullUiController][OnChatTextFieldClick][Leave]");
        }

        /// <summary>
        /// End-edit also fires when the field loses focus; text is sent only if Return or keypad
        /// Enter went down in this frame.
        /// </summary>
        public void OnInputFieldEndEdit(string inStr)
        {
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                OnSendTextBtnClick();
            }
        }

        public void OnSwitchToKeyboardInputModeBtnClick()
        {
        }

        public void OnSwitchToListeningInputModeBtnClick()
        {
        }

        public void OnPasteBtnClick()
        {
            Debug.Log("[NpcAiChatFullUiController][OnPasteBtnClick][Enter]");
            if (null != chatUIView)
            {
                // Clipboard text is appended to the current input, not substituted for it, and is
                // not sent.
                chatUIView.AppendUserKeyboardInput(GUIUtility.systemCopyBuffer);
            }
            Debug.Log("[NpcAiChatFullUiController][OnPasteBtnClick][Leave]");
        }

        public void OnSendTextBtnClick()
        {
            string tempStr = chatUIView.GetUserKeyboardInput();
            // Null or empty input is dropped, so no empty request reaches the AI solution and the
            // flag stays unchanged.
            if (string.IsNullOrEmpty(tempStr))
            {
                Debug.Log("[NpcAiChatFullUiController][OnSendTextBtnClick] User input text is empty, ignore sending");
                return;
            }
            // Marked text-only before sending, so when the spoken reply finishes the handler
            // returns to standby instead of reopening the microphone.
            isLastSentTextOnly = true;
            AssistantManager.instance.SendTextToCurrentAiSolution(tempStr);

            chatUIView.ClearUserKeyboardInput();
        }

        public void OnToFullModeBtnClick() 
        {
            Debug.Log("[NpcAiChatFullUiController][OnToFullModeBtnClick][Enter]");

            // Full mode is always placed relative to the guide NPC avatar reported by the
            // assistant UI controller.
            SetupUiLocation(AssistantManager.instance.AssistantUIController.GetGuideNpcAvatarTransform());

            Debug.Log("[NpcAiChatFullUiController][OnToFullModeBtnClick][Leave]");
        }

        public void OnToSimpleModeBtnClick()
        {
            Debug.Log("[NpcAiChatFullUiController][OnToSimpleModeBtnClick][Enter]");
            SetupSimpleModeUiPos(AssistantManager.instance.AssistantUIController.GetGuideNpcAvatarTransform());
            Debug.Log("[NpcAiChatFullUiController][OnToSimpleModeBtnClick][Leave]");
        }

        /// <summary>
        /// Sends without setting isLastSentTextOnly, so after a reply to this text finishes the
        /// status handler restarts listening, unless an earlier text-only send left the flag set;
        /// the field is reactivated for the next entry.
        /// </summary>
        public void OnUserInputTextEndEdit(string inStr)
        {
            if(!string.IsNullOrEmpty(inStr))
            {
                AssistantManager.instance.SendTextToCurrentAiSolution(inStr);
                chatUIView.ClearUserKeyboardInput();
                chatUIView.SetUserInputActivate();
            }
                
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Every key raises a ClickEvent. OUTPUT and ENTER send, backspace and delete defer reading
        /// the text by one frame, and any other key copies the keyboard's current text into the
        /// view at once.
        /// </summary>
        private void OnKeyPress(MultiLanguageKeyboardBaseController.KeyType type, string text)
        {
            EventBus.TriggerEvent<ClickEvent>(new ClickEvent());
            if (type == MultiLanguageKeyboardBaseController.KeyType.OUTPUT ||
                type == MultiLanguageKeyboardBaseController.KeyType.ENTER) {
                OnSendTextBtnClick();
            } else if (type == MultiLanguageKeyboardBaseController.KeyType.BACKSPACE || type == MultiLanguageKeyboardBaseController.KeyType.DELETE)
            {
                StartCoroutine(DelayGetTextFromKeyboard());
            } else {
                chatUIView.SetUserKeyboardInput(ManagerComponent<MultiLanguageKeyboardManager>.Instance.GetText());
            }
        }

        private IEnumerator DelayGetTextFromKeyboard()
        {
            // Waits one frame, so the text is read after that frame's updates rather than inside
            // the key callback.
            yield return null;
            chatUIView.SetUserKeyboardInput(ManagerComponent<MultiLanguageKeyboardManager>.Instance.GetText());
        }

        /// <summary>
        /// A create event starts a new bubble, and the append handlers below extend the newest
        /// bubble of the same speaker.
        /// </summary>
        private void OnCreateUserChatTextEvent(VRMeeting.UI.Event.CreateUserChatTextEvent inEvent)
        {
            chatUIView.CreateSelfChatBubble(inEvent.text);
        }

        private void OnCreateAiNpcChatTextEvent(VRMeeting.UI.Event.CreateAiNpcChatTextEvent inEvent)
        {
            Debug.Log("[NpcAiChatFullUiController][OnCreateAiNpcChatTextEvent][Enter]");
            chatUIView.CreateNpcAiChatBubble(inEvent.text);
            Debug.Log("[NpcAiChatFullUiController][OnCreateAiNpcChatTextEvent][Leave]");
        }

        private void OnAppendLatestUserChatTextEvent(VRMeeting.UI.Event.AppendLatestUserChatTextEvent inEvent)
        {
            chatUIView.AppendCurSelfChatBubble(inEvent.text);
        }

        private void OnAppendLatestAiNpcChatTextEvent(VRMeeting.UI.Event.AppendLatestAiNpcChatTextEvent inEvent)
        {
            chatUIView.AppendCurNpcAiChatBubble(inEvent.text);
        }

        /// <summary>
        /// The icon first takes the new status; the switch may then override it. Processing or
        /// Responding stops the microphone. AudioPlayingFinished after a busy status either goes to
        /// standby (text-only) or restarts listening, e.g.
        /// Listening→Processing→Responding→AudioPlayingFinished with the flag false reopens the
        /// microphone for the next spoken turn.
        /// </summary>
        private void OnSetAiNpcUiStatusEvent(VRMeeting.UI.Event.SetAiNpcUiStatusEvent inEvent)
        {
            Debug.Log("[NpcAiChatFullUiController][OnSetAiNpcUiStatusEvent][Enter] status : " + inEvent.status.ToString());
            chatUIView.SetIconStatus(inEvent.status);
            switch (inEvent.status)
            {
                case AiSolutionStatus.Standby:
                    chatUIView.ShowGreetingText();
                    break;
                case AiSolutionStatus.Processing:
                case AiSolutionStatus.Responding:
                    EventBus.TriggerEvent<StopAssistantConversationEvent>(new StopAssistantConversationEvent(false, Hand.RIGHT));
                    chatUIView.OnStopListeningButtonClick();
                    break;
                case AiSolutionStatus.AudioPlayingFinished:
                    // Finished audio after any other status, such as Standby or Listening, changes
                    // nothing beyond the icon.
                    if (lastStatus == AiSolutionStatus.Processing || lastStatus == AiSolutionStatus.Responding || lastStatus == AiSolutionStatus.Indeterminate)
                    {
                        if (isLastSentTextOnly)
                        {
                            Debug.Log("[NpcAiChatFullUiController][OnSetAiNpcUiStatusEvent] isLastSentTextOnly is true, make the icon to StandBy status icon");
                            chatUIView.SetIconStatus(AiSolutionStatus.Standby);
                            // The name card is told Standby directly, since the status event
                            // itself still reports AudioPlayingFinished.
                            EventBus.TriggerEvent<SetAiNpcNameCardStatusEvent>(new SetAiNpcNameCardStatusEvent(AiSolutionStatus.Standby));
                        }
                        else
                        {
                            EventBus.TriggerEvent<StartAssistantConversationEvent>(new StartAssistantConversationEvent(false, Hand.RIGHT));
                            chatUIView.OnStartListeningButtonClick();
                        }
                        // Reset after either branch, so the text-only choice applies to one
                        // finished reply only.
                        isLastSentTextOnly = false;
                    }
                    break;
            }
            // Updated after the switch, so the checks above always compare with the previous
            // status.
            lastStatus = inEvent.status;
            Debug.Log("[NpcAiChatFullUiController][OnSetAiNpcUiStatusEvent][Leave]");
        }

        private void OnClearAllAiNpcUiTextEvent(VRMeeting.UI.Event.ClearAllAiNpcUiTextEvent inEvent)
        {
            // Removes every bubble; status and greeting are left as they are.
            chatUIView.ClearAllChatBubbles();
        }

        private void OnUpdateAiSolutionNameOnUiEvent(VRMeeting.UI.Event.UpdateAiSolutionNameOnUiEvent inEvent)
        {

        }

        /// <summary>
        /// Only in non-VR mode does another panel opening push this one into simple mode; in VR the
        /// panel keeps its place.
        /// </summary>
        private void OnInformAiNpcUiOtherPanelOpenEvent(InformAiNpcUiOtherPanelOpenEvent inEvent)
        {
            if(VRSystem.instance.IsNonVRMode)
            {
                OnToSimpleModeBtnClick();
                chatUIView.OnToSimpleModeBtnClick();
            }
            
        }

        /// <summary>
        /// Moves the panel and updates the view's mode controls together, the same pair of calls
        /// the other-panel handler makes.
        /// </summary>
        public void SwitchToSimpleMode()
        {
            Debug.Log("[NpcAiChatFullUiController][SwitchToSimpleMode][Enter]");
            OnToSimpleModeBtnClick();
            chatUIView.OnToSimpleModeBtnClick();
            Debug.Log("[NpcAiChatFullUiController][SwitchToSimpleMode][Leave]");
        }
        #endregion
    }
}
