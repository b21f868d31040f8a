using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using uWindowCapture;

namespace VRMeeting.PDS.VirtualDesktopManager
{
    /// <summary>
    /// Makes a CustomUwcWindowTexture for each desktop window it is given and tells its listeners.
    /// The textures are kept in the order they were added, which is the monitor id order of
    /// PDSVirtualDesktopManager.
    /// </summary>
    public class CustomUwcWindowTextureManager : MonoBehaviour
    {
        [SerializeField]
        private CustomUwcWindowTexture windowTexturePrefab = default(CustomUwcWindowTexture);

        public UnityEvent<CustomUwcWindowTexture> onWindowTextureAdded = new UnityEvent<CustomUwcWindowTexture>();
        public UnityEvent<CustomUwcWindowTexture> onWindowTextureRemoved = new UnityEvent<CustomUwcWindowTexture>();

        private readonly List<CustomUwcWindowTexture> windowTextures = new List<CustomUwcWindowTexture>();

        public void AddWindowTexture(UwcWindow window)
        {
            CustomUwcWindowTexture windowTexture = Instantiate(windowTexturePrefab, transform);
            windowTexture.name = "CustomUwcWindowTexture-" + window.id;
            windowTexture.window = window;
            windowTexture.desktopIndex = window.desktopIndex;
            windowTextures.Add(windowTexture);
            Debug.Log("[CustomUwcWindowTextureManager][AddWindowTexture] window " + window.id + ", desktop " + window.desktopIndex);
            onWindowTextureAdded.Invoke(windowTexture);
        }

        public void RemoveWindowTexture(UwcWindow window)
        {
            CustomUwcWindowTexture windowTexture = windowTextures.Find(t => t.window == window);
            if (null == windowTexture)
            {
                return;
            }
            Debug.Log("[CustomUwcWindowTextureManager][RemoveWindowTexture] window " + window.id);
            windowTextures.Remove(windowTexture);
            onWindowTextureRemoved.Invoke(windowTexture);
            Destroy(windowTexture.gameObject);
        }

        public void UpdateAllWindowTexturesCaptureModeBitBlt()
        {
            Debug.Log("[CustomUwcWindowTextureManager][UpdateAllWindowTexturesCaptureModeBitBlt] textures : " + windowTextures.Count);
            foreach (CustomUwcWindowTexture windowTexture in windowTextures)
            {
                windowTexture.captureMode = CaptureMode.BitBlt;
            }
        }

        public void EnableWireframe(int monitorId)
        {
            if (monitorId >= 0 && monitorId < windowTextures.Count)
            {
                windowTextures[monitorId].SetWireframeVisible(true);
            }
        }

        public void DisableWireframe(int monitorId)
        {
            if (monitorId >= 0 && monitorId < windowTextures.Count)
            {
                windowTextures[monitorId].SetWireframeVisible(false);
            }
        }
    }
}
