/*
 * Wraps a user's profile, fixed once constructed.
 */
namespace VRMeeting.Users
{
    public class UserData
    {
        public readonly UserProfile Profile;

        public UserData( UserProfile inProfile )
        {
            Profile = inProfile;
        }
    }
}
