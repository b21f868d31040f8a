using UnityEngine;
using System.Collections.Generic;
using GarveRex.Models;

namespace GarveRex.Events
{
    /// <summary>
    /// Raised for an area trigger marker: its radius, whether its reactions stay after the user
    /// leaves, the reactions and the timelines it starts or stops.
    /// </summary>
    public class AddAreaTrigger
    {
        public readonly string uniqueID;
        public readonly GameObject theGameobject;
        public readonly float triggerRadius;
        public readonly bool keepActiveWhenGoOutside;
        public readonly List<InteractReaction> listReaction;
        public readonly List<TimeLineEventModel> listTimeLineEvent;

        public AddAreaTrigger(string id, GameObject go, float radius, bool keepActive, List<InteractReaction> reactionList, List<TimeLineEventModel> listTimeLineEvent)
        {
            this.uniqueID = id;
            this.theGameobject = go;
            this.triggerRadius = radius;
            this.keepActiveWhenGoOutside = keepActive;
            this.listReaction = reactionList;
            this.listTimeLineEvent = listTimeLineEvent;
        }
    }
}
