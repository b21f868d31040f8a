using System;

namespace CommonComponent.WebService.Entities
{
    /// <summary>
    /// One model still open in the room's content list.
    /// </summary>
    [Serializable]
    public class UpdateContentRoomDataCoOwnerIds
    {
        public long id;
    }
}
