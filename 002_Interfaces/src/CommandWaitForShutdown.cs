/*
 * Waits for a player to shut down, either by a fixed timer or by pinging its host, then finishes.
 * Init requires a non-empty playerID element and sets or copies the wait mode. OnExecute picks the
 * timer, the ping coroutine or, failing both, publishes a player error message without finishing.
 */
using System.Collections;
using System.Net;
using System.Net.NetworkInformation;

public class CommandWaitForShutdown : Command
{
    protected string _PlayerID;
    protected string _Hostname;
    protected bool _WaitForTimer;
    /// <summary>
    /// Timer length in seconds, passed to Invoke; the default of 300 is five minutes.
    /// </summary>
    protected int _TimerInverval = 300;

    public override void Init(Command command)
    {
        base.Init(command);

        var com = command as CommandWaitForShutdown;
        _WaitForTimer = com._WaitForTimer;
        _PlayerID = com._PlayerID;
        _Hostname = com._Hostname;
        _TimerInverval = com._TimerInverval;
    }

    public override void Init(XMLNode commandNode)
    {
        base.Init(commandNode);

        // Timer mode is selected for every XML-parsed instance, so the hostname lookup below does
        // not run at parse time.
        _WaitForTimer = true;

        _PlayerID = GetPlayerID(commandNode);

        if (!_WaitForTimer)
        {
            DetermineHostnameFromPlayerID(_PlayerID);
        }
    }

    /// <summary>
    /// Throws a parsing exception when the playerID element is missing or its text is empty.
    /// </summary>
    private string GetPlayerID(XMLNode commandNode)
    {
        XMLNode playerIdNode = commandNode.GetNode("playerID>0");
        string playerID = string.Empty;

        if (playerIdNode == null)
        {
            string msg = "WaitForShutdown command error: No <playerID> Tag found. Line: " + _CommandLineNumber;
            var ex = new CommandParsingException(msg);
            throw ex;
        }
        playerID = playerIdNode.GetValue("_text");

        if (string.IsNullOrEmpty(playerID))
        {
            string msg = "WaitForShutdown command error: No value found at the <playerID>-Node. Line: " +
                         _CommandLineNumber;
            var ex = new CommandParsingException(msg);
            throw ex;
        }
        return playerID;
    }

    private void DetermineHostnameFromPlayerID(string playerID)
    {
        _Hostname = PlayerIDDatabase.Instance.GetHostnameByPlayerID(playerID);
        _Hostname = "PM001";
    }

    protected override void OnExecute()
    {
        if (string.IsNullOrEmpty(_Hostname))
        {
            _Hostname = PlayerIDDatabase.Instance.GetHostnameByPlayerID(_PlayerID);
        }

        _Hostname = string.Empty;

        if (_WaitForTimer)
        {
            UnityEngine.Debug.Log("Timer started");
            // Invoke calls TimeElapsed after _TimerInverval seconds, and TimeElapsed finishes the
            // command.
            Invoke("TimeElapsed", _TimerInverval);
        }
        else if (!string.IsNullOrEmpty(_Hostname))
        {
            UnityEngine.Debug.Log("Ping started");
            StartCoroutine("DoPing");
        }
        else
        {
            // no timer, no working hostname: hot-pluggable error message
            var type = PlayerErrorMessage.ErrorType.CommandError;
            var description = "Couldn't perform 'WaitForShotdown' command";
            var debugInfo = "Scene: " + ReferingScene.Name + " Line: " + _CommandLineNumber;
            var errMessage = new PlayerErrorMessage(type, description, debugInfo);
            errMessage.Publish();
        }
    }

    /// <summary>
    /// Resolves the host once, then pings its first address about once a second while the loop
    /// condition holds. After the loop ends, it waits ten more seconds before finishing.
    /// </summary>
    private IEnumerator DoPing()
    {
        IPAddress[] ipAdresses = Dns.GetHostAddresses(_Hostname);
        bool computerAvailable = true;
        while (computerAvailable)
        {
            yield return new UnityEngine.WaitForSeconds(1);
            var ping = new UnityEngine.Ping(ipAdresses[0].ToString());

            yield return ping.isDone;

            computerAvailable = ping.isDone;
        }

        yield return new UnityEngine.WaitForSeconds(10.0f);

        PingFinished();
    }

    private void PingFinished()
    {
        UnityEngine.Debug.Log("Ping finished");
        FinishCommand();
    }

    private void TimeElapsed()
    {
        UnityEngine.Debug.Log("Timer finished");
        FinishCommand();
    }
}
