/// <summary>
/// Reports a variable's new value; the scene name defaults to an empty string, and all three
/// properties are settable only inside the class.
/// </summary>
public class VariableChangedMessage
{
    public VariableChangedMessage(string variableName, object value, string sceneName="")
    {
        VariableName = variableName;
        VariableValue = value;
        SceneName = sceneName;
    }

    public string VariableName { get; private set; }

    public object VariableValue { get; private set; }

    public string SceneName { get; private set; }
}
