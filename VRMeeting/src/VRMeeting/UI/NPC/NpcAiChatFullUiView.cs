/*
 * Runs the chat panel for an AI NPC in two layouts: a full mode with a scrolling list of chat
 * bubbles and a voice or keyboard input area, and a simple mode that shows the latest NPC text and
 * a status icon. Callers create a bubble for the user or the NPC, then stream more text into the
 * latest bubble of that side. Every create or append restarts one coroutine that, a frame later,
 * scrolls the list so its bottom shows. chatBubbles and the two latest-bubble fields are the
 * shared state these methods work on. Status changes swap which icon animation is visible in both
 * layouts at once.
 */
using CommonComponent;
using SmartLocalization;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.AI;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.UI.NPC;
using VRMeeting.UI.Util;

namespace VRMeeting.UI.NPC
{
    public class NpcAiChatFullUiView : MonoBehaviour
    {
        [SerializeField]
        InteractButton fullModeStartButton;
        [SerializeField]
        InteractButton fullModeStopButton;

        [SerializeField]
        InteractButton simpleModeStartButton;
        [SerializeField]
        InteractButton simpleModeStopButton;

        [SerializeField]
        NpcAiChatBubbleController chatBubbleTemplate;
        /// <summary>
        /// Visible viewport of the list. Its height is compared with chatBubblesRoot's to decide
        /// whether the list overflows and must be scrolled.
        /// </summary>
        [SerializeField]
        RectTransform chatBubbleScrollViewRect;
        /// <summary>
        /// Parent of every created bubble. It needs a RectTransform, which the scroll coroutine
        /// reads for the content height.
        /// </summary>
        [SerializeField]
        Transform chatBubblesRoot;

        [SerializeField]
        Canvas fullModeCanvas;
        [SerializeField]
        Canvas simpleModeCanvas;

        [SerializeField]
        GameObject listeningModeUiRoot;
        [SerializeField]
        GameObject keyboardModeUiRoot;
        [SerializeField]
        TMP_InputField userInput;
        [SerializeField]
        TextMeshProUGUI textUnderUserInput;

        [SerializeField]
        GameObject fullModeRootGo;
        [SerializeField]
        GameObject simpleModeRootGo;
        /// <summary>
        /// Mirrors only the newest NPC text. Both create and append overwrite it with the incoming
        /// string, so after an append it holds just the appended piece, not the whole bubble.
        /// </summary>
        [SerializeField]
        TextMeshProUGUI simpleModeNpcText;

        // AI status icons
        [SerializeField]
        GameObject aiStandbyIcon;
        [SerializeField]
        ManualSpriteAnimator aiListeningStatusSpriteAnim;
        [SerializeField]
        ManualSpriteAnimator aiProcessingStatusSpriteAnim;
        [SerializeField]
        ManualSpriteAnimator aiRespondingStatusSpriteAnim;

        // AI status icons in simple mode
        [SerializeField]
        GameObject simpleModeAiStatusIconRootGo;
        [SerializeField]
        ManualSpriteAnimator simpleModeAiStandbyStatusSpriteAnim;
        [SerializeField]
        ManualSpriteAnimator simpleModeAiListeningStatusSpriteAnim;
        [SerializeField]
        ManualSpriteAnimator simpleModeAiProcessingStatusSpriteAnim;
        [SerializeField]
        ManualSpriteAnimator simpleModeAiRespondingStatusSpriteAnim;


        /// <summary>
        /// Targets of the AppendCur methods. Each is replaced when CreateChatBubble makes a bubble
        /// for that side, so appends go to the newest bubble of the user or the NPC.
        /// </summary>
        NpcAiChatBubbleController latestSelfChatBubble;
        NpcAiChatBubbleController latestNpcAiChatBubble;

        /// <summary>
        /// Handle of the pending scroll. Callers stop it before starting a new one, so several
        /// updates in one frame end in a single scroll.
        /// </summary>
        Coroutine autoMoveChatBubbleContentDownToBottomCoroutine;

        /// <summary>
        /// Becomes true the first time RefreshInputFieldText gets past its delay. After that, the
        /// coroutine returns at once.
        /// </summary>
        bool shownFullMode;
        Coroutine refreshInputFieldTextCoroutine;

        /// <summary>
        /// Holds every bubble that CreateChatBubble records, in creation order. ClearAllChatBubbles
        /// destroys these.
        /// </summary>
        List<NpcAiChatBubbleController> chatBubbles = new List<NpcAiChatBubbleController>();


        /// <summary>
        /// User-side counterpart of CreateNpcAiChatBubble. It does not touch the simple-mode text.
        /// </summary>
        public void CreateSelfChatBubble( string inStr )
        {
            Debug.Log( "[NpcAiChatFullUiView][CreateSelfChatBubble][Enter]" );

            CreateChatBubble( false, inStr );

            if( null != autoMoveChatBubbleContentDownToBottomCoroutine )
            {
                StopCoroutine( autoMoveChatBubbleContentDownToBottomCoroutine );
                autoMoveChatBubbleContentDownToBottomCoroutine = null;
            }
            autoMoveChatBubbleContentDownToBottomCoroutine = StartCoroutine( AutoMoveChatBubbleContentDownToBottom() );

            Debug.Log( "[NpcAiChatFullUiView][CreateSelfChatBubble][Leave]" );
        }

        /// <summary>
        /// Adds text to the latest user bubble. If no user bubble has been created yet, the text is
        /// dropped, though the scroll still restarts.
        /// </summary>
        public void AppendCurSelfChatBubble( string inStr )
        {
            Debug.Log( "[NpcAiChatFullUiView][AppendCurSelfChatBubble][Enter]" );

            if( null != latestSelfChatBubble )
            {
                latestSelfChatBubble.AppendChatText( inStr );
            }

            if( null != autoMoveChatBubbleContentDownToBottomCoroutine )
            {
                StopCoroutine( autoMoveChatBubbleContentDownToBottomCoroutine );
                autoMoveChatBubbleContentDownToBottomCoroutine = null;
            }
            autoMoveChatBubbleContentDownToBottomCoroutine = StartCoroutine( AutoMoveChatBubbleContentDownToBottom() );

            Debug.Log( "[NpcAiChatFullUiView][AppendCurSelfChatBubble][Leave]" );
        }

        /// <summary>
        /// Creates an NPC bubble and also puts the same text in the simple-mode label, so both
        /// layouts show the new reply.
        /// </summary>
        public void CreateNpcAiChatBubble( string inStr )
        {
            Debug.Log( "[NpcAiChatFullUiView][CreateNpcAiChatBubble][Enter]" );

            CreateChatBubble( true, inStr );

            if( null != simpleModeNpcText )
            {
                simpleModeNpcText.text = inStr;
            }

            if( null != autoMoveChatBubbleContentDownToBottomCoroutine )
            {
                StopCoroutine( autoMoveChatBubbleContentDownToBottomCoroutine );
                autoMoveChatBubbleContentDownToBottomCoroutine = null;
            }
            autoMoveChatBubbleContentDownToBottomCoroutine = StartCoroutine( AutoMoveChatBubbleContentDownToBottom() );

            Debug.Log( "[NpcAiChatFullUiView][CreateNpcAiChatBubble][Leave]" );
        }

        /// <summary>
        /// Takes the localized greeting from LanguageManager and makes it an ordinary NPC bubble.
        /// It then sets the icons to standby, and that call also hides the simple-mode text just
        /// written.
        /// </summary>
        public void ShowGreetingText()
        {
            Debug.Log( "[NpcAiChatFullUiView][ShowGreetingText][Enter]" );

            string greetingText = LanguageManager.Instance.GetTextValue( "STRING_AI_NPC_Default_Greetings" );

            CreateNpcAiChatBubble( greetingText );

            SetIconStatus( AiSolutionStatus.Standby );

            Debug.Log( "[NpcAiChatFullUiView][ShowGreetingText][Leave]" );
        }

        /// <summary>
        /// Follows the same null rule as AppendCurSelfChatBubble: with no NPC bubble yet, the text
        /// reaches only the simple-mode label.
        /// </summary>
        public void AppendCurNpcAiChatBubble( string inStr )
        {
            Debug.Log( "[NpcAiChatFullUiView][AppendCurNpcAiChatBubble][Enter]" );

            if( null != latestNpcAiChatBubble )
            {
                latestNpcAiChatBubble.AppendChatText( inStr );
            }

            if( null != simpleModeNpcText )
            {
                simpleModeNpcText.text = inStr;
            }

            if( null != autoMoveChatBubbleContentDownToBottomCoroutine )
            {
                StopCoroutine( autoMoveChatBubbleContentDownToBottomCoroutine );
                autoMoveChatBubbleContentDownToBottomCoroutine = null;
            }
            autoMoveChatBubbleContentDownToBottomCoroutine = StartCoroutine( AutoMoveChatBubbleContentDownToBottom() );

            Debug.Log( "[NpcAiChatFullUiView][AppendCurNpcAiChatBubble][Leave]" );
        }

        /// <summary>
        /// Copies the template, parents the copy under chatBubblesRoot and fills it in. A missing
        /// template or root logs an error and creates nothing.
        /// </summary>
        void CreateChatBubble( bool isNpc, string inStr )
        {
            Debug.Log( "[NpcAiChatFullUiView][CreateChatBubble][Enter]" );

            if( null == chatBubbleTemplate )
            {
                Debug.LogError( "[NpcAiChatFullUiView][CreateChatBubble][Leave] chatBubbleTemplate is null" );
                return;
            }
            if( null == chatBubblesRoot )
            {
                Debug.LogError( "[NpcAiChatFullUiView][CreateChatBubble][Leave] chatBubblesRoot is null" );
                return;
            }

            // Instantiate copies the template's active state as well, which is why the copy is
            // activated explicitly below.
            GameObject newChatBubble = UnityEngine.Object.Instantiate( chatBubbleTemplate.gameObject );
            if( null != newChatBubble )
            {
                // Passing false keeps the copy's local position, rotation and scale instead of
                // preserving its world placement, so it lays out as a child of the list.
                newChatBubble.transform.SetParent( chatBubblesRoot, false );

                NpcAiChatBubbleController newChatBubbleCtrl = newChatBubble.GetComponent<NpcAiChatBubbleController>();
                // The time label uses the 12-hour "hh:mm:ss tt" pattern. For example, 15:07:45
                // shows as 03:07:45 PM under an English culture.
                if( null != newChatBubbleCtrl )
                {
                    // active
                    newChatBubbleCtrl.gameObject.SetActive( true );
                    // selected by npc or user
                    newChatBubbleCtrl.SelectChatBubble( isNpc );
                    // append text
                    newChatBubbleCtrl.AppendChatText( inStr );
                    // update time
                    newChatBubbleCtrl.UpdateTimeText( DateTime.Now.ToString( "hh:mm:ss tt" ) );

                    chatBubbles.Add( newChatBubbleCtrl );

                    // Only NPC bubbles get an avatar head image. The bubble is recorded as the
                    // latest of its side so that later appends reach it.
                    if( true == isNpc )
                    {
                        newChatBubbleCtrl.UpdateAvatarHeadImage();

                        latestNpcAiChatBubble = newChatBubbleCtrl;
                    }
                    else
                    {
                        latestSelfChatBubble = newChatBubbleCtrl;
                    }
                }
                else
                {
                    Debug.LogError( "[NpcAiChatFullUiView][CreateChatBubble] Instantiate chatBubbleTemplate failed, unable to get NpcAiChatBubbleController" );
                }
            }
            else
            {
                Debug.LogError( "[NpcAiChatFullUiView][CreateChatBubble] Instantiate chatBubbleTemplate failed" );
            }

            Debug.Log( "[NpcAiChatFullUiView][CreateChatBubble][Leave]" );
        }

        /// <summary>
        /// Waiting a frame lets the layout take in the bubble just added or lengthened before any
        /// heights are read.
        /// </summary>
        IEnumerator AutoMoveChatBubbleContentDownToBottom()
        {
            Debug.Log( "[NpcAiChatFullUiView][AutoMoveChatBubbleContentDownToBottom][Enter]" );

            // wait for one frame
            yield return null;

            RectTransform chatBubblesRootRectTransform = chatBubblesRoot.GetComponent<RectTransform>();
            if( ( null != chatBubblesRootRectTransform ) && ( null != chatBubbleScrollViewRect ) )
            {
                // If the content is taller than the viewport, its local y is set to the overflow.
                // Content 900 high in a 600 viewport gives y = 300, and content that fits is left
                // where it is.
                if( chatBubblesRootRectTransform.rect.height > chatBubbleScrollViewRect.rect.height )
                {
                    Debug.Log( "[NpcAiChatFullUiView][AutoMoveChatBubbleContentDownToBottom] try to scroll to bottom" );
                    chatBubblesRootRectTransform.localPosition = new Vector3( chatBubblesRootRectTransform.localPosition.x, chatBubblesRootRectTransform.rect.height - chatBubbleScrollViewRect.rect.height, chatBubblesRootRectTransform.localPosition.z );
                }
            }

            Debug.Log( "[NpcAiChatFullUiView][AutoMoveChatBubbleContentDownToBottom][Leave]" );
        }

        /// <summary>
        /// Destroys every tracked bubble and empties the list. Destroy takes effect at the end of
        /// the frame, so the objects remain until then.
        /// </summary>
        public void ClearAllChatBubbles()
        {
            Debug.Log( "[NpcAiChatFullUiView][ClearAllChatBubbles][Enter]" );

            for( int i = 0; i < chatBubbles.Count; ++i )
            {
                UnityEngine.Object.Destroy( chatBubbles[i].gameObject );
            }
            chatBubbles.Clear();

            Debug.Log( "[NpcAiChatFullUiView][ClearAllChatBubbles][Leave]" );
        }

        /// <summary>
        /// Shows the stop button and hides the start button in both layouts so the two stay in
        /// step. OnStopListeningButtonClick reverses this.
        /// </summary>
        public void OnStartListeningButtonClick()
        {
            Debug.Log( "[NpcAiChatFullUiView][OnStartListeningButtonClick][Enter]" );

            fullModeStopButton?.gameObject.SetActive( true );
            fullModeStartButton?.gameObject.SetActive( false );

            simpleModeStopButton?.gameObject.SetActive( true );
            simpleModeStartButton?.gameObject.SetActive( false );

            Debug.Log( "[NpcAiChatFullUiView][OnStartListeningButtonClick][Leave]" );
        }

        public void OnStopListeningButtonClick()
        {
            Debug.Log( "[NpcAiChatFullUiView][OnStopListeningButtonClick][Enter]" );

            fullModeStartButton?.gameObject.SetActive( true );
            fullModeStopButton?.gameObject.SetActive( false );

            simpleModeStartButton?.gameObject.SetActive( true );
            simpleModeStopButton?.gameObject.SetActive( false );

            Debug.Log( "[NpcAiChatFullUiView][OnStopListeningButtonClick][Leave]" );
        }

        /// <summary>
        /// Only one input area is active at a time, and these two methods swap which one it is.
        /// </summary>
        public void OnSwitchToKeyboardInputModeBtnClick()
        {
            listeningModeUiRoot.gameObject.SetActive( false );
            keyboardModeUiRoot.gameObject.SetActive( true );
        }

        public void OnSwitchToListeningInputModeBtnClick()
        {
            listeningModeUiRoot.gameObject.SetActive( true );
            keyboardModeUiRoot.gameObject.SetActive( false );
        }

        /// <summary>
        /// Bubbles may have been added while the full layout was hidden, so the scroll is redone
        /// once the layout is active. The input-field refresh is also restarted;
        /// RefreshInputFieldText explains why it acts only once.
        /// </summary>
        public void OnToFullModeBtnClick()
        {
            fullModeRootGo.SetActive( true );
            simpleModeRootGo.SetActive( false );

            if( null != autoMoveChatBubbleContentDownToBottomCoroutine )
            {
                StopCoroutine( autoMoveChatBubbleContentDownToBottomCoroutine );
                autoMoveChatBubbleContentDownToBottomCoroutine = null;
            }
            autoMoveChatBubbleContentDownToBottomCoroutine = StartCoroutine( AutoMoveChatBubbleContentDownToBottom() );

            if( null != refreshInputFieldTextCoroutine )
            {
                StopCoroutine( refreshInputFieldTextCoroutine );
                refreshInputFieldTextCoroutine = null;
            }
            refreshInputFieldTextCoroutine = StartCoroutine( RefreshInputFieldText() );
        }

        /// <summary>
        /// Only swaps which root is active. Nothing is scrolled or refreshed.
        /// </summary>
        public void OnToSimpleModeBtnClick()
        {
            fullModeRootGo.SetActive( false );
            simpleModeRootGo.SetActive( true );
        }

        /// <summary>
        /// Non-VR mode keeps both canvases at unit scale. Otherwise both shrink by 0.0012, so a
        /// canvas 1000 units wide spans 1.2 world units.
        /// </summary>
        public void SetCanvasByDevice()
        {
            if( true == CommonComponent.VRSystem.instance.IsNonVRMode )
            {
                fullModeCanvas.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
                simpleModeCanvas.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
            }
            else
            {
                fullModeCanvas.transform.localScale = new Vector3( 0.0012f, 0.0012f, 0.0012f );
                simpleModeCanvas.transform.localScale = new Vector3( 0.0012f, 0.0012f, 0.0012f );
            }
        }

        /// <summary>
        /// Reading, overwriting and clearing all work directly on userInput.text and need the field
        /// to be assigned.
        /// </summary>
        public string GetUserKeyboardInput()
        {
            return userInput.text;
        }

        public void SetUserKeyboardInput( string inStr )
        {
            userInput.text = inStr;
        }

        /// <summary>
        /// An empty field takes inStr as is; otherwise inStr is appended, so "Hel" followed by "lo"
        /// gives "Hello". Each call starts its own ReActiveInputField run.
        /// </summary>
        public void AppendUserKeyboardInput( string inStr )
        {
            if( true == string.IsNullOrEmpty( userInput.text ) )
            {
                userInput.text = inStr;
            }
            else
            {
                userInput.text += inStr;
            }

            StartCoroutine( ReActiveInputField() );
        }

        /// <summary>
        /// Between the two yields, the field stays inactive for one whole frame before it is turned
        /// back on.
        /// </summary>
        IEnumerator ReActiveInputField()
        {
            yield return null;

            // It seems that the caret will vanish if text Set on inputfield directly, so there is workaround to do it twice and activate it again
            userInput.gameObject.SetActive( false );

            yield return null;

            userInput.gameObject.SetActive( true );
        }

        public void ClearUserKeyboardInput()
        {
            userInput.text = string.Empty;
        }

        /// <summary>
        /// ActivateInputField gives the TMP field focus so that typed keys go into it.
        /// </summary>
        public void SetUserInputActivate()
        {
            userInput.ActivateInputField();
        }

        /// <summary>
        /// Every icon in both layouts is turned off first, so after the switch at most one status
        /// icon per layout is visible.
        /// </summary>
        public void SetIconStatus( AiSolutionStatus inStatus )
        {
            Debug.Log( "[NpcAiChatFullUiView][SetIconStatus][Enter] inStatus : " + inStatus.ToString() );

            aiStandbyIcon?.SetActive( false );
            aiListeningStatusSpriteAnim?.gameObject.SetActive( false );
            aiProcessingStatusSpriteAnim?.gameObject.SetActive( false );
            aiRespondingStatusSpriteAnim?.gameObject.SetActive( false );

            simpleModeAiStandbyStatusSpriteAnim?.gameObject.SetActive( false );
            simpleModeAiListeningStatusSpriteAnim?.gameObject.SetActive( false );
            simpleModeAiProcessingStatusSpriteAnim?.gameObject.SetActive( false );
            simpleModeAiRespondingStatusSpriteAnim?.gameObject.SetActive( false );

            // Listening and AudioPlayingFinished share the listening animation, and Standby or any
            // value not listed falls to the standby default. Every case shows the simple-mode icon
            // root and hides the simple-mode NPC text.
            switch( inStatus )
            {
                case AiSolutionStatus.Listening:
                case AiSolutionStatus.AudioPlayingFinished:
                    aiListeningStatusSpriteAnim?.gameObject.SetActive( true );
                    aiListeningStatusSpriteAnim?.Play();

                    simpleModeAiStatusIconRootGo?.SetActive( true );
                    simpleModeAiListeningStatusSpriteAnim?.gameObject.SetActive( true );
                    simpleModeAiListeningStatusSpriteAnim?.Play();

                    simpleModeNpcText.gameObject.SetActive( false );

                    break;
                case AiSolutionStatus.Processing:
                    aiProcessingStatusSpriteAnim?.gameObject.SetActive( true );
                    aiProcessingStatusSpriteAnim?.Play();

                    simpleModeAiStatusIconRootGo?.SetActive( true );
                    simpleModeAiProcessingStatusSpriteAnim?.gameObject.SetActive( true );
                    simpleModeAiProcessingStatusSpriteAnim?.Play();

                    simpleModeNpcText.gameObject.SetActive( false );

                    break;
                case AiSolutionStatus.Responding:
                    aiRespondingStatusSpriteAnim?.gameObject.SetActive( true );
                    aiRespondingStatusSpriteAnim?.Play();

                    simpleModeAiStatusIconRootGo?.SetActive( true );
                    simpleModeAiRespondingStatusSpriteAnim?.gameObject.SetActive( true );
                    simpleModeAiRespondingStatusSpriteAnim?.Play();

                    simpleModeNpcText.gameObject.SetActive( false );

                    break;
                default:
                    // The full-mode standby indicator is a plain object with no animation to play,
                    // unlike the simple-mode one.
                    aiStandbyIcon?.SetActive( true );

                    simpleModeAiStatusIconRootGo?.SetActive( true );
                    simpleModeAiStandbyStatusSpriteAnim?.gameObject.SetActive( true );
                    simpleModeAiStandbyStatusSpriteAnim?.Play();

                    simpleModeNpcText.gameObject.SetActive( false );

                    break;
            }


            Debug.Log( "[NpcAiChatFullUiView][SetIconStatus][Leave]" );
        }

        /// <summary>
        /// Does its work once per component. A press within 0.1 s of the last one stops that run
        /// and starts a new one that waits again. Once a run passes the delay, shownFullMode makes
        /// every later run exit at once. The work itself empties the input and sets the text under
        /// it to opaque white.
        /// </summary>
        IEnumerator RefreshInputFieldText()
        {
            if( true == shownFullMode )
            {
                yield break;
            }

            // Delay to fix the ime problem
            yield return new WaitForSeconds( 0.1f );

            // Set after the delay, so a run stopped by a second press does not leave it set.
            shownFullMode = true;

            if( null != userInput )
            {
                userInput.text = string.Empty;
                textUnderUserInput.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
            }
        }

    }
}
