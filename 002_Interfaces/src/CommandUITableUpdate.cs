/*
 * Refreshes the content of the object's Module2DTable. The module is looked up at parse time; when
 * it is absent, the command logs a warning then and later just finishes without doing anything.
 */
using UnityEngine;

public class CommandUITableUpdate : Command
{
    private Module2DTable _module;
    
    public override void Init(XMLNode commandNode)
    {
        base.Init(commandNode);
        InitializeModule(commandNode);
    }

    protected override void OnExecute()
    {
        if (_module == null)
        {
            FinishCommand();
            return;
        }

        _module.UpdateTableContent();
        FinishCommand();
    }

    private void InitializeModule(XMLNode node)
    {
        string strModule = XMLPropertyManager.getInstance.GetString(node,"module");
        // The module name from XML is only stored in the property dictionary. The component itself
        // is taken from this game object.
        _PropertyDictionary.Add("module", strModule);

        _module = gameObject.GetComponent<Module2DTable>();
        if (_module == null)
        {
            Debug.LogWarning("This is no module 2D-UITable");
            return;
        }
    }
}
