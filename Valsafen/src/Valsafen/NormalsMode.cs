namespace Valsafen
{
    /// <summary>
    /// How a streamed mesh gets its normals.
    /// </summary>
    public enum NormalsMode
    {
        CALCULATEFROMTHETRIANGLES
    }
}
