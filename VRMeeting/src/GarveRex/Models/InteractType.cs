namespace GarveRex.Models
{
    /// <summary>
    /// What a reaction does: each kind is paired with its model class of the same name.
    /// </summary>
    public enum InteractType
    {
        PlayVideo,
        StopVideo,
        PlayAudio,
        StopAudio,
        CreateWeb,
        CloseWeb,
        ShowObject,
        HideObject,
        PlayAnimatior,
        StopAnimatior
    }
}
