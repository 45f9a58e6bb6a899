/*
 * Moves a 2D module's GameObject to a target local position with iTween.MoveTo, optionally placing
 * it at a start position first. Init parses the start and end from XML. Values with an 's' suffix
 * become screen-relative pixels based on Screen.width and Screen.height, and the object's current
 * z is kept. Either end coordinate may instead name a variable, which OnExecute looks up and
 * converts just before the move. OnCommandUIMoveEnd finishes the command when the tween completes,
 * and OnDisable stops the tween by name.
 */
using System;
using UnityEngine;

public class CommandUIMove : Command
{
    private iTween.EaseType _easeType;
    /// <summary>
    /// Starts at the origin, which is also the target when the command has no end tag.
    /// </summary>
    private Vector3 _posEnd = Vector3.zero;
    private Vector3 _posStart;
    private Module2D _module;

    //MOV lässt in den Textfeldern der Klasse Variablen als Zuweisung zu	
    private bool _isPosEndXVariable;
    private bool _isPosEndYVariable;
    /// <summary>
    /// Variable names for the end axes, used only when the matching flag is set.
    /// </summary>
    private string _posEndXVariable = string.Empty;
    private string _posEndYVariable = string.Empty;

    #region initialize
    public override void Init(XMLNode commandNode)
    {
        base.Init(commandNode);

        _module = GetComponent<Module2D>();
        // Without a module, the rest of parsing is skipped and _posEnd stays at the origin.
        if (_module == null)
        {
            Debug.LogWarning("This is no 2d-Module");
            return;
        }

        XMLPropertyManager manager = XMLPropertyManager.getInstance;
        IsStartDefined = manager.hasTag(commandNode, "start");
        if (IsStartDefined)
        {
            string[] startPositionVector = manager.GetVector2AsString(commandNode, "start");
            _posStart = GetScreenPercentageVector(startPositionVector);
            // The parsed vector is 2D, so z is taken from the current local position to keep the
            // depth unchanged.
            _posStart.z = gameObject.transform.localPosition.z;
        }

        if (manager.hasTag(commandNode, "end"))
        {
            XMLNode endPositionNode = commandNode.GetNode("end>0");

            // endPositionVector is not read. defaultValues holds the literal text for each axis
            // and starts at "0", so a missing x or y child, or a variable axis, parses to 0 until
            // OnExecute fills in the variable.
            string[] endPositionVector = new string[2] { string.Empty, string.Empty };
            string[] defaultValues = new string[2] { "0", "0" };
            if (endPositionNode != null)
            {
                XMLNode xNode = endPositionNode.GetNode("x>0");
                if (xNode != null)
                {
                    XMLPropertyAttributes xAttributes = new XMLPropertyAttributes(xNode);
                    string strValue = xNode.GetValue("_text");
                    // An axis is a variable only if isvariable is present and true; otherwise its
                    // text is the literal coordinate.
                    if (xAttributes.HasAttribute("isvariable") && xAttributes.GetBool("isvariable"))
                    {
                        _posEndXVariable = strValue;
                        _isPosEndXVariable = true;
                    }
                    else
                    {
                        defaultValues[0] = strValue;
                    }
                }
                XMLNode yNode = endPositionNode.GetNode("y>0");
                if (yNode != null)
                {
                    XMLPropertyAttributes yAttributes = new XMLPropertyAttributes(yNode);
                    string strValue = yNode.GetValue("_text");
                    if (yAttributes.HasAttribute("isvariable") && yAttributes.GetBool("isvariable"))
                    {
                        _posEndYVariable = strValue;
                        _isPosEndYVariable = true;
                    }
                    else
                    {
                        defaultValues[1] = strValue;
                    }
                }
            }
            _posEnd = GetScreenPercentageVector(defaultValues);
            _posEnd.z = gameObject.transform.localPosition.z;
        }
        if (manager.hasTag(commandNode, "easeType"))
        {
            _easeType = XMLPropertyManager.getInstance.GetEaseType(commandNode, "easeType");
        }
        else
        {
            _easeType = iTween.EaseType.linear;
        }
    }

    public override void Init(Command command)
    {
        base.Init(command);
        CommandUIMove cmd = command as CommandUIMove;
        _module = GetComponent<Module2D>();
        _easeType = cmd._easeType;
        _posEnd = cmd._posEnd;
        _posStart = cmd._posStart;
    }
    #endregion

    protected override void OnExecute()
    {
        if (IsStartDefined)
        {
            // Placing the object at the start happens before the variable lookups and the tween,
            // so the move begins at the parsed start.
            gameObject.transform.localPosition = _posStart;
        }

        //überschreiben der Zielposition mit einer Variablen
        if (_isPosEndXVariable)
        {
            string _resultPosition = VariableDatabase.getInstance.GetValue<string>(_posEndXVariable);
            // The variable's text is parsed like a literal, so "25s" with a width of 1280 becomes
            // 320 at run time.
            _posEnd.x = GetScreenPercentageValue(_resultPosition, Screen.width);
        }

        if (_isPosEndYVariable)
        {
            string _resultPosition = VariableDatabase.getInstance.GetValue<string>(_posEndYVariable);
            _posEnd.y = GetScreenPercentageValue(_resultPosition, Screen.height);
        }

        // iTween.MoveTo works in world space unless "islocal" is set; it is set here because the
        // start and end positions are local positions.
        iTween.MoveTo(gameObject, iTween.Hash("name", CommandName,
                                                "position", _posEnd,
                                                "islocal", true,
                                                "time", Duration,
                                                "easetype", _easeType,
                                                "oncomplete", "OnCommandUIMoveEnd",
                                                "oncompletetarget", gameObject,
                                                "oncompleteparams", CommandName
                                                ));
    }

    private void OnCommandUIMoveEnd(string command)
    {
        FinishCommand(command);
    }

    private void OnDisable()
    {
        iTween.StopByName(CommandName);
        enabled = false;
    }

    /// <summary>
    /// Lets subclasses replace the parsed positions. An end set through SetEndPos is still
    /// overridden, axis by axis, by any variable end in OnExecute.
    /// </summary>
    protected void SetStartPos(Vector3 oPosition)
    {
        _posStart = oPosition;
    }

    protected void SetEndPos(Vector3 oPosition)
    {
        _posEnd = oPosition;
    }

    protected Module2D GetModule()
    {
        return _module;
    }

    #region privateMethods
    private Vector2 GetScreenPercentageVector(string[] vector)
    {
        return new Vector2(GetScreenPercentageValue(vector[0], Screen.width), GetScreenPercentageValue(vector[1], Screen.height));
    }

    /// <summary>
    /// This parser has no rounding and no '%' form. "50s" with width 1000 gives 500, "12.5" stays
    /// 12.5 and empty text gives 0. Any other text must parse as a number with a '.' decimal point,
    /// or Convert.ToSingle throws FormatException.
    /// </summary>
    private float GetScreenPercentageValue(string strValue, int nScreenValue)
    {
        if (strValue.Length > 0)
        {
            if (strValue[strValue.Length - 1] == 's')
            {
                string strNewValue = strValue.Substring(0, strValue.Length - 1);

                return nScreenValue * Convert.ToSingle(strNewValue, System.Globalization.CultureInfo.InvariantCulture) / 100.0f;

            }
            else
            {
                return Convert.ToSingle(strValue, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        else
        {
            return 0.0f;
        }
    }
    #endregion
}
