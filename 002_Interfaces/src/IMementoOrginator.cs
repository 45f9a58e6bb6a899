/// <summary>
/// A module whose state can be saved and restored through a memento.
/// </summary>
public interface IMementoOrginator
{
}
