/*
 * Moves a 2D module's game object to the current mouse position with an iTween tween, optionally
 * jumping to a configured start first. It also publishes the mouse position as percentage system
 * variables. Init reads the start and ease type from XML or copies them from another instance. The
 * tween's completion callback finishes the command, and disabling the component stops the tween by
 * its command name.
 */
using UnityEngine;

public class CommandUIMoveToMousePosition : Command
{
    private iTween.EaseType _easeType;
    private Vector3 _posStart;
    private Module2D _module;

    public override void Init(XMLNode commandNode)
    {
        base.Init(commandNode);
        _module = GetComponent<Module2D>();
        // Without a Module2D, the start position and ease type are left unset.
        if (_module == null)
        {
            Debug.LogWarning("This is no 2d-Module");
            return;
        }
        XMLPropertyManager propertyManager = XMLPropertyManager.getInstance;
        IsStartDefined = propertyManager.hasTag(commandNode, "start");
        if (IsStartDefined)
        {
            string[] posStart = XMLPropertyManager.getInstance.GetVector2AsString(commandNode,"start");
            // Start coordinates may be absolute values or screen percentages marked with an "s"
            // suffix. The z value is kept from the current local position.
            _posStart = GetScreenPercentageVector(posStart);
            _posStart.z = gameObject.transform.localPosition.z;
        }
        if (propertyManager.hasTag(commandNode,"easeType"))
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
        var com = command as CommandUIMoveToMousePosition;
        _module = GetComponent<Module2D>();
        _easeType = com._easeType;
        _posStart = com._posStart;
    }

    protected override void OnExecute()
    {
        if (IsStartDefined)
        {
            gameObject.transform.localPosition = _posStart;
        }
        
        Vector3 vMousePos = Input.mousePosition;
        Vector3 vHashPos = Vector3.zero;
        vHashPos.x = vMousePos.x;
        // Screen input has y rising from the bottom, so it is flipped here. On a 1080-pixel-high
        // screen, a mouse y of 1080 becomes 0.
        vHashPos.y = Screen.height - vMousePos.y;
        vHashPos.z = gameObject.transform.localPosition.z;

        //Set Variables
        vMousePos.x = 100 * (vMousePos.x / Screen.width);
        // Converts to percentages of the screen, with y measured from the top. For example, x =
        // 480 on a 1920-wide screen gives 25, and y = 270 on a 1080-high screen gives 75. The
        // values are stored with the "s" percentage suffix.
        vMousePos.y = 100 * (1 - vMousePos.y / Screen.height);
        VariableDatabase.getInstance.SetValue(StartUpManager.SystemVariablePreTag + "MousePositionX", vMousePos.x + "s");
        VariableDatabase.getInstance.SetValue(StartUpManager.SystemVariablePreTag + "MousePositionY", vMousePos.y + "s");

        // The tween is named after the command so OnDisable can stop it. On completion, iTween
        // calls OnCommandUIMoveEnd on this object with the command name.
        iTween.MoveTo(gameObject, iTween.Hash("name", CommandName, "position", vHashPos, "time", Duration, "easetype", _easeType, "oncomplete", "OnCommandUIMoveEnd", "oncompletetarget", gameObject, "oncompleteparams", CommandName));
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

    protected void SetStartPos(Vector3 oPosition)
    {
        _posStart = oPosition;
    }

    protected Module2D GetModule()
    {
        return _module;
    }

    private Vector2 GetScreenPercentageVector(string[] vector)
    {
        return new Vector2(GetScreenPercentageValue(vector[0], Screen.width),
            GetScreenPercentageValue(vector[1], Screen.height));
    }

    /// <summary>
    /// A trailing "s" means a percentage of the given screen dimension, so "50s" on a 1920-wide
    /// screen gives 960. Other strings are parsed as plain numbers with invariant culture, and an
    /// empty string gives 0.
    /// </summary>
    private float GetScreenPercentageValue(string strValue, int nScreenValue)
    {
        if (strValue.Length > 0)
        {
            if (strValue[strValue.Length - 1] == 's')
            {
                string strPercent = strValue.Substring(0, strValue.Length - 1);
                float fReturnValue = (((float)nScreenValue) * System.Convert.ToSingle(strPercent, System.Globalization.CultureInfo.InvariantCulture)) /
                                     (float)100.0;
                return fReturnValue;
            }
            return System.Convert.ToSingle(strValue, System.Globalization.CultureInfo.InvariantCulture);
        }
        return 0.0f;
    }    
}
