/*
 * Collects the members of a 2D group module from its XML node. Assigning Node does all the work.
 * Each module entry under Groupmodules is looked up by name in the scene repository when it has no
 * type attribute, or created from its XML when it has one, and the result is appended to
 * GroupModules. The layout tag, if present, becomes LayoutStyle.
 */
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using Assets.Source.Repositories;

internal class Module2dGroupRepository : IModule2dGroupRepository, IModuleRepository
{
    #region Private member variables

    private XMLNode _node;

    #endregion Private member variables

    #region Constructor

    public Module2dGroupRepository()
    {
        // The list exists before Node is set, and the Node setter only appends to it, so assigning
        // Node twice accumulates modules.
        GroupModules = new List<GameObject>();
    }

    #endregion Constructor

    #region IModule2dGroupRepository Members

    public string LayoutStyle
    {
        get;
        set;
    }

    public ISceneRepository SceneRepository
    {
        get;
        set;
    }

    public List<GameObject> GroupModules
    {
        get;
        set;
    }

    public XMLNode Node
    {
        get
        {
            return _node;
        }
        set
        {
            _node = value;
            XMLPropertyManager xpm = XMLPropertyManager.getInstance;

            // get modules of group module
            XMLNode modulesNode = xpm.GetNode(_node, "Groupmodules");
            XMLNodeList moduleNodes = modulesNode.GetNodeList("module");

            // When no module list is returned, GroupModules is left as it was.
            if (moduleNodes != null)
            {
                foreach (XMLNode node in moduleNodes)
                {
                    XMLPropertyAttributes attributes = xpm.GetAttributes(node);
                    if (!attributes.HasAttribute("type"))
                    {
                        // if not define via XML, look for all modules in the stage (by name) and add them
                        SceneRepository repository = SceneRepository as SceneRepository;
                        if (repository != null)
                        {
                            // The module name is read from the entry's "_text" value.
                            string name = node.GetValue("_text");
                            // if module is part of the stage, add it and all included modules to _groupObjects
                            GameObject pModule = repository.GetModule(name);

                            GroupModules.Add(pModule);
                        }
                    }
                    else
                    {
                        SceneRepository repository = SceneRepository as SceneRepository;
                        if (repository != null)
                        {
                            GameObject pModule = repository.CreateModule(node);
                            GroupModules.Add(pModule);
                        }
                    }
                }
            }

            // set layout style
            LayoutStyle = string.Empty;
            // LayoutStyle is reset to an empty string first, so a node without a layout tag clears
            // any previous value.
            if (xpm.hasTag(_node, "layout"))
            {
                LayoutStyle = XMLPropertyManager.getInstance.GetString(_node, "layout");
            }
        }
    }
    #endregion IModule2dGroupRepository Members
}
