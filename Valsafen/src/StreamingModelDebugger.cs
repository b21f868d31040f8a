/*
 * Once a model and a controller are both set, the debugger drives its statistics object every
 * frame. On that first frame it registers a load callback that gives the statistics the model and
 * controller implementations and the text element. Position and draw flag are refreshed every
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class StreamingModelDebugger : MonoBehaviour
{
    public StreamingModel model;
    public StreamController streamController;
    public Text textElementToUpdate;
    public bool drawStatistics = true;
    public Vector2 uiPos = new Vector2(10, 10);
    private Valsafen.XrgDebugStatistics m_statistics = new Valsafen.XrgDebugStatistics();
    private bool m_attached = false;

    void Update()
    {
        if(model != null && streamController != null)
        {
            if (!m_attached)
            {
                // The flag is set before registering, so registration happens once; an
                // already-loaded model runs the callback immediately.
                m_attached = true;
                model.SetLoadedCallback(() => {
                    m_statistics.model = model.m_implementation;
                    m_statistics.streamController = streamController.m_implementation;
                    m_statistics.textElementToUpdate = textElementToUpdate;
                });
            }
            m_statistics.uiPos = uiPos;
            m_statistics.drawStatistics = drawStatistics;
            m_statistics.Update();
        }
    }
}
