/*
 * Controls the NPC's floating name tag. It turns toward the player's head camera every frame and
 * shows one of two backgrounds: bgImage for Standby and AudioPlayingFinished, whiteBgImage for the
 * rest. Status events move it between the two, while a flag set by the assistant conversation
 * start and stop events changes how the general UI status event is read. Name-card status events
 * apply the same mapping without checking the flag.
 */
using CommonComponent;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.AI;
using VRMeeting.Events.Assistant;
using VRMeeting.UI.Event;

namespace VRMeeting.UI.NPC
{
    public class NpcAiNameCardController : MonoBehaviour
    {
        [SerializeField]
        TextMeshProUGUI npcNameText;

        [SerializeField]
        Image bgImage;

        [SerializeField]
        Image whiteBgImage;

        /// <summary>
        /// True between a StartAssistantConversationEvent and the next
        /// StopAssistantConversationEvent, and false at start.
        /// </summary>
        bool isAssistantConversationStarted;


        /// <summary>
        /// The conversation events are heard for the tag's whole life, so the flag is still right
        /// when a hidden tag is shown again.
        /// </summary>
        private void Awake()
        {
            EventBus.StartListeningEvent<StartAssistantConversationEvent>( OnStartAssistantConversationEvent );
            EventBus.StartListeningEvent<StopAssistantConversationEvent>( OnStopAssistantConversationEvent );
        }


        private void OnDestroy()
        {
            EventBus.StopListeningEvent<StartAssistantConversationEvent>( OnStartAssistantConversationEvent );
            EventBus.StopListeningEvent<StopAssistantConversationEvent>( OnStopAssistantConversationEvent );
        }


        /// <summary>
        /// Subscribing here and unsubscribing in OnDisable keeps the status handlers off the bus
        /// while the tag is hidden. Each enable also resets the tag to the busy look.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<SetAiNpcUiStatusEvent>( OnSetAiNpcUiStatusEvent );
            EventBus.StartListeningEvent<SetAiNpcNameCardStatusEvent>( OnSetAiNpcNameCardStatusEvent );

            whiteBgImage.gameObject.SetActive( true );
            bgImage.gameObject.SetActive( false );
        }


        private void OnDisable()
        {
            EventBus.StopListeningEvent<SetAiNpcUiStatusEvent>( OnSetAiNpcUiStatusEvent );
            EventBus.StopListeningEvent<SetAiNpcNameCardStatusEvent>( OnSetAiNpcNameCardStatusEvent );
        }


        /// <summary>
        /// Ignored when npcNameText is not assigned.
        /// </summary>
        public void SetNpcName( string inStr )
        {
            if( null != npcNameText )
            {
                npcNameText.text = inStr;
            }
        }


        /// <summary>
        /// Aims at the camera's x and z at a fixed height of 2.1, so a camera at (3, 1.6, 5) gives
        /// the target (3, 2.1, 5). LookAt turns local forward toward that point, and the 180° turn
        /// about local Y then leaves it pointing away from the viewer.
        /// </summary>
        private void Update()
        {
            Vector3 targetPosition = CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
            targetPosition = new Vector3( targetPosition.x, 2.1f, targetPosition.z );
            transform.LookAt( targetPosition );
            transform.Rotate( 0, 180, 0 );
        }

        /// <summary>
        /// Before a conversation starts, only AudioPlayingFinished shows bgImage, and Standby keeps
        /// whiteBgImage. For example, Standby gives the white background before the start and
        /// bgImage after it.
        /// </summary>
        void OnSetAiNpcUiStatusEvent( SetAiNpcUiStatusEvent inEvent )
        {
            Debug.Log( "[NpcAiNameCardController][OnSetAiNpcUiStatusEvent][Enter] status : " + inEvent.status.ToString() );

            // 開始問診之前仍需要正確顯示原本的州塔，且播放中表單需要轉灰，故在沒有
            if( false == isAssistantConversationStarted  )
            {
                // 播放完畢，背景變成可按狀態
                if( inEvent.status == AiSolutionStatus.AudioPlayingFinished )
                {
                    whiteBgImage.gameObject.SetActive( false );
                    bgImage.gameObject.SetActive( true );
                }
                else
                // 不為播放完畢，背景變成不可按狀態，但此分支仍可能是開始問診之前，故文字顯示待機
                {
                    whiteBgImage.gameObject.SetActive( true );
                    bgImage.gameObject.SetActive( false );

                    Debug.Log( "[NpcAiNameCardController][OnSetAiNpcUiStatusEvent][Leave] Not started, treat it as standby status" );
                }

                return;
            }



            // status change
            switch( inEvent.status )
            {
                // 需要可按
                case AiSolutionStatus.Standby:
                // Both states share the bgImage look. Every other status reaches the default and
                // restores whiteBgImage.
                case AiSolutionStatus.AudioPlayingFinished:
                    {
                        whiteBgImage.gameObject.SetActive( false );
                        bgImage.gameObject.SetActive( true );
                        break;
                    }
                // 不可按
                default:
                    {
                        whiteBgImage.gameObject.SetActive( true );
                        bgImage.gameObject.SetActive( false );
                        break;
                    }
            }

            Debug.Log( "[NpcAiNameCardController][OnSetAiNpcUiStatusEvent][Leave]" );
        }
        /// <summary>
        /// Applies the post-start mapping of the handler above at all times, so senders can set the
        /// tag's background even before a conversation starts.
        /// </summary>
        void OnSetAiNpcNameCardStatusEvent( SetAiNpcNameCardStatusEvent inEvent )
        {
            Debug.Log( "[NpcAiNameCardController][OnSetAiNpcNameCardStatusEvent][Enter]  status : " + inEvent.status.ToString() );

            // status change
            switch( inEvent.status )
            {
                // 需要可按
                case AiSolutionStatus.Standby:
                case AiSolutionStatus.AudioPlayingFinished:
                    {
                        whiteBgImage.gameObject.SetActive( false );
                        bgImage.gameObject.SetActive( true );
                        break;
                    }
                // 不可按
                default:
                    {
                        whiteBgImage.gameObject.SetActive( true );
                        bgImage.gameObject.SetActive( false );
                        break;
                    }
            }

            Debug.Log( "[NpcAiNameCardController][OnSetAiNpcNameCardStatusEvent][Leave]" );
        }

        /// <summary>
        /// Only flips the flag. The backgrounds keep their look until the next status event
        /// arrives.
        /// </summary>
        void OnStartAssistantConversationEvent( StartAssistantConversationEvent inEvent )
        {
            isAssistantConversationStarted = true;
        }

        void OnStopAssistantConversationEvent( StopAssistantConversationEvent inEvent )
        {
            isAssistantConversationStarted = false;
        }
    }
}
