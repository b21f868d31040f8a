/*
 * Event holding a list of placed object infos; the field is readonly, but the list itself remains
 * mutable.
 */
using System.Collections.Generic;
using VRMeeting.PlacedObjects;

namespace VRMeeting.Events.PlacedObjects
{
    public class ReturnSharedModelPlacedInfosEvent
    {
        public readonly List<PlacedObjectInfo> placedObjectInfos;

        public ReturnSharedModelPlacedInfosEvent( List<PlacedObjectInfo> inPlacedObjectInfos )
        {
            placedObjectInfos = inPlacedObjectInfos;
        }
    }
}
