/*
 * Maps command type names to class names from an XML text asset, read once in Awake from the
 * Command elements under VEYECommands. A repeated type keeps the last class, and an unknown type
 * gives an empty string from GetComponentByType. GetCommandTypes lists every registered type.
 */
using UnityEngine;
using System.Collections.Generic;

public class CommandsFactory : MonoBehaviour
{
    public TextAsset m_Commands;
    private Dictionary<string, string> m_Dictionary = new Dictionary<string, string>();

    private void Awake()
    {
        XMLNode rootNode = XMLParser.Parse(m_Commands.text);
        XMLNodeList commandList = rootNode.GetNodeList("VEYECommands>0>Command");
        foreach (XMLNode node in commandList)
        {
            string strType = node.GetValue("@type");
            string strClass = node.GetValue("@class");
            m_Dictionary[strType] = strClass;
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    public string GetComponentByType(string type)
    {
        if (!m_Dictionary.ContainsKey(type))
        {
            return string.Empty;
        }
        return m_Dictionary[type];
    }

    public List<string> GetCommandTypes()
    {
        List<string> nameList = new List<string>();
        foreach (KeyValuePair<string, string> entry in m_Dictionary)
        {
            nameList.Add(entry.Key);
        }
        return nameList;
    }
}
