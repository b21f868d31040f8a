using UnityEngine;
using System.Collections.Generic;
using GarveRex.Models;

namespace GarveRex.Events
{
    /// <summary>
    /// Raised for a timeline marker with its timed reactions (the TimeLine* models).
    /// </summary>
    public class AddTimeLineEvent
    {
        public readonly string uniqueID;
        public readonly GameObject theGameobject;
        public readonly List<InteractReaction> listReaction;

        public AddTimeLineEvent(string id, GameObject go, List<InteractReaction> reactionList)
        {
            this.uniqueID = id;
            this.theGameobject = go;
            this.listReaction = reactionList;
        }
    }
}
