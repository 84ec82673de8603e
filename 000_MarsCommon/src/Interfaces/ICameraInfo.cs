namespace Mars.Common.Interfaces
{
    /// <summary>
    /// A camera as the camera list finds it: InternalName identifies it (and is kept in the
    /// settings), Name is what the user sees.
    /// </summary>
    public interface ICameraInfo
    {
        string InternalName { get; }
        string Name { get; }
    }
}
