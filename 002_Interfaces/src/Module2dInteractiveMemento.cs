/// <summary>
/// Memento that adds an Enabled flag to the fields of Module2dMemento.
/// </summary>
public class Module2dInteractiveMemento : Module2dMemento
{
    #region Properties
    public bool Enabled { get; set; }
    #endregion
}
