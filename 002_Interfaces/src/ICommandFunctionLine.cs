using System.Collections.Generic;
using System.Xml;
using Assets.Source.Repositories;

/// <summary>
/// One line of a CommandFunction: it binds its commands, runs them and writes itself back as XML.
/// </summary>
public interface ICommandFunctionLine
{
    void SetCommand(IDictionary<string, Command> coms);
    void SetCommand(SceneRepository scene);
    void ExecuteLine();
    XmlNode CreateLineXmlNode(XmlDocument document);
}
