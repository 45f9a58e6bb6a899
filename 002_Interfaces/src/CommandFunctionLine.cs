/*
 * Binds one named command and runs it. One of the SetCommand overloads must look the name up, in a
 * dictionary or a scene repository, before ExecuteLine is called, and both overloads throw
 * CommandNotFoundException when the name is missing. On export the line is a Line element whose
 * text is the command name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Assets.Source.Repositories;

public class CommandFunctionLine : ICommandFunctionLine
{
    private Command _command;

    public string CommandName;
    public string SceneName;

    public void SetCommand(IDictionary<string, Command> coms)
    {
        if(coms.Any(item => item.Key == this.CommandName))
        {
            _command = coms[this.CommandName];
        }
        else
        {
            throw new CommandNotFoundException("Command " + CommandName + " not found in Scene " + SceneName);
        }
    }

    public void SetCommand(SceneRepository scene)
    {
        Command cmd = scene.GetCommand(CommandName, -1);
        if(cmd != null)
        {
            _command = cmd;
        }
        else
        {
            throw new CommandNotFoundException("Command " + CommandName + " not found in Scene " + SceneName);
        }
    }

    public void ExecuteLine()
    {
        // _command stays null until a SetCommand overload succeeds.
        _command.Execute();
    }

    #region XmlExport

    public XmlNode CreateLineXmlNode(XmlDocument document)
    {
        return CreateCommandLineXmlNode(document);
    }

    private XmlNode CreateCommandLineXmlNode(XmlDocument document)
    {
        XmlNode commandLine = document.CreateElement("Line");

        commandLine.InnerText = CommandName;

        return commandLine;
    }
    #endregion
}
