namespace PritaVik
{
    /// <summary>
    /// Windows show-window commands, passed to ShellExecute.
    /// </summary>
    public enum ShowCommands : int
    {
        SW_SHOWDEFAULT = 10
    }
}
