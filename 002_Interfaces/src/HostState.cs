/// <summary>
/// How far the hostname lookup of a player ID has got (see PlayerIDDatabase).
/// </summary>
public enum HostState
{
    None,
    Pending,
    OK,
    CouldNotResolve,
    PlayerIDNotFound
}
