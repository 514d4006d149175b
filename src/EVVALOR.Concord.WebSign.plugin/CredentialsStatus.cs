namespace EVVALOR.Concord.WebSign.plugin
{
    /// <summary>
    /// How the credentials window ended: a login the server accepted, a rejected or cancelled one,
    /// or no answer from the server.
    /// </summary>
    public enum CredentialsStatus
    {
        Valid,
        Invalid,
        NoConnection
    }
}
