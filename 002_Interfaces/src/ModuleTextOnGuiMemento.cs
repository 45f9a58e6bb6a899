/// <summary>
/// Memento that adds a Text string to the fields of Module2dMemento.
/// </summary>
public class ModuleTextOnGuiMemento : Module2dMemento
{
    #region Properties
    public string Text { get; set; }
    #endregion
}
