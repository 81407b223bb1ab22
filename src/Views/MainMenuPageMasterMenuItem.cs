namespace TelreTo.Views
{
    /// <summary>
    /// A row of the master menu; Id picks the page that MainMenuPage opens.
    /// </summary>
    public class MainMenuPageMasterMenuItem
    {
        public int Id { get; set; }
    }
}
