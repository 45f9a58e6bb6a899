/*
 * Reads and rewrites the command definitions in an XML scene document held in memory. The
 * constructor parses the text once into an XmlDocument that both public methods share. LoadXmlFile
 * walks each Scene/Commands/Command element and, by its type attribute, turns it into a Crestron
 * or SetVariable structure keyed by its name attribute; any other type is skipped. SaveXmlFile
 * walks the same elements, writes values from the supplied dictionaries into the matching child
 * elements in place, and serialises the whole document, so whatever the dictionaries do not cover
 * comes back unchanged.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Interfaces.Adaptation
{
    public class AdaptationFeeXmlParser
    {
        private const string _crestronCommandTypeString = "Crestron";
        private const string _setVariableCommandTypeString = "SetVariable";

        /// <summary>
        /// SaveXmlFile edits this document in place, so a second save starts from the values the
        /// first one wrote.
        /// </summary>
        private XmlDocument _adaptationFeeXmlFile;

        public AdaptationFeeXmlParser(string xmlFileContent)
        {
            _adaptationFeeXmlFile = InitializeAdaptationFeeXmlFile(xmlFileContent);
        }

        /// <summary>
        /// Each command element needs both a name and a type attribute; a missing one makes the
        /// indexer return null and reading Value throws NullReferenceException. Two commands of the
        /// same type and name make Dictionary.Add throw ArgumentException, while a Crestron and a
        /// SetVariable command may share a name because they go to different dictionaries.
        /// </summary>
        public void LoadXmlFile(out Dictionary<string, CrestronCommandStructure> crestronCommandDictionary, out Dictionary<string, SetVariableCommandStructure> setVariableComamndDictionary)
        {
            crestronCommandDictionary = new Dictionary<string, CrestronCommandStructure>();
            setVariableComamndDictionary = new Dictionary<string, SetVariableCommandStructure>();

            // The path is relative to the document node, so Command elements are found only under
            // a root element named Scene; any other root gives an empty list and two empty
            // dictionaries.
            XmlNodeList commandNodeList = _adaptationFeeXmlFile.SelectNodes("Scene/Commands/Command");

            foreach (XmlNode commandNode in commandNodeList)
            {
                string commandName = commandNode.Attributes["name"].Value;

                // Matching is exact and case-sensitive, so a type of "crestron" falls to the
                // default branch and that command is left out.
                switch (commandNode.Attributes["type"].Value)
                {
                    case _crestronCommandTypeString:
                        CrestronCommandStructure crestronCommandStructure = CreateCrestronCommandStructure(commandNode);
                        crestronCommandDictionary.Add(commandName, crestronCommandStructure);
                        break;
                    case _setVariableCommandTypeString:
                        SetVariableCommandStructure setVariableCommandStructure = CreateSetVariableCommandStructure(commandNode);
                        setVariableComamndDictionary.Add(commandName, setVariableCommandStructure);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Only commands whose name is a key in the dictionary for their type are touched; keys
        /// with no matching element are ignored, and no element is added or removed. The returned
        /// string is the full document, not just the commands.
        /// </summary>
        public string SaveXmlFile(Dictionary<string, CrestronCommandStructure> crestronCommandDictionary, Dictionary<string, SetVariableCommandStructure> setVariableComamndDictionary)
        {
            XmlNodeList commandNodeList = _adaptationFeeXmlFile.SelectNodes("Scene/Commands/Command");
            // The update methods change only inner text and return the node they were given, so
            // every slot in this list keeps pointing at a node that lives inside the document
            // being saved.
            List<XmlNode> modifiedCommandNodeList = new List<XmlNode>();

            foreach (XmlNode commandNode in commandNodeList)
            {
                modifiedCommandNodeList.Add(commandNode);
            }

            for (int commandIndex = 0; commandIndex < modifiedCommandNodeList.Count; commandIndex++)
            {
                string commandName = modifiedCommandNodeList[commandIndex].Attributes["name"].Value;

                switch (modifiedCommandNodeList[commandIndex].Attributes["type"].Value)
                {
                    case _crestronCommandTypeString:
                        if (crestronCommandDictionary.ContainsKey(commandName))
                        {
                            CrestronCommandStructure changedCrestronCommandStructure;
                            crestronCommandDictionary.TryGetValue(commandName, out changedCrestronCommandStructure);
                            modifiedCommandNodeList[commandIndex] = UpdateCrestronCommandNode(modifiedCommandNodeList[commandIndex], changedCrestronCommandStructure);
                        }
                        break;
                    case _setVariableCommandTypeString:
                        if (setVariableComamndDictionary.ContainsKey(commandName))
                        {
                            SetVariableCommandStructure changedSetVariableCommandStructure;
                            setVariableComamndDictionary.TryGetValue(commandName, out changedSetVariableCommandStructure);
                            modifiedCommandNodeList[commandIndex] = UpdateSetVariableCommandNode(modifiedCommandNodeList[commandIndex], changedSetVariableCommandStructure);
                        }
                        break;
                    default:
                        break;
                }
            }

            return CreateXmlFileContent(_adaptationFeeXmlFile);
        }

        private XmlDocument InitializeAdaptationFeeXmlFile(string xmlFileContent)
        {
            XmlDocument adaptationFeeXmlFile = new XmlDocument();
            // With a null resolver, Load does not fetch external DTDs or entities named in the
            // text; malformed text makes Load throw XmlException, which surfaces from the
            // constructor.
            adaptationFeeXmlFile.XmlResolver = null;
            adaptationFeeXmlFile.Load(new StringReader(xmlFileContent));

            return adaptationFeeXmlFile;
        }

        private string CreateXmlFileContent(XmlDocument adaptationFeeXmlFile)
        {
            MemoryStream memoryStream = new MemoryStream();
            adaptationFeeXmlFile.Save(memoryStream);
            // Save leaves the stream position at its end, so it is rewound before reading;
            // StreamReader takes the encoding from any byte order mark that Save wrote.
            memoryStream.Seek(0, SeekOrigin.Begin);
            StreamReader streamReader = new StreamReader(memoryStream);
            string xmlFileString = streamReader.ReadToEnd();
            streamReader.Close();

            return xmlFileString;
        }

        /// <summary>
        /// Scans the direct children in document order. A later resource or cmd overwrites an
        /// earlier one, and a missing one stays an empty string. Each value or variable child
        /// becomes one ValueStruct, kept in the same order, and all other nodes are ignored.
        /// </summary>
        private CrestronCommandStructure CreateCrestronCommandStructure(XmlNode crestronCommandNode)
        {
            string resource = string.Empty;
            string command = string.Empty;
            List<CrestronCommandStructure.ValueStruct> valueStructs = new List<CrestronCommandStructure.ValueStruct>();

            foreach (XmlNode childNode in crestronCommandNode.ChildNodes)
            {
                if (childNode.Name.Equals("resource"))
                {
                    resource = childNode.InnerText;
                }
                else if (childNode.Name.Equals("cmd"))
                {
                    command = childNode.InnerText;
                }
                else if (childNode.Name.Equals("value") || childNode.Name.Equals("variable"))
                {
                    valueStructs.Add(CreateCrestronCommandStructureValueStruct(childNode));
                }
            }

            return new CrestronCommandStructure(resource, command, valueStructs);
        }

        /// <summary>
        /// Variable, value and type must each exist as a direct child, because SelectSingleNode
        /// returns null for a missing one and InnerText then throws; if a child repeats, only the
        /// first is read.
        /// </summary>
        private SetVariableCommandStructure CreateSetVariableCommandStructure(XmlNode setVariableCommandNode)
        {
            string variable = setVariableCommandNode.SelectSingleNode("variable").InnerText;
            string value = setVariableCommandNode.SelectSingleNode("value").InnerText;
            string type = setVariableCommandNode.SelectSingleNode("type").InnerText;

            return new SetVariableCommandStructure(variable, value, type);
        }

        /// <summary>
        /// The node needs a name attribute. For a value element named "x" with text "5", the result
        /// is ValueName "x", Value "5" and IsVariable false; the same content under a variable
        /// element sets IsVariable true.
        /// </summary>
        private CrestronCommandStructure.ValueStruct CreateCrestronCommandStructureValueStruct(XmlNode valueNode)
        {
            CrestronCommandStructure.ValueStruct valueStruct;
            valueStruct = new CrestronCommandStructure.ValueStruct();
            valueStruct.ValueName = valueNode.Attributes["name"].Value;
            valueStruct.Value = valueNode.InnerText;

            switch (valueNode.Name)
            {
                case "value":
                    valueStruct.IsVariable = false;
                    break;
                case "variable":
                    valueStruct.IsVariable = true;
                    break;
                default:
                    break;
            }

            return valueStruct;
        }

        /// <summary>
        /// Writes Resource and Command into every resource and cmd child. Each value or variable
        /// child takes its text from the ValueStruct with the same name. IsVariable is not written
        /// back, so every child keeps its element name.
        /// </summary>
        private XmlNode UpdateCrestronCommandNode(XmlNode crestronCommandNode, CrestronCommandStructure crestronCommand)
        {
            XmlNodeList childNodes = crestronCommandNode.ChildNodes;
            List<XmlNode> modifiedChildren = new List<XmlNode>();
            foreach (XmlNode child in childNodes)
            {
                modifiedChildren.Add(child);
            }

            for (int valueNodeIndex = 0; valueNodeIndex < modifiedChildren.Count; valueNodeIndex++)
            {
                string nodeName = modifiedChildren[valueNodeIndex].Name;

                if (nodeName.Equals("resource"))
                {
                    modifiedChildren[valueNodeIndex].InnerText = crestronCommand.Resource;
                }
                else if (nodeName.Equals("cmd"))
                {
                    modifiedChildren[valueNodeIndex].InnerText = crestronCommand.Command;
                }
                else if (nodeName.Equals("value") || nodeName.Equals("variable"))
                {
                    modifiedChildren[valueNodeIndex] = HandleValueNode(modifiedChildren[valueNodeIndex], crestronCommand.Values);
                }
            }

            return crestronCommandNode;
        }

        /// <summary>
        /// Linear search by name with an ordinal, case-sensitive match, where the first match wins;
        /// if nothing matches, the node keeps its existing text.
        /// </summary>
        private XmlNode HandleValueNode(XmlNode valueNode, List<CrestronCommandStructure.ValueStruct> valueStructList)
        {
            string valueNodeName = valueNode.Attributes["name"].Value;
            foreach (CrestronCommandStructure.ValueStruct valueStructItem in valueStructList)
            {
                if (valueStructItem.ValueName.Equals(valueNodeName))
                {
                    valueNode.InnerText = valueStructItem.Value;
                    break;
                }
            }

            return valueNode;
        }

        /// <summary>
        /// Every variable, type and value child is overwritten, including repeated ones; the node
        /// is edited in place and returned as is.
        /// </summary>
        private XmlNode UpdateSetVariableCommandNode(XmlNode setVariableCommandNode, SetVariableCommandStructure setVariableCommand)
        {
            XmlNodeList childNodes = setVariableCommandNode.ChildNodes;

            for (int childIndex = 0; childIndex < childNodes.Count; childIndex++)
            {
                switch (childNodes[childIndex].Name)
                {
                    case "variable":
                        childNodes[childIndex].InnerText = setVariableCommand.VariableName;
                        break;
                    case "type":
                        childNodes[childIndex].InnerText = setVariableCommand.TypeName;
                        break;
                    case "value":
                        childNodes[childIndex].InnerText = setVariableCommand.Value;
                        break;
                    default:
                        break;
                }
            }

            return setVariableCommandNode;
        }
    }
}
