// Stand-in for UnityEngine.GUIUtility: the system clipboard is the host's (StandIn.Clipboard).
namespace UnityEngine
{
    public static class GUIUtility
    {
        public static string systemCopyBuffer
        {
            get => StandIn.Clipboard.Text;
            set => StandIn.Clipboard.Text = value;
        }
    }
}
