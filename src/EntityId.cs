namespace TelreTo
{
    /// <summary>
    /// The pages App can start on; see App.SetMainPageById.
    /// </summary>
    public enum EntityId
    {
        Menu
    }
}
