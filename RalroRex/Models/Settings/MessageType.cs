namespace RalroRex.Models.Settings
{
    /// <summary>
    /// The alerts SettingsViewModel asks SettingsView to show; the values are the codes the view
    /// checks.
    /// </summary>
    public enum MessageType
    {
        LogOut = 0,
        ResetChecklist = 1,
        NoInternet = 2
    }
}
