using System.Collections.Generic;
using System.Timers;

/// <summary>
/// Handles commands for an external device that need to be resolved queued.
/// </summary>
public class CommandExternalPlayerQueue
{
  /// <summary>
  /// The instance.
  /// </summary>
  private static CommandExternalPlayerQueue _instance;

  /// <summary>
  /// The command external player list.
  /// </summary>
  private List<CommandExternalPlayer> _externalPlayerCommandList;

  /// <summary>
  /// Queue for processing next commands
  /// </summary>
  private Queue<CommandExternalPlayer> externalPlayerCommandQueue;

  /// <summary>
  /// Timer used for defining the processing frequency
  /// </summary>
  private Timer _timer;

  /// <summary>
  /// Whether a command is currently running
  /// </summary>
  private bool _isRunning;

  /// <summary>
  /// Whether commands are currently allowed to run
  /// </summary>
  private bool _isActive;

  public CommandExternalPlayerQueue()
  {
    // The constructor replaces the shared instance, so every new instance takes over Instance.
    _instance = this;
    _isRunning = false;
    _isActive = true;

    _externalPlayerCommandList = new List<CommandExternalPlayer>();

    // AutoReset is false, so each RemoveCommandFromQueue call fires the handler once, 100 ms
    // later. Until then the finished command stays at the head and blocks the next one.
    _timer = new Timer(100.0);

    _timer.AutoReset = false;
    _timer.Elapsed += new ElapsedEventHandler(Timer_RemoveCommandFromQueue);
  }

  /// <summary>
  /// Gets the instance.
  /// </summary>
  /// <value>The instance.</value>
  public static CommandExternalPlayerQueue Instance
  {
    get
    {
      if (_instance == null)
      {
        new CommandExternalPlayerQueue();
      }

      return _instance;
    }
  }

  /// <summary>
  /// Struct which bundles a CommandExternalPlayer to its queue status  
  /// </summary>	
  public struct CommandExternalPlayerStruct
  {
    private bool _isRunning;
    private CommandExternalPlayer _commandExternalPlayer;
  }

  /// <summary>
  /// Handles the queue of the CommandExternalPlayers.
  /// </summary>
  public void HandleQueue()
  {
    // Nothing starts while deactivated, but queued commands are kept and resume after Activate.
    if (_externalPlayerCommandList.Count > 0 && _isActive)
    {
      HandleExternalPlayerQueue();
    }
  }

  /// <summary>
  /// Adds the command to queue if its active.
  /// </summary>
  /// <param name="commandExternalPlayer">Command external player.</param>
  public void AddCommandToQueue(CommandExternalPlayer commandExternalPlayer)
  {
    // While deactivated, added commands are dropped, not held for later.
    if (_isActive)
    {
      lock (_externalPlayerCommandList)
      {
        _externalPlayerCommandList.Add(commandExternalPlayer);
      }
    }
  }

  /// <summary>
  /// Handles the external player queue.
  /// </summary>
  private void HandleExternalPlayerQueue()
  {
    if (!_isRunning)
    {
      lock (_externalPlayerCommandList)
      {
        // This is set before the head command starts, so repeated HandleQueue calls do not start
        // it again. Only the timer handler or ClearCommandQueue resets it.
        _isRunning = true;
        _externalPlayerCommandList[0].HandleCommandExternalPlayer();
      }
    }
  }

  /// <summary>
  /// Activates queue processing.
  /// </summary>
  public void Activate()
  {
    _isActive = true;
  }

  /// <summary>
  /// Deactivates queue processing.
  /// </summary>
  public void Deactivate()
  {
    _isActive = false;
  }

  /// <summary>
  /// Removes the command from queue. Starts the timer so other commands are able to run.
  /// </summary>
  public void RemoveCommandFromQueue()
  {
    _timer.Start();
  }

  /// <summary>
  /// Clears the command queue.
  /// </summary>
  public void ClearCommandQueue()
  {
    _timer.Stop();
    lock (_externalPlayerCommandList)
    {
      _externalPlayerCommandList.Clear();
      _isRunning = false;
    }
  }

  /// <summary>
  /// Timer_s the remove command from queue.
  /// </summary>
  /// <param name="sender">Sender.</param>
  /// <param name="eventArgs">Event arguments.</param>
  private void Timer_RemoveCommandFromQueue(object sender, ElapsedEventArgs eventArgs)
  {
    // Elapsed is raised on a thread-pool thread, so list access is locked against the main thread.
    lock (_externalPlayerCommandList)
    {
      // The head is always the command that was started, so removing index 0 removes the finished
      // one.
      if (_externalPlayerCommandList.Count > 0)
      {
        _externalPlayerCommandList.RemoveAt(0);
      }
      _isRunning = false;
    }
  }
}
