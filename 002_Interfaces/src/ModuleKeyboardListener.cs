/// <summary>
/// A Module subclass whose constructor and XML Init only call the base.
/// </summary>
public class ModuleKeyboardListener : Module
{
    public ModuleKeyboardListener() : base()
    {
    }

    public override void Init(XMLNode node)
    {
        base.Init(node);
    }
}
