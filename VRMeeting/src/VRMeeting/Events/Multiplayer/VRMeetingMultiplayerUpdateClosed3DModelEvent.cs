/*
 * Event holding one list reference: the readonly field pins which list it is, but that list's
 * items stay mutable.
 */
using CommonComponent.WebService.Entities;
using System.Collections.Generic;

namespace VRMeeting.Events.Multiplayer
{
    public class VRMeetingMultiplayerUpdateClosed3DModelEvent
    {
        public readonly List<UpdateContentRoomDataCoOwnerIds> urdList;

        public VRMeetingMultiplayerUpdateClosed3DModelEvent( List<UpdateContentRoomDataCoOwnerIds> inUrdList )
        {
            urdList = inUrdList;
        }
    }
}
