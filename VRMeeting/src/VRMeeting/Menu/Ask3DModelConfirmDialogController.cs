using System.Collections.Generic;
using CommonComponent;
using TMPro;
using UnityEngine;
using VRMeeting.Events.ModelInteraction;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Asks the user each Ask3DModelConfirmEvent, one question at a time in the order asked: the
    /// dialog shows the model's name and whether to download or load it, and its yes or no button
    /// answers the question's callback.
    /// </summary>
    public class Ask3DModelConfirmDialogController : MonoBehaviour
    {
        const string downloadQuestion = "Download this 3D model?";
        const string loadQuestion = "Memory is low. Load this 3D model?";

        [SerializeField]
        GameObject dialog;

        [SerializeField]
        TextMeshProUGUI modelNameText;

        [SerializeField]
        TextMeshProUGUI questionText;

        private readonly Queue<Ask3DModelConfirmEvent> questions = new Queue<Ask3DModelConfirmEvent>();

        private void OnEnable()
        {
            EventBus.StartListeningEvent<Ask3DModelConfirmEvent>(OnAsk3DModelConfirmEvent);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<Ask3DModelConfirmEvent>(OnAsk3DModelConfirmEvent);
        }

        private void OnAsk3DModelConfirmEvent(Ask3DModelConfirmEvent theEvent)
        {
            Debug.Log("[Ask3DModelConfirmDialogController][OnAsk3DModelConfirmEvent] " + theEvent.model.metadata.objectName + " isDownload: " + theEvent.isDownload);
            questions.Enqueue(theEvent);
            ShowQuestion();
        }

        public void OnYesBtnClick()
        {
            Answer(true);
        }

        public void OnNoBtnClick()
        {
            Answer(false);
        }

        private void Answer(bool isConfirmed)
        {
            if (questions.Count == 0)
            {
                return;
            }
            Ask3DModelConfirmEvent question = questions.Dequeue();
            Debug.Log("[Ask3DModelConfirmDialogController][Answer] " + question.model.metadata.objectName + ": " + isConfirmed);
            question.onConfirm(isConfirmed);
            ShowQuestion();
        }

        /// <summary> Shows the first question waiting, or hides the dialog when none waits. </summary>
        private void ShowQuestion()
        {
            dialog.SetActive(questions.Count > 0);
            if (questions.Count > 0)
            {
                Ask3DModelConfirmEvent question = questions.Peek();
                modelNameText.text = question.model.metadata.objectName;
                questionText.text = question.isDownload ? downloadQuestion : loadQuestion;
            }
        }
    }
}
