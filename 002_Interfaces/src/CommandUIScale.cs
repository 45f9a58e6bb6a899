/*
 * Scales the game object to an end scale with an iTween tween and finishes when the tween
 * completes. Init builds the start and end scales from XML: x and y child values override a
 * default of 1, or, when neither is given, a single number multiplies the module's start scale. In
 * both cases z is forced to 1. Another instance's values can be copied instead, and disabling the
 * component stops the named tween.
 */
using UnityEngine;

public class CommandUIScale : Command
{
    private Vector3 _endScale;
    private Vector3 _startScale;
    private iTween.EaseType m_EaseType;
    
    public override void Init(XMLNode commandNode)
    {
        base.Init(commandNode);
        XMLPropertyManager propertyManager = XMLPropertyManager.getInstance;
        // Records whether x or y was given, which chooses between per-axis values and a uniform
        // factor.
        bool xORy = false;
        XMLNode startNode;
        IsStartDefined = propertyManager.hasTag(commandNode, "start");
        if (IsStartDefined)
        {
            _startScale = Vector3.one;
            startNode = propertyManager.GetNode(commandNode, "start");
            if (propertyManager.hasTag(startNode, "x"))
            {
                xORy = true;
                _startScale.x = propertyManager.GetFloat(startNode, "x");
            }
            if (propertyManager.hasTag(startNode, "y"))
            {
                xORy = true;
                _startScale.y = propertyManager.GetFloat(startNode, "y");
            }
            if (!xORy)
            {
                // Uniform form: a start factor of 2 with a module start scale of (1, 0.5) gives x
                // = 2 and y = 1, and z is then reset to 1.
                _startScale = GetComponent<Module>().GetStartScale()*propertyManager.GetFloat(commandNode, "start");
            }
            _startScale.z = 1;
        }
        var endNode = propertyManager.GetNode(commandNode, "end");
        xORy = false;
        // An end element with only x keeps y at 1, so x = 3 gives (3, 1, 1).
        _endScale = Vector3.one;
        if (propertyManager.hasTag(endNode, "x"))
        {
            xORy = true;
            _endScale.x = propertyManager.GetFloat(endNode, "x");
        }
        if (propertyManager.hasTag(endNode, "y"))
        {
            xORy = true;
            _endScale.y = propertyManager.GetFloat(endNode, "y");
        }
        if(!xORy)
        {
            _endScale = GetComponent<Module>().GetStartScale()*propertyManager.GetFloat(commandNode, "end");
        }
        _endScale.z = 1.0f;
        
        if (XMLPropertyManager.getInstance.hasTag(commandNode, "easeType"))
        {
            m_EaseType = XMLPropertyManager.getInstance.GetEaseType(commandNode, "easeType");
        }
        else
        {
            m_EaseType = iTween.EaseType.linear;
        }
    }

    public override void Init(Command command)
    {
        base.Init(command);
        var com = command as CommandUIScale;
        _endScale = com._endScale;
        _startScale = com._startScale;
        m_EaseType = com.m_EaseType;
    }

    protected override void OnExecute()
    {
        if (IsStartDefined)
        {
            gameObject.transform.localScale = _startScale;
        }

        // The tween is named after the command so OnDisable can stop it. OnCommanUIScaleEnd
        // receives the command name on completion.
        iTween.ScaleTo(gameObject, iTween.Hash("name", CommandName, "scale", _endScale, "time", Duration, "easetype", m_EaseType, "oncomplete", "OnCommanUIScaleEnd", "oncompletetarget", gameObject, "oncompleteparams", CommandName));
    }

    private void OnCommanUIScaleEnd(string commandName)
    {
        FinishCommand(commandName);
    }

    private void OnDisable()
    {
        iTween.StopByName(CommandName);
        enabled = false;
    }
}
