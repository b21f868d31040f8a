using System;

namespace GarveRex.Models
{
    /// <summary>
    /// A reaction a scene sets on a trigger or timeline; the scene sets interactType to the kind of
    /// its model class.
    /// </summary>
    [Serializable]
    public class InteractReaction
    {
        public InteractType interactType;
    }
}
