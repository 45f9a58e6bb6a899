/*
 * Groups nested lines, which may be plain commands or conditional lines, and forwards binding,
 * execution and XML export to each of them in list order. CommandLines is a public field that
 * callers must fill before any of these methods runs. GetCommandList returns that same list
 * object.
 */
using System.Collections.Generic;
using System.Xml;
using Assets.Source.Repositories;

public class CommandFunctionSubLine : ICommandFunctionLine
{
    public List<ICommandFunctionLine> CommandLines;

    public void SetCommand(IDictionary<string, Command> coms)
    {
        CommandLines.ForEach(x => x.SetCommand(coms));
    }

    public void SetCommand(SceneRepository scene)
    {
        CommandLines.ForEach(x => x.SetCommand(scene));
    }

    public List<ICommandFunctionLine> GetCommandList()
    {
        return CommandLines;
    }

    public void ExecuteLine()
    {
        CommandLines.ForEach(x => x.ExecuteLine());
    }

    #region XmlExport

    public XmlNode CreateLineXmlNode(XmlDocument document)
    {
        return CreateSublineXmlNode(document);
    }

    private XmlNode CreateSublineXmlNode(XmlDocument document)
    {
        // Each child writes its own Line element inside this one Sublines element.
        XmlNode subLine = document.CreateElement("Sublines");
        foreach (ICommandFunctionLine comandLine in CommandLines)
        {
            subLine.AppendChild(comandLine.CreateLineXmlNode(document));
        }
        return subLine;
    }


    #endregion
}
