/*
 * Base for clickable 2D modules. Init reads an enabled flag and an optional button expression, and
 * builds a trigger message from the module and scene names. When enabled, ClickHandler publishes
 * that trigger, then a keyboard event for the button expression if one is set, and finally passes
 * the click to a parent table. The enabled flag doubles as the "phase" and is saved and restored
 * through Module2dInteractiveMemento.
 */
using UnityEngine;

public class Module2DInteraction : Module2D
{
    protected UITriggerMessage _TriggerMessage;

    protected bool _enabled = true;

    protected string _buttonExpression = string.Empty;

    public override void Init(XMLNode node)
    {
        base.Init(node);

        if (XMLPropertyManager.getInstance.hasTag(node, "enabled"))
        {
            _enabled = XMLPropertyManager.getInstance.GetBool(node, "enabled");
        }

        if (XMLPropertyManager.getInstance.hasTag(node, "button"))
        {
            _buttonExpression = XMLPropertyManager.getInstance.GetString(node, "button");
        }

        var triggerName = name;
        var sceneName = _ReferingScene.Name;

        _TriggerMessage = new UITriggerMessage(triggerName, sceneName);
    }

    /// <summary>
    /// userdata is only passed on to the parent table; a disabled module publishes nothing and does
    /// not notify the table.
    /// </summary>
    public virtual void ClickHandler(int userdata = 0)
    {
        if (!_enabled)
        {
            return;
        }
        EventAggregator.Instance.Publish(_TriggerMessage);

        if (_buttonExpression != string.Empty)
        {
            EventAggregator.Instance.Publish(new KeyboardEventMessage(_buttonExpression));
        }

        if (_tableParent != null)
        {
            _tableParent.ClickHandler(userdata);
        }
    }

    public override void Paint(LayoutEngine layout)
    {
        base.Paint(layout);
    }

    public virtual void SetPhase(bool phase)
    {
        _enabled = phase;
    }

    public bool GetPhase()
    {
        return (_enabled);
    }

    protected override IMemento CreateState()
    {
        return new Module2dInteractiveMemento();
    }

    protected override void SetStateInternal(IMemento memento)
    {
        base.SetStateInternal(memento);

        var m2DInteractiveMemento = memento as Module2dInteractiveMemento;
        if (m2DInteractiveMemento == null)
        {
            return;
        }
        // Goes through SetPhase so that overrides, such as the combobox's, update their render
        // state as well.
        SetPhase(m2DInteractiveMemento.Enabled);
    }

    protected override void GetStateInternal(IMemento memento)
    {
        base.GetStateInternal(memento);

        var m2DInteractiveMemento = memento as Module2dInteractiveMemento;
        if (m2DInteractiveMemento == null)
        {
            return;
        }
        m2DInteractiveMemento.Enabled = GetPhase();
    }
}
