/*
 * Holds the data of one placed shared model, set once in the constructor. The model object, name,
 * owner name, creation date and whether it is the user's own go to PlacedObjectInfo. The readonly
 * fields keep the model-specific values.
 */
using UnityEngine;

namespace VRMeeting.PlacedObjects
{
    /// <summary>
    /// A shared 3D model in the placed-objects list. modelMemoryUsageMB is -1 when it could not be
    /// estimated.
    /// </summary>
    public class SharedModelPlacedInfo : PlacedObjectInfo
    {
        public readonly string modelControlOwner;
        public readonly string fileType;
        public readonly long id;
        public readonly bool isPolygonStreaming;
        public readonly float modelMemoryUsageMB;
        public readonly long fileSize;
        public readonly int displayGroup;

        /// <summary>
        /// inModelControlOwner comes just before inOwnerName and both are strings, so a call that
        /// swaps them still compiles. Only inOwnerName reaches the base class.
        /// </summary>
        public SharedModelPlacedInfo( GameObject inModel, string inObjectName, string inModelControlOwner, string inOwnerName, string inCreationDate, string inFileType, bool inIsOwn, long inId, bool inIsPolygonStreaming, float inModelMemoryUsageMB, long inFileSize, int inDisplayGroup )
            : base( inModel, inObjectName, inOwnerName, inCreationDate, inIsOwn )
        {
            modelControlOwner = inModelControlOwner;
            fileType = inFileType;
            id = inId;
            isPolygonStreaming = inIsPolygonStreaming;
            modelMemoryUsageMB = inModelMemoryUsageMB;
            fileSize = inFileSize;
            displayGroup = inDisplayGroup;
        }
    }
}
