/*
 * Waits until no CommandCrestron instances are counted as active, polling every half second in a
 * coroutine, and then finishes. The check runs only after the first wait, so even with none active
 * it finishes after about half a second.
 */
using System.Collections;
using System.Collections.Generic;

public class CommandWaitForCrestron : Command
{
    protected List<CommandCrestron> CrestronCommandList;
    protected bool CrestronCommandListFinished;

    public CommandWaitForCrestron()
    {
        
    }

    public override void Init(Command command)
    {
        base.Init(command);
    }

    public override void Init(XMLNode commandNode)
    {
        base.Init(commandNode);
    }

    protected override void OnExecute()
    {
        StartCoroutine("WaitForCrestronCommands");

    }

    private IEnumerator WaitForCrestronCommands()
    {
        CrestronCommandListFinished = false;
        while (!CrestronCommandListFinished)
        {
            yield return new UnityEngine.WaitForSeconds(0.5f);

            if (CommandCrestron.ActiveCommandCrestronCount == 0)
            {
                CrestronCommandListFinished = true;
            }
        }

        FinishCommand();
    }

}
