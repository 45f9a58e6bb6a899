/*
 * Command that writes one or more configuration values into ConfigManager when executed.
 * Init(XMLNode) turns each param child into a ConfigParameter, and OnExecute applies them in
 * document order. A value flagged as a variable is first resolved through the VariableDatabase.
 * Names not yet known are added and existing ones are overwritten, and then the command finishes.
 */
using System.Collections.Generic;



public class CommandSetConfigParameter : Command
{
    private struct ConfigParameter
    {
        public string ParameterName;
        public string ParameterValue;
        /// <summary>
        /// When true, ParameterValue holds the name of a variable rather than the value itself.
        /// </summary>
        public bool IsVariable;

        public ConfigParameter(string parameterName, string parameterValue, bool isVariable)
        {
            ParameterName = parameterName;
            ParameterValue = parameterValue;
            IsVariable = isVariable;
        }
    }

    private List<ConfigParameter> _configParameters;

    public CommandSetConfigParameter()
    {
    }

    public override void Init(XMLNode commandNode)
    {
        base.Init(commandNode);

        _configParameters = InitializeConfigParameterList(commandNode);
    }

    private List<ConfigParameter> InitializeConfigParameterList(XMLNode commandNode)
    {
        List<ConfigParameter> configParameters = new List<ConfigParameter>();

        XMLNodeList parameterNodeList = XMLPropertyManager.getInstance.GetNodeList(commandNode, "param");
        foreach (XMLNode parameterNode in parameterNodeList)
        {
            ConfigParameter configParameter = CreateParameterStruct(parameterNode);
            configParameters.Add(configParameter);
        }

        return configParameters;
    }

    private ConfigParameter CreateParameterStruct(XMLNode parameterXMLNode)
    {
        // The name comes from the name attribute and the value from the element text; isvariable
        // defaults to false when absent. For example, <param name="volume"
        // isvariable="true">MasterVol</param> stores name volume, value MasterVol and true.
        XMLPropertyAttributes attributes = XMLPropertyManager.getInstance.GetAttributes(parameterXMLNode);

        string parameterName = attributes.GetString("name");
        string parameterValue = XMLPropertyManager.getInstance.GetString(parameterXMLNode);
        bool isVariable = false;
        if (attributes.HasAttribute("isvariable"))
        {
            isVariable = attributes.GetBool("isvariable");
        }

        return new ConfigParameter(parameterName, parameterValue, isVariable);
    }

    public override void Init(Command command)
    {
        base.Init(command);
        CommandSetConfigParameter theCommand = command as CommandSetConfigParameter;
        // Only the reference is copied, so both instances then share the same list object.
        this._configParameters = theCommand._configParameters;
    }

    protected override void OnExecute()
    {
        foreach (ConfigParameter configParameter in _configParameters)
        {
            SetConfigParameter(configParameter);
        }

        FinishCommand(); 
    }

    private void SetConfigParameter(ConfigParameter configParameter)
    {
        string configValue = configParameter.ParameterValue;
        if (configParameter.IsVariable)
        {
            configValue = VariableDatabase.getInstance.GetValue<string>(configValue);
        }

        // A name not yet present is added and an existing one is set, so the same parameter list
        // can run repeatedly.
        if (!ConfigManager.Instance.HasProperty(configParameter.ParameterName))
        {
            ConfigManager.Instance.AddString(configParameter.ParameterName, configValue);
        }
        else {
            ConfigManager.Instance.SetString(configParameter.ParameterName, configValue);
        }
    }
}
