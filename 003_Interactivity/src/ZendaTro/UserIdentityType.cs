namespace ZendaTro
{
    /// <summary>
    /// The kind of key a team is recovered by on the server.
    /// </summary>
    public enum UserIdentityType
    {
        email
    }
}
