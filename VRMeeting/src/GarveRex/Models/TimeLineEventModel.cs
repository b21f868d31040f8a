using System;
using UnityEngine;

namespace GarveRex.Models
{
    /// <summary>
    /// A timeline a trigger starts (startEvent) or stops: the object holding its timeline controller.
    /// </summary>
    [Serializable]
    public class TimeLineEventModel
    {
        public GameObject timeLineObject;
        public bool startEvent;
    }
}
