/*
 * When a module is present, fades from the module's current alpha to full opacity, 1.0, ignoring
 * any parsed start and end values.
 */
using UnityEngine;

public class CommandUIFadeIn : CommandUIFade
{
    public override void Init(XMLNode commandNode)
    {
        base.Init(commandNode);

        if (GetModule() == null)
        {
            return;
        }

        SetStartDefined(false);
        SetAlphaEnd(1.0f);
    }

    public override void Init(Command command)
    {
        base.Init(command);
        SetStartDefined(false);
        SetAlphaEnd(1.0f);
    }
}
