/// <summary>
/// Marks a saved state of a module.
/// </summary>
public interface IMemento
{
}
