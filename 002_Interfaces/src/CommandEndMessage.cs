// 
// CommandEndMessage.cs  
//

public class CommandEndMessage
{
    /// <summary>
    /// Stores both names as given; neither is checked for null or empty, and both stay settable
    /// afterwards.
    /// </summary>
    public CommandEndMessage(string commandName, string sceneName)
    {
        CommandName = commandName;
        SceneName = sceneName;
    }

    public string CommandName { get; set; }
    public string SceneName { get; set; }
}
