/*
 * Pairs a placed scene object with the name, owner, creation date and ownership flag describing
 * it; every field is readonly, so an entry never changes after construction.
 */
using UnityEngine;

namespace VRMeeting.PlacedObjects
{
    /// <summary>
    /// An object placed in the room, as the placed-objects list shows it.
    /// </summary>
    public class PlacedObjectInfo
    {
        public readonly GameObject placedObject;
        public readonly string objectName;
        public readonly string ownerName;
        public readonly string creationDate;
        /// <summary>
        /// Taken as passed in; nothing here compares ownerName with the current user.
        /// </summary>
        public readonly bool isOwn;

        public PlacedObjectInfo( GameObject inPlacedObject, string inObjectName, string inOwnerName, string inCreationDate, bool inIsOwn )
        {
            placedObject = inPlacedObject;
            objectName = inObjectName;
            ownerName = inOwnerName;
            creationDate = inCreationDate;
            isOwn = inIsOwn;
        }
    }
}
