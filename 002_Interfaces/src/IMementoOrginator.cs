/// <summary>
/// A module whose state can be saved and restored through a memento.
/// </summary>
public interface IMementoOrginator
{
  IMemento GetState();
  IMemento SetState(IMemento memento);
}
