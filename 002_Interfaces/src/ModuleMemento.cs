//############## This is still true for children and parent classes => MODEL ##############
public class ModuleMemento : IMemento
{
    #region Properties
    public bool Visible { get; set; }
    #endregion
}
