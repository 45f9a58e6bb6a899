/*
 * When a module is present, fades from the module's current alpha to fully transparent, 0,
 * ignoring any parsed start and end values.
 */
using UnityEngine;

public class CommandUIFadeOut : CommandUIFade
{
    public override void Init(XMLNode commandNode)
    {
        base.Init(commandNode);
        if (GetModule() == null)
        {
            return;
        }

        SetStartDefined(false);
        SetAlphaEnd(0f);
    }
    public override void Init(Command command)
    {
        base.Init(command);
        SetStartDefined(false);
        SetAlphaEnd(0f);
    }
}
