/*
 * Activates the object's 2D module, announces the virtual keyboard activation through the event
 * aggregator, then finishes and disables itself in the same call.
 */
using UnityEngine;
using EventAggregation;

public class CommandUISelectTextfield : Command
{
    public override void Init(XMLNode commandNode)
    {
        base.Init(commandNode);
    }
    public override void Init(Command command)
    {
        base.Init(command);
    }

    protected override void OnExecute()
    {
        gameObject.GetComponent<Module2D>().Activate();
        EventAggregator.Instance.Publish(new VirtualKeyboardMessage("activated"));
        FinishCommand();
        enabled = false;
    }
}
