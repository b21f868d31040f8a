using UnityEngine;

namespace VRMeeting.Optimization.Memory
{
    /// <summary>
    /// Keeps the root objects of closed models for reuse: a closed model's content is destroyed and
    /// its root waits, inactive, under the pool until the next model takes it.
    /// </summary>
    public class ModelPooling
    {
        private GameObject poolRoot;

        public void Init()
        {
            poolRoot = new GameObject("ModelPool");
            poolRoot.SetActive(false);
        }

        public GameObject Get(string name, Transform parent)
        {
            GameObject model = poolRoot.transform.childCount > 0 ? poolRoot.transform.GetChild(0).gameObject : new GameObject();
            model.name = name;
            model.transform.SetParent(parent, false);
            model.transform.localPosition = Vector3.zero;
            model.transform.localRotation = Quaternion.identity;
            model.transform.localScale = Vector3.one;
            model.SetActive(true);
            return model;
        }

        public void Release(GameObject model)
        {
            foreach (Transform child in model.transform)
            {
                Object.Destroy(child.gameObject);
            }
            model.transform.SetParent(poolRoot.transform, false);
        }
    }
}
