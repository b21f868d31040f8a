// Part of the host control: the system clipboard (GUIUtility.systemCopyBuffer); the host copies text
// into it as a user would in another program.
namespace StandIn
{
    public static class Clipboard
    {
        public static string Text { get; set; } = "";
    }
}
