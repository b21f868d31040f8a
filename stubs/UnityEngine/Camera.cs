// Stand-in for UnityEngine.Camera: state only (nothing is rendered); Camera.main is the first enabled
// camera on an active object tagged "MainCamera".
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main => StandIn.Engine.FindObjects(typeof(Camera), false).Cast<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
    }
}
