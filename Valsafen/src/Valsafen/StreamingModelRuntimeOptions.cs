using System;

namespace Valsafen
{
    [Serializable]
    public class StreamingModelRuntimeOptions
    {
        /// <summary>
        /// Scales the priority of the model's nodes by (1 + qualityPriority): they are refined before
        /// those of lower-priority models and from farther away.
        /// </summary>
        public int qualityPriority = 0;
    }
}
