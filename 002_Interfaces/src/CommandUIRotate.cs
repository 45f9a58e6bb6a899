/*
 * Rotates the game object to a target rotation with an iTween tween whose completion callback
 * finishes the command. The start and end rotations and the ease type come from XML or are copied
 * from another instance; the end defaults to zero and the ease to linear. Disabling the component
 * stops the named tween.
 */
using UnityEngine;
using EventAggregation;

public class CommandUIRotate : Command
{
    private Vector3 m_vRotateEnd = Vector3.zero;
    private Vector3 m_vRotateStart;
    private iTween.EaseType m_EaseType;

    public override void Init(XMLNode commandNode)
    {
        base.Init(commandNode);
        XMLPropertyManager propertyManager = XMLPropertyManager.getInstance;
        IsStartDefined = propertyManager.hasTag(commandNode, "start");
        if (IsStartDefined)
        {
            m_vRotateStart = propertyManager.GetVector3(commandNode, "start");
        }

        if (propertyManager.hasTag(commandNode, "end"))
        {
            m_vRotateEnd = propertyManager.GetVector3(commandNode, "end");
        }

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
        var com = command as CommandUIRotate;
        m_vRotateEnd = com.m_vRotateEnd;
        m_vRotateStart = com.m_vRotateStart;
        m_EaseType = com.m_EaseType;
    }
    protected override void OnExecute()
    {
        if (IsStartDefined)
        {
            // The start vector is applied with Rotate, so it is added to the current rotation
            // rather than replacing it.
            gameObject.transform.Rotate(m_vRotateStart);
        }

        // The tween is named after the command so OnDisable can stop it. OnCommanUIRotateEnd
        // receives the command name on completion.
        iTween.RotateTo(gameObject, iTween.Hash("name", CommandName, "rotation", m_vRotateEnd, "time", Duration, "easetype", m_EaseType, "oncomplete", "OnCommanUIRotateEnd", "oncompletetarget", gameObject, "oncompleteparams", CommandName));
    }

    private void OnCommanUIRotateEnd(string command)
    {
        FinishCommand(command);
    }

    private void OnDisable()
    {
        iTween.StopByName(CommandName);
        enabled = false;
    }
}
