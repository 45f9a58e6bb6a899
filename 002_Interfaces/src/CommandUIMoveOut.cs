/*
 * Moves a 2D module off screen in a parsed direction. The end position is computed from the
 * module's layout rectangle each time the command executes, and then the inherited move runs.
 */
using UnityEngine;
using System.Collections;

public class CommandUIMoveOut : CommandUIMove
{
    private int _direction;
    public override void Init(XMLNode commandNode)
    {
        base.Init(commandNode);
        XMLPropertyManager manager = XMLPropertyManager.getInstance;
        string strDirection = string.Empty;
        if (manager.hasTag(commandNode, "direction"))
        {
            strDirection = manager.GetString(commandNode, "direction");
        }
        // A missing direction tag passes an empty string to GetAlignmentFromString, and the result
        // is tested as bit flags.
        _direction = LayoutParams.GetAlignmentFromString(strDirection);
    }

    public override void Init(Command command)
    {
        base.Init(command);
        CommandUIMoveOut cmd = command as CommandUIMoveOut;
        _direction = cmd._direction;
    }
    
    protected override void OnExecute()
    {
        // While the layout rectangle equals Rect.zero, execution is retried one frame later, and
        // this repeats every frame until the rectangle changes.
        if(GetModule().GetLayoutRect()==Rect.zero) 
        {
            Coroutiner.Instance.StartNonMonoCoroutine(CoExecute());
            return;
        }

        Vector3 end = new Vector3(0.0f, 0.0f, 0.0f);

        // Right takes precedence over left and bottom over top, and an axis with neither flag
        // stays 0. Left uses -(width + x), so x 100 with width 300 gives -400.
        if ((_direction & (int)ALIGNMENT.ALIGN_RIGHT) != 0)
        {
            end.x = Screen.width;
        }
        else if ((_direction & (int)ALIGNMENT.ALIGN_LEFT) != 0)
        {
            end.x = -(GetModule().GetLayoutRect().width + GetModule().GetLayoutRect().x);
        }

        if ((_direction & (int)ALIGNMENT.ALIGN_BOTTOM) != 0)
        {
            end.y = Screen.height;
        }
        else if ((_direction & (int)ALIGNMENT.ALIGN_TOP) != 0)
        {
            end.y = -(GetModule().GetLayoutRect().height + GetModule().GetLayoutRect().y);
        }

        SetEndPos(end);

        base.OnExecute();
    }

    private IEnumerator CoExecute()
    {
        yield return null; 
        OnExecute(); 
    }
}
