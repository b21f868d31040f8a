using UnityEngine;
using UnityEngine.UI;

namespace Valsafen
{
    /// <summary>
    /// Writes a model's streaming figures into a Text at uiPos: the triangles shown against the
    /// budget, the nodes shown and the downloads.
    /// </summary>
    public class XrgDebugStatistics
    {
        public ModelImplementation model;
        public StreamControllerImplementation streamController;
        public Text textElementToUpdate;
        public Vector2 uiPos;
        public bool drawStatistics = true;

        public void Update()
        {
            // Filled in once the model has loaded.
            if (model == null || streamController == null || textElementToUpdate == null)
            {
                return;
            }
            textElementToUpdate.enabled = drawStatistics;
            if (!drawStatistics)
            {
                return;
            }
            textElementToUpdate.rectTransform.anchoredPosition = uiPos;
            textElementToUpdate.text = $"Triangles: {streamController.ShownTriangles} / {streamController.TriangleBudget}\n"
                + $"Nodes: {model.ShownNodes} / {model.m_nodes.Count}\n"
                + $"Downloads: {model.Downloads} ({model.DownloadedBytes / 1024f:F1} KB)";
        }
    }
}
