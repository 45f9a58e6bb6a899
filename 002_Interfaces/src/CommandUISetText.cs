/*
 * Writes a text to the object's 2D module, optionally filled from variables named in the text
 * element's comma-separated variable attribute.
 */
using System;
using UnityEngine;

public class CommandUISetText : Command
{
    private bool _useVariable;
    private string[] _variableNameList;
    private object[] _variableContent;
    private string _content = string.Empty;


    public override void Init(XMLNode commandNode)
    {
        base.Init(commandNode);
        XMLNode textNode = commandNode.GetNode("text>0");

        if (textNode != null)
        {
            XMLPropertyAttributes textAttributes = XMLPropertyManager.getInstance.GetAttributes(textNode);
            if (textAttributes.HasAttribute("variable"))
            {
                string strVariable = textAttributes.GetString("variable");
                // Spaces are removed before splitting, so "a, b" yields the names "a" and "b".
                strVariable = strVariable.Replace(" ", string.Empty);
                _variableNameList = strVariable.Split(',');
                _variableContent = new object[_variableNameList.Length];
                _useVariable = true;
            }

            _content = textNode.GetValue("_text");
        }
    }

    public override void Init(Command command)
    {
        base.Init(command);
        var classCommand = command as CommandUISetText;
        _content = classCommand._content;
        _useVariable = classCommand._useVariable;
        _variableNameList = classCommand._variableNameList;
        // The name and value arrays are shared with the source instance by reference, so both
        // commands write into the same value array.
        _variableContent = classCommand._variableContent;
    }

    protected override void OnExecute()
    {
        string strText = _content;

        // With content, the content is a string-database key whose format string receives the
        // variable values as {0}, {1} and so on. With empty content, only the first variable's
        // value is shown.
        if (_useVariable)
        {
            if (!string.IsNullOrEmpty(_content))
            {
                for (int n = 0; n < _variableNameList.Length; n++)
                {
                    _variableContent[n] = VariableDatabase.getInstance.GetValue<string>(_variableNameList[n]);
                }

                string content = StringDatabase.getInstance.GetDatabaseString(_content);
                strText = string.Format(content, _variableContent);
            }
            else
            {
                strText = VariableDatabase.getInstance.GetValue<string>(_variableNameList[0]);
            }

        }

        gameObject.GetComponent<Module2D>().SetText(strText);
        FinishCommand();
    }
}
