/// <summary>
/// Names a scene, a module within it and a key, all as settable strings.
/// </summary>
public class UIFlowMessage
{

    public UIFlowMessage(string scene, string moduleName, string key)
    {
        this.Scene = scene;
        this.ModuleName = moduleName;
        this.Key = key;
    }

    public string Scene { get; set; }

    public string ModuleName { get; set; }

    public string Key { get; set; }

}
