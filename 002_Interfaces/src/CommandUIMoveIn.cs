/*
 * Moves a 2D module to the local origin, replacing the parsed end with (0, 0, 0), z included. The
 * start handling is inherited unchanged.
 */
using UnityEngine;

public class CommandUIMoveIn : CommandUIMove
{
    private iTween.EaseType _easeType;
    private int _direction;
    public override void Init(XMLNode commandNode)
    {
        base.Init(commandNode);

        SetEndPos(new Vector3(0.0f, 0.0f, 0.0f));
    }

    public override void Init(Command command)
    {
        base.Init(command);

        SetEndPos(new Vector3(0.0f, 0.0f, 0.0f));
    }
}
