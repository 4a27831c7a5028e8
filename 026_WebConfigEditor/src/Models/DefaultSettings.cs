namespace WebConfigEditor.Models
{
    /// <summary>
    /// Names of the embedded default sections that are not named in place.
    /// </summary>
    internal static class DefaultSettings
    {
        public const string ConnectionStrings = "WebConfigEditor.Models.Resources.DefaultConnectionStrings.xml";
    }
}
