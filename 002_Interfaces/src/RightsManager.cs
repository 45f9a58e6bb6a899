/*
 * Lazily created single store of access rules. For each component name it keeps role lists keyed
 * by filter level, and HasRight answers whether a role may use a component. Components without an
 * entry are open to every role.
 */
using System.Collections.Generic;

public class RightsManager
{
    /// <summary>
    /// Component name, then filter level, then a ';'-separated role list such as "A;B".
    /// </summary>
    private Dictionary<string, Dictionary<int, string>> _rights;

    private RightsManager()
    {

    }

    public string UserRole
    {
        get;
        set;
    }

    public static RightsManager getInstance
    {

        get
        {
            if (_instance == null)
            {
                _instance = new RightsManager();

                // Init runs on first access; calling it again clears all rights and resets
                // UserRole.
                _instance.Init();
            }

            return _instance;
        }
    }

    public void Init()
    {
        _rights = new Dictionary<string, Dictionary<int, string>>();
        UserRole = "ADM";
    }

    public void AddRight(string component, string roles, int filterlevel)
    {
        if (!_rights.ContainsKey(component))
        {
            _rights[component] = new Dictionary<int, string>();
        }

        // A second AddRight for the same component and level replaces the earlier roles.
        _rights[component][filterlevel] = roles;
    }

    public void RemoveRight(string component, int filterlevel)
    {
        if (_rights.ContainsKey(component))
        {
            Dictionary<int, string> rolesDictionary = _rights[component];
            rolesDictionary.Remove(filterlevel);
        }
    }

    public bool HasRight(string component, string role)
    {
        //if the component is not found in the rights managment, every role has access!
        if (!_rights.ContainsKey(component))
        {
            return true;
        }

        Dictionary<int, string> rolesDictionary = _rights[component];
        // Only the highest level present, from 4 down to 0, decides. For example, levels 1 "A" and
        // 3 "B" deny role A. Levels outside 0–4 are never consulted, and a component with none of
        // them denies every role.
        for (int i = 4; i >= 0; i--)
        {
            if (rolesDictionary.ContainsKey(i))
            {
                string roles = rolesDictionary[i];

                if (ContainsRole(roles, role))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        return false;
    }

    private bool ContainsRole(string roles, string role)
    {
        // Exact, case-sensitive match against each entry.
        string[] rolesArray = roles.Split(';');

        for (int i = 0; i < rolesArray.Length; i++)
        {
            if (rolesArray[i] == role)
            {
                return true;
            }
        }

        return false;
    }

    private static RightsManager _instance = null;
}
