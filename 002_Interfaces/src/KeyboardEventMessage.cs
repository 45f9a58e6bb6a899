// 
// KeyboardEventMessage.cs  
//
public class KeyboardEventMessage
{
    #region Properties
    public string KeyValue { get; set; }
    #endregion

    /// <summary>
    /// Stores the key text exactly as given; it is neither validated nor parsed.
    /// </summary>
    public KeyboardEventMessage(string keyValue)
    {
        KeyValue = keyValue;
    }
}
