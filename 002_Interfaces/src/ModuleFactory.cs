/*
 * On Awake, the Modules text asset is parsed and each Module element's "type" attribute is mapped
 * to its "class" attribute. A repeated type keeps the last class listed. GetComponentByType
 * returns the mapped class name, or an empty string for an unknown type. GetModuleTypes returns
 * the keys in dictionary enumeration order.
 */
using System.Collections.Generic;
using UnityEngine;

public class ModuleFactory : MonoBehaviour
{
	public TextAsset Modules;
    private readonly Dictionary<string, string> _dictionary = new Dictionary<string, string>();

	void Awake()
	{
        XMLNode root = XMLParser.Parse(Modules.text);
        XMLNodeList modules = root.GetNodeList("VEYEModules>0>Module");

        foreach (XMLNode module in modules)
        {
            var moduleType = module.GetValue("@type");
            var classType = module.GetValue("@class");
            _dictionary[moduleType] = classType; 
        }
	}

	public string GetComponentByType(string type)
	{
        return !_dictionary.ContainsKey(type) ? string.Empty : _dictionary[type];
	}

    public List<string> GetModuleTypes()
    {
        var types = new List<string>();

        foreach (var dict in _dictionary)
        {
            types.Add(dict.Key);
        }

        return types;
    }
}
