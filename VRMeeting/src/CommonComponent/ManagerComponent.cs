using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// Base of the scene's single managers: Instance is the active manager of type T in the scene,
    /// found on first use and found again once that one is destroyed.
    /// </summary>
    public class ManagerComponent<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance = null;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                }
                return instance;
            }
        }
    }
}
