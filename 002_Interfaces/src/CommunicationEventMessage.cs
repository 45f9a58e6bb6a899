/*
 * Carries a command name and an optional list of string parameters, which callers read only
 * through the two getter methods.
 */
using System.Collections.Generic;

// 
// CommunicationEventMessage.cs  
//
public class CommunicationEventMessage
{
    //############## PROPERTIES ##############
    private string _commandName;
    private string _valueContent;
    private List<string> _parameterList;

    //############## CONSTRUCTOR ##############
    public CommunicationEventMessage(string commandName)
    {
        _commandName = commandName;
        // With this constructor the list is null, so callers of GetParameterList must handle null.
        _parameterList = null;
    }

    public CommunicationEventMessage(string commandName, List<string> parameterList)
    {
        _commandName = commandName;
        // Keeps the caller's list reference, so later changes to that list show through
        // GetParameterList.
        _parameterList = parameterList;
    }

    //############## GETTER & SETTER ##############
    public string GetCommandName()
    {
        return _commandName;
    }

    public List<string> GetParameterList()
    {
        return _parameterList;
    }
}
