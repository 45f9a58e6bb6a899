/*
 * Sets, reads or defaults a stored aspect ratio for the object's Module2DTexture, keeping the
 * "W:H" text under the "AspectRatio" player preference. The type tag chooses the mode and must be
 * get, set or default, and Init requires a variable tag. Execution finishes at once, and does
 * nothing else when the object has no texture module.
 */
using UnityEngine;

public class CommandVTAspectRatio : Command
{

	/// <summary>
	/// Holds -1 until a set with a variable computes a ratio. A set without a variable passes this
	/// stored value on instead.
	/// </summary>
	private float _aspectRatio = -1;
    private string _variableName = string.Empty;
    private string _type = string.Empty;
    
    public override void Init(XMLNode node)
    {
        base.Init(node);
        XMLPropertyManager xmlPropManager = XMLPropertyManager.getInstance;
        bool foundSomething = false;
        if (xmlPropManager.hasTag(node, "type"))
        {
            string tmpType = xmlPropManager.GetString(node, "type");
            // An unknown type throws. A missing type leaves it empty, so execution matches no mode
            // and only finishes.
            if (!tmpType.Equals("get") && !tmpType.Equals("set") && !tmpType.Equals("default"))
            {
                throw new ModuleException("Tag <type> has wrong format Line: " + node.LineNumber);
            }
            _type = tmpType;
        }

        if (xmlPropManager.hasTag(node, "variable"))
        {
            _variableName = xmlPropManager.GetString(node, "variable");
            foundSomething = true;
        }

        if (!foundSomething)
        {
            throw new TagNotFoundException("Tag missing: <value> or <variable> or <default> Line: " + node.LineNumber);
        }
        
    }

    public override void Init(Command command)
    {
        base.Init(command);
        CommandVTAspectRatio cmd = (CommandVTAspectRatio)command;
        _type = cmd._type;
        _variableName = cmd._variableName;
        _aspectRatio = cmd._aspectRatio;
    }

    protected override void OnExecute()
    {
        Module2DTexture texture = gameObject.GetComponent<Module2DTexture>();
        if (texture == null)
        {
            FinishCommand();
            return;
        }
        
        if (_type.Equals("set"))
        {
            if (_variableName.Length > 0)
            {
                string variable = VariableDatabase.getInstance.GetValue<string>(_variableName);
                // For example, "16:9" splits into 16 and 9 and gives a ratio of about 1.78.
                // Anything that does not split into exactly two parts throws, and parts that are
                // not integers make Convert.ToInt32 throw.
                string[] aspectValues = variable.Split(':');
                if (aspectValues.Length != 2)
                {
                    throw new ModuleException("CommandSetVTAspectRatio module " + gameObject.name + ", value has wrong format.");
                }

                PlayerPrefs.SetString("AspectRatio", variable);

                float fWidth = System.Convert.ToInt32(aspectValues[0]);
                float fHeight = System.Convert.ToInt32(aspectValues[1]);
                _aspectRatio = fWidth / fHeight;

            }
            texture.SetAspectRatioTexture(_aspectRatio);
        }

        if (_type.Equals("get"))
        {
            VariableDatabase.getInstance.SetValue(_variableName, PlayerPrefs.GetString("AspectRatio"));
            texture.GetAspectRatioTexture();
        }
        if (_type.Equals("default"))
        {
            // Fills in the preference only when nothing is stored yet, which GetString reports as
            // an empty string.
            if (PlayerPrefs.GetString("AspectRatio") == string.Empty)
                PlayerPrefs.SetString("AspectRatio", "16:9");
        }
        FinishCommand();
    }
}
