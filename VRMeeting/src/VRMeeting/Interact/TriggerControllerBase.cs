using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting.Interact
{
    /// <summary>
    /// What a custom scene's trigger runs: its reactions and the timelines it starts or stops.
    /// </summary>
    public abstract class TriggerControllerBase : MonoBehaviour
    {
        public string id = "";

        private readonly List<(InteractReactionBase reaction, bool execute)> reactions = new List<(InteractReactionBase, bool)>();
        private readonly List<(GameObject timeLineObject, bool startEvent)> timeLineEvents = new List<(GameObject, bool)>();

        public void AddReaction(InteractReactionBase inReaction, bool inExecute)
        {
            reactions.Add((inReaction, inExecute));
        }

        public void AddTimeLineEvent(GameObject inTimeLineObject, bool inStartEvent)
        {
            timeLineEvents.Add((inTimeLineObject, inStartEvent));
        }

        /// <summary>
        /// Runs the reactions and starts or stops the timelines; with inIsUndo the reactions run the
        /// other way and the timelines stop.
        /// </summary>
        protected void RunReactions(bool inIsUndo)
        {
            Debug.Log("[TriggerControllerBase][RunReactions] " + id + ", undo: " + inIsUndo);
            foreach (var item in reactions)
            {
                item.reaction.Execute(item.execute != inIsUndo);
            }
            foreach (var item in timeLineEvents)
            {
                TimeLineEventController timeLine = item.timeLineObject.GetComponent<TimeLineEventController>();
                if (timeLine == null)
                {
                    Debug.LogError("[TriggerControllerBase][RunReactions] no timeline on " + item.timeLineObject.name);
                }
                else if (item.startEvent && !inIsUndo)
                {
                    timeLine.Play();
                }
                else
                {
                    timeLine.Stop();
                }
            }
        }
    }
}
