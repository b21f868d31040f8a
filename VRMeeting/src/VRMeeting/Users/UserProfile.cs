/*
 * A user's id and name, filled from the signed-in account on joining a room.
 */
namespace VRMeeting.Users
{
    public class UserProfile
    {
        public readonly string Id;
        public readonly string Name;

        public UserProfile( string inId, string inName )
        {
            Id = inId;
            Name = inName;
        }
    }
}
