using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace VRMeeting.Interact
{
    /// <summary>
    /// A custom scene's timeline: once a trigger plays it, each reaction runs when its time (seconds
    /// since Play) has come, in time order.
    /// </summary>
    public class TimeLineEventController : MonoBehaviour
    {
        public string id = "";

        private List<(InteractReactionBase reaction, bool execute, float time)> reactions = new List<(InteractReactionBase, bool, float)>();
        private bool isPlaying = false;
        private float startTime = 0f;
        private int nextIndex = 0;

        public void AddReaction(InteractReactionBase inReaction, bool inExecute, float inTime)
        {
            reactions.Add((inReaction, inExecute, inTime));
        }

        /// <summary>
        /// Orders the reactions by time; reactions at the same time keep their order.
        /// </summary>
        public void SortReaction()
        {
            reactions = reactions.OrderBy(r => r.time).ToList();
        }

        public void Play()
        {
            Debug.Log("[TimeLineEventController][Play] " + id);
            isPlaying = true;
            startTime = Time.time;
            nextIndex = 0;
        }

        public void Stop()
        {
            Debug.Log("[TimeLineEventController][Stop] " + id);
            isPlaying = false;
        }

        private void Update()
        {
            if (!isPlaying)
            {
                return;
            }
            while (nextIndex < reactions.Count && reactions[nextIndex].time <= Time.time - startTime)
            {
                reactions[nextIndex].reaction.Execute(reactions[nextIndex].execute);
                nextIndex++;
            }
            isPlaying = nextIndex < reactions.Count;
        }
    }
}
