/*
 * Event that carries a list of model memory estimators to whoever receives it.
 */
using System.Collections.Generic;

namespace VRMeeting.RecordMemory
{
    public class ReceiveModelMemoryUsageListEvent
    {
        public readonly List<ModelMemoryUsageEstimator> modelMemoryUsageList;

        public ReceiveModelMemoryUsageListEvent( List<ModelMemoryUsageEstimator> inModelMemoryUsageList )
        {
            // The reference is stored as given, not copied, so later changes to the caller's list
            // show here.
            modelMemoryUsageList = inModelMemoryUsageList;
        }
    }
}
