/*
 * Payload classes for UI events sent over EventBus, where the event's type decides which listeners
 * run. Each payload field is readonly and set only in its constructor, so one listener cannot
 * change what another receives. Two of the classes carry no data at all.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.AI;

namespace VRMeeting.UI.Event
{

    /// <summary>
    /// The name card treats this event according to whether an assistant conversation has started,
    /// while SetAiNpcNameCardStatusEvent below is applied regardless.
    /// </summary>
    public class SetAiNpcUiStatusEvent
    {
        public readonly AiSolutionStatus status;
        public SetAiNpcUiStatusEvent( AiSolutionStatus inStatus )
        {
            status = inStatus;
        }
    }


    public class SetAiNpcNameCardStatusEvent
    {
        public readonly AiSolutionStatus status;
        public SetAiNpcNameCardStatusEvent( AiSolutionStatus inStatus )
        {
            status = inStatus;
        }
    }


    public class CreateUserChatTextEvent
    {
        public readonly string text;

        public CreateUserChatTextEvent( string inText )
        {
            text = inText;
        }
    }


    public class CreateAiNpcChatTextEvent
    {
        public readonly string text;

        public CreateAiNpcChatTextEvent( string inText )
        {
            text = inText;
        }
    }


    public class AppendLatestUserChatTextEvent
    {
        public readonly string text;

        public AppendLatestUserChatTextEvent( string inText )
        {
            text = inText;
        }
    }


    public class AppendLatestAiNpcChatTextEvent
    {
        public readonly string text;

        public AppendLatestAiNpcChatTextEvent( string inText )
        {
            text = inText;
        }
    }


    /// <summary>
    /// Has no fields, because sending the event is itself the whole message.
    /// </summary>
    public class ClearAllAiNpcUiTextEvent
    {

    }


    public class InformAiNpcUiOtherPanelOpenEvent
    {

    }


    public class UpdateAiSolutionNameOnUiEvent
    {
        public readonly string solutionName;

        public UpdateAiSolutionNameOnUiEvent( string inSolutionName )
        {
            solutionName = inSolutionName;
        }
    }

}
