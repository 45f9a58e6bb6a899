/*
 * Reads the configuration of a 2D table module when Node is assigned. Four string tags are
 * required: scrollbarOffset, scrollViewHeight, focusStyle and tableCallback. A scheme tag with at
 * least one Module child is also required. A missing one throws TagNotFoundException with the
 * node's line number. Each scheme module is created through the scene repository and appended to
 * TableModules. The scrollbarStyleVertical, datasets and layout tags are optional.
 */
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using Assets.Source.Repositories;

internal class Module2dTableRepository : IModule2dTableRepository, IModuleRepository
{
    #region Private member variables

    private XMLNode _node;

    #endregion Private member variables

    #region Constructor

    public Module2dTableRepository()
    {
        // Created here because the Node setter appends to the list without clearing it.
        TableModules = new List<GameObject>();
    }

    #endregion Constructor

    #region IModule2dTableRepository Members

    public string LayoutStyle
    {
        get;
        set;
    }

    public List<GameObject> TableModules
    {
        get;
        set;
    }

	public XMLNodeList Datasets 
	{ 
		get; set; 
	}

    public ISceneRepository SceneRepository
    {
        get;
        set;
    }

    public string ScrollbarOffset
    {
        get;
        set;
    }

    public string ScrollbarStyleVertical
    {
        get;
        set;
    }

    public string ScrollViewHeight
    {
        get;
        set;
    }

    public int NodeLine
    {
        get;
        set;
    }

    public string TableCallback
    {
        get;
        set;
    }

    public string FocusStyle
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
            // Tags are checked in the order below. Properties assigned before a missing tag throws
            // keep their new values.
            XMLPropertyManager xpm = XMLPropertyManager.getInstance;

            // get scrollbar offset
            if (xpm.hasTag(_node, "scrollbarOffset"))
            {
                ScrollbarOffset = xpm.GetString(_node, "scrollbarOffset");
            }
            else
            {
                throw new TagNotFoundException("Tag missing: <scrollbarOffset> Line: "+_node.LineNumber);
            }

            // get scrollbar style
            if (xpm.hasTag(_node, "scrollbarStyleVertical"))
            {
                // This tag is optional; without it, ScrollbarStyleVertical keeps whatever value it
                // had.
                ScrollbarStyleVertical = xpm.GetString(_node, "scrollbarStyleVertical");
            }

            // get view height of scroll bar
            if (xpm.hasTag(_node, "scrollViewHeight"))
            {
                ScrollViewHeight = xpm.GetString(_node, "scrollViewHeight");
            }
            else
            {
                throw new TagNotFoundException("Tag missing: <scrollViewHeight> Line: "+_node.LineNumber);
            }

            // get focus style
            if (xpm.hasTag(_node, "focusStyle"))
            {
                FocusStyle = xpm.GetString(_node, "focusStyle");
            }
            else
            {
                throw new TagNotFoundException("Tag missing: <focusStyle> Line: "+_node.LineNumber);
            }

            // get Js function name to process click on table
            if (xpm.hasTag(_node, "tableCallback"))
            {
                TableCallback = xpm.GetString(_node, "tableCallback");

            }
            else
            {
                throw new TagNotFoundException("Tag missing: <tableCallback> Line: "+_node.LineNumber);
            }

            // get module scheme of the cell element
            XMLNode schemeNode = null;
            if (xpm.hasTag(_node, "scheme"))
            {
                schemeNode = xpm.GetNode(_node, "scheme");
                XMLNodeList moduleNodes = schemeNode.GetNodeList("Module");

                // An empty scheme counts as missing modules and throws, even though the scheme tag
                // is present.
                if ((moduleNodes != null) && (moduleNodes.Count > 0))
                {
                    // Scheme modules require SceneRepository to be the concrete SceneRepository
                    // class, since CreateModule is called on the cast result.
                    SceneRepository repository = SceneRepository as SceneRepository;
                    foreach (XMLNode node in moduleNodes)
                    {
                        TableModules.Add(repository.CreateModule(node));
                    }
                }
                else
                {
                    throw new TagNotFoundException("Modules missing for <scheme> at Line: "+_node.LineNumber);
                }
            }
            else
            {
                throw new TagNotFoundException("Tag missing: <scheme> Line: "+_node.LineNumber);
            }

			// Reset on every assignment. Without a datasets tag, Datasets stays null; with one, it
			// holds the data children.
			Datasets = null;
			if (xpm.hasTag (_node, "datasets"))
			{
				XMLNode datasetsNode = xpm.GetNode(_node, "datasets");
				Datasets = xpm.GetNodeList (datasetsNode, "data");
			}

            // set layout style
            LayoutStyle = string.Empty;
            // A node without a layout tag leaves LayoutStyle empty.
            if (xpm.hasTag(_node, "layout"))
            {
                LayoutStyle = XMLPropertyManager.getInstance.GetString(_node, "layout");
            }
        }
    }
    #endregion IModule2dTableRepository Members
}
