namespace Cameraman
{
    /// <summary>
    /// The engine tick that updates a camera.
    /// </summary>
    public enum UpdateType
    {
        Update,
        LateUpdate,
        FixedUpdate
    }
}
