/*
 * Makes a set of child modules act as one. The repository supplies the member GameObjects, which
 * are re-parented under the group. Once the scene has loaded, each member is shifted by the
 * group's local position, collected as a Module2D and given a render priority relative to the
 * group. The group passes painting, visibility, alpha, priorities, table membership and
 * layout-name postfixes on to its members. With a layout style it also adds its own layout element
 * as the members' layout parent.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Module2DGroup : Module2D
{
    private Module2D _lastBoxElement = null;
    /// <summary>
    /// Filled only in OnSceneLoaded, so every call that loops over it does nothing before then;
    /// Paint and GetModuleByName use _modules instead.
    /// </summary>
    private readonly List<Module2D> _modulesInGroup = new List<Module2D>();
    private List<GameObject> _modules = new List<GameObject>();
    private string _layoutstyle = string.Empty;

    public override void InitByRepository(IModuleRepository repo)
    {
        base.InitByRepository(repo);

        var groupRepo = repo as IModule2dGroupRepository;
        if (groupRepo == null)
        {
            return;
        }
        _modules = groupRepo.GroupModules;
        // Members become transform children of the group; for any other repository type the method
        // returned above, and _modules stays empty.
        _modules.ForEach(x => x.gameObject.transform.parent = gameObject.transform);
        if (groupRepo.LayoutStyle != string.Empty)
        {
            _layoutstyle = groupRepo.LayoutStyle;
        }
    }

    public override void OnSceneLoaded()
    {
        foreach (Module2D module2D in _modules.Select(module => module.GetComponent<Module2D>()))
        {
            if (_layoutstyle != string.Empty)
            {
                module2D.SetParent(LayoutName);
            }
            // Adds the group's local position to each member's local position, e.g. a member at
            // (10,5) in a group at (100,50) ends at (110,55).
            var position = module2D.transform.localPosition;
            position += transform.localPosition;
            module2D.transform.localPosition = position;
            _modulesInGroup.Add(module2D);
        }
        // Pushes the group's priority to the newly collected members.
        OnSetRenderPriority(GetRenderPriority());
    }

    public override void Paint(LayoutEngine layout)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        if (!HasRight())
        {
            return;
        }
        base.Paint(layout);
        if (_layoutstyle != string.Empty)
        {
            layout.AddLayoutElement(Parent, LayoutName, _layoutstyle, LayoutParams, null, OnLayoutInfo);
        }
        // Visibility is checked on every frame; visible members paint into the same layout after
        // the group's own element has been added.
        List<GameObject> onlyVisible = _modules.Where(x => x.GetComponent<Module>().IsPaintVisible() == true).ToList();
        onlyVisible.ForEach(x => x.GetComponent<Module>().Paint(layout));
    }

    public override void SetVisible(bool visible)
    {
        base.SetVisible(visible);
        foreach (Module2D module in _modulesInGroup)
        {
            module.SetVisible(visible);
        }
    }

    public override float GetAlpha()
    {
        // The first member's alpha stands for the whole group; an empty group reports 0.
        float alpha = 0;
        if (_modulesInGroup.Count > 0)
        {
            alpha = _modulesInGroup[0].GetAlpha();
        }
        return alpha;
    }

    public override void SetAlpha(float alpha)
    {
        _modulesInGroup.ForEach(x => x.SetAlpha(alpha));
    }

    public override void OnSetRenderPriority(int nRenderPriority)
    {
        foreach (Module2D module in _modulesInGroup)
        {
            // Each member gets its own priority plus the group's: group 10 and member 2 give 12.
            module.OnSetRenderPriority(nRenderPriority + module.GetRenderPriority());
        }
    }

    protected override IMemento CreateState()
    {
        return new Module2dGroupMemento();
    }

    protected override void SetStateInternal(IMemento memento)
    {
        base.SetStateInternal(memento);

        var m2DGroupMemento = memento as Module2dGroupMemento;
        if (m2DGroupMemento == null)
        {
            return;
        }
        // Positions are restored by index, so the memento must hold at least as many positions as
        // there are members, in the order GetStateInternal wrote them.
        for (int i = 0; i < _modulesInGroup.Count; i++)
        {
            _modulesInGroup[i].SetGroupPosition(m2DGroupMemento.ModulePositions[i]);
        }
        OnSetRenderPriority(GetRenderPriority());
    }

    protected override void GetStateInternal(IMemento memento)
    {
        base.GetStateInternal(memento);

        var m2DGroupMemento = memento as Module2dGroupMemento;
        if (m2DGroupMemento == null)
        {
            return;
        }

        m2DGroupMemento.ModulePositions = _modulesInGroup.Select(x => x.transform.localPosition).ToList();
    }

    public override IModuleRepository CreateRepository()
    {
        return new Module2dGroupRepository();
    }

    /// <summary>
    /// With last = true, picks the member with the highest render priority above 0; on a tie the
    /// earlier member wins, and when none is above 0 the last member is used. Only that member is
    /// flagged, and the others are not cleared here. On an empty group, Last() throws
    /// InvalidOperationException.
    /// </summary>
    public override void SetLastBoxElement(bool last)
    {
        if (last)
        {
            _lastBoxElement = _modulesInGroup.Last();
            int maxPriority = 0;
            foreach (Module2D module2D in _modulesInGroup)
            {
                int thisPriority = module2D.GetRenderPriority();
                if (thisPriority > maxPriority)
                {
                    maxPriority = thisPriority;
                    _lastBoxElement = module2D;
                }
            }
            _lastBoxElement.SetLastBoxElement(true);
        }
        else
        {
            _modulesInGroup.ForEach(x => x.SetLastBoxElement(false));
        }
    }

    public Module2D GetLastBoxElement()
    {
        return _lastBoxElement;
    }

    public override void SetLayoutNamePostfix(string postfix)
    {
        base.SetLayoutNamePostfix(postfix);
        foreach (Module2D module in _modulesInGroup)
        {
            module.SetLayoutNamePostfix(postfix);
            // The postfix changes LayoutName, so with a layout style members are re-parented to the
            // new name after it is applied.
            if (_layoutstyle != string.Empty)
            {
                module.SetParent(LayoutName);
            }
        }
    }

    public override void SetTableParent(Module2DTable tableParent)
    {
        base.SetTableParent(tableParent);
        _modulesInGroup.ForEach(x => x.SetTableParent(tableParent));
    }

    public override void SetTableIndex(int index)
    {
        _modulesInGroup.ForEach(x => x.SetTableIndex(index));
    }

    /// <summary>
    /// Matches exact GameObject names over _modules, so it works before OnSceneLoaded; returns null
    /// when nothing matches.
    /// </summary>
    public GameObject GetModuleByName(string name)
    {
        foreach (GameObject module in _modules)
        {
            if (module.name.Equals(name))
            {
                return module;
            }
        }

        return null;
    }
}
