/// <summary>
/// Carries an error category, a message and detail text for publishing through EventAggregator,
/// with Publish also writing all three to the Unity log. The three-argument constructor turns null
/// strings into empty ones; the exception constructor takes the exception's Message and joins each
/// Data entry as "key: value" followed by " - ", then trims trailing space and hyphen characters,
/// so if Data yields a=1 then b=2 the text goes from "a: 1 - b: 2 - " to "a: 1 - b: 2".
/// GetErrorTypeAsInteger returns the enum number, for example 2 for MediaError.
/// </summary>
public class PlayerErrorMessage
{

    public enum ErrorType
    {
        None = 0,
        SceneError = 1,
        MediaError = 2,
        ModuleError = 3,
        CommandError = 4,
        InterfaceError = 5,
        CriticalError = 6
    }

    private string _kvpSeperator = " - ";
    
    public ErrorType Error { get; set; }
    public string ErrorMessage { get; set; }
    public string ErrorInformation { get; set; }

    public PlayerErrorMessage()
    {
        Error = ErrorType.None;
        ErrorMessage = string.Empty;
        ErrorInformation = string.Empty;
    }

    public PlayerErrorMessage(ErrorType errorType, string errorMessage, string errorInformation)
    {
        Error = errorType;
        ErrorMessage = IsStringNull(errorMessage);
        ErrorInformation = IsStringNull(errorInformation);
    }

    public PlayerErrorMessage(ErrorType errorType, System.Exception exception)
    {
        Error = errorType;
        ErrorMessage = exception.Message;

        string information = string.Empty;
        foreach (System.Collections.DictionaryEntry kvp in exception.Data)
        {
            string key = kvp.Key.ToString();
            string value = kvp.Value.ToString();

            string content = key + ": " + value + _kvpSeperator;
            information += content;
        }
        information = information.TrimEnd(_kvpSeperator.ToCharArray());

        ErrorInformation = information;
    }

    public int GetErrorTypeAsInteger()
    {
        return (int)Error;
    }

    public void Publish()
    {
        EventAggregator.Instance.Publish<PlayerErrorMessage>(this);
        UnityEngine.Debug.Log(string.Format("ErrorType: {0}. Message: {1}. Information: {2}", Error, ErrorMessage, ErrorInformation));
    }

    private string IsStringNull(string toCheck)
    {
        if (toCheck == null)
        {
            toCheck = string.Empty;
        }
        return toCheck;
    }
}
