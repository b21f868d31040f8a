namespace VRMeeting
{
    public static class StringExtensions
    {
        /// <summary>
        /// The text for a log: an address keeps its site and path, and its query and fragment (where
        /// sign-in codes and tokens travel) are hidden.
        /// </summary>
        public static string GetHideString(this string text)
        {
            int secretStart = text == null ? -1 : text.IndexOfAny(new[] { '?', '#' });
            return secretStart < 0 ? text : text.Substring(0, secretStart + 1) + "***";
        }
    }
}
