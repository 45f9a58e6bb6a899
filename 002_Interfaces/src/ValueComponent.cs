/*
 * Binds a named variable in VariableDatabase to a module component on the same GameObject, passing
 * values through an IValueConverter in both directions. Init reads the data type, the variable
 * name and an optional converter, then finds the module and subscribes to VariableChangedMessage.
 * Values coming from the module go through SetValue, which stores and publishes both the converted
 * and the raw value. Values coming from the database or from messages are converted back and
 * pushed to the module through SetValueInParent.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using UnityEngine;
using Object = UnityEngine.Object;

public class ValueComponent : MediaComponent, ISubscriber<VariableChangedMessage>
{
    private string _variableName;
    private object _value;
    private IValueComponentToModule _module;
    private IValueConverter _converter;
    /// <summary>
    /// This data type picks a standard converter when no converter node is given; it is int unless
    /// a data attribute says otherwise.
    /// </summary>
    private string _type = "int";

    public ValueComponent()
    {
    }

    /// <summary>
    /// The database is read again whenever the object is enabled after Init has bound a module, so
    /// the module gets the stored value.
    /// </summary>
    void OnEnable()
    {
        if (_module != null)
        {
            SetDataBaseValue();
        }
    }

    public override void Init(XMLNode mediaNode, string sceneName)
    {
        try
        {

            XMLPropertyAttributes attr = XMLPropertyManager.getInstance.GetAttributes(mediaNode);
            if (attr.HasAttribute("data"))
            {
                _type = attr.GetString("data");
            }

            if (XMLPropertyManager.getInstance.hasTag(mediaNode, "var"))
            {
                XMLNode var = XMLPropertyManager.getInstance.GetNode(mediaNode, "var");
                if (var != null)
                {
                    _variableName = XMLPropertyManager.getInstance.GetString(var);
                }
            }

            
            Type converterType = null;
            XMLPropertyAttributes converterAttributes = null;
            if (XMLPropertyManager.getInstance.hasTag(mediaNode, "converter"))
            {
                XMLNode converterNode = XMLPropertyManager.getInstance.GetNode(mediaNode, "converter");
                string converterName = null;
                

                converterName = XMLPropertyManager.getInstance.GetString(converterNode);
                // The converter node holds a type name. Type.GetType returns null for a name it
                // cannot resolve, and CreateInstance then throws, which ends Init in the catch
                // below before the module is found or the subscription is made.
                converterType = Type.GetType(converterName);
                _converter = Activator.CreateInstance(converterType) as IValueConverter;
                
                converterAttributes = XMLPropertyManager.getInstance.GetAttributes(converterNode);
                if (converterAttributes != null)
                {
                    if (converterAttributes.HasAttribute("scale"))
                    {
                        _converter.Scale = converterAttributes.GetFloat("scale");
                    }

                    if (converterAttributes.HasAttribute("offset"))
                    {
                        _converter.Offset = converterAttributes.GetFloat("offset");
                    }
                }
                
            }

            // The standard converter is used only when no converter node produced one.
            if (_converter == null)
            {
                converterType = GetStandardConverter(_type);
                if (converterType != null)
                {
                    _converter = Activator.CreateInstance(converterType) as IValueConverter;
                }
            }
            
            // The module is the first MonoBehaviour if it implements IValueComponentToModule,
            // otherwise the first MediaComponent that does. Without one, _module stays null and
            // SetDataBaseValue does nothing.
            MonoBehaviour firstBehaviour = gameObject.GetComponent<MonoBehaviour>();
            if (firstBehaviour is IValueComponentToModule)
            {
                _module = (IValueComponentToModule)firstBehaviour;
                _module.SetValueComponent(this);
            }
            else
            {
                MediaComponent[] mediaComponents = gameObject.GetComponents<MediaComponent>();
                foreach (MediaComponent mc in mediaComponents)
                {
                    if (mc is IValueComponentToModule)
                    {
                        _module = (IValueComponentToModule)mc;
                        _module.SetValueComponent(this);
                        break;
                    }
                } 
            }
            EventAggregator.Instance.Subscribe(this);

          
        }
        catch (Exception ex)
        {
            // Errors are printed rather than rethrown, so fields set before the failure stay as
            // they are.
            print(ex.Message);
        }

    }

    public void SetDataBaseValue()
    {
        if (_module != null)
        {
            UpdateValue();
            if (_value != null)
            {
                SetValueInParent();
            }
        }
    }

    public void SetValue(object value)
    {

        // The converted value is stored under the variable name and the raw one under the name
        // plus _unconverted. Both are published with the module's scene name.
        object newValue = _converter.Convert(value);

        if (_value != newValue)
        {
            _value = newValue;
            VariableDatabase.getInstance.SetValue(_variableName, _value);
            VariableDatabase.getInstance.SetValue(_variableName + "_unconverted", value);
            // Notify value changed listeners

            EventAggregator.Instance.Publish(new VariableChangedMessage(_variableName, _value, _module.GetSceneName()));
            EventAggregator.Instance.Publish(new VariableChangedMessage(_variableName + "_unconverted", value, _module.GetSceneName()));
        }
    }

    public object GetValue()
    {
        return _value;
    }

    public object GetUnconvertedValue()
    {
        return _converter.ConvertBack(_value);
    }

    private void UpdateValue()
    {
        // Without a variable name, the current _value is kept.
        if (string.IsNullOrEmpty(_variableName))
        {
          return;
        }
        _value = VariableDatabase.getInstance.GetValue<object>(_variableName);
        if (_value != null)
        {
            // This keeps the _unconverted entry in step with the value just read.
            VariableDatabase.getInstance.SetValue(_variableName + "_unconverted", _converter.ConvertBack(_value));
        }

    }

    private void SetValueInParent()
    {
        object paramValue = _converter.ConvertBack(_value);
        _module.UpdateValue(paramValue);
    }


    private Type GetStandardConverter(string type)
    {
        try
        {
            // Converter classes are looked up by name. An unknown type string logs a message and
            // returns null, and so does a class Type.GetType cannot find; either way _converter
            // stays null.
            switch (type)
            {
                case "int": return Type.GetType("SimpleConverterInt");
                case "float": return Type.GetType("SimpleConverterFloat");
                case "bool": return Type.GetType("SimpleConverterBool");
                case "string": return Type.GetType("SimpleConverterString");
                default:
                    {
                        Debug.Log("No standardconverter found for type " + _type);
                        return null;
                    }
            }
        }
        catch (Exception ex)
        {
            print(ex.Message);
        }
        return null;
    }

    public void HandleMessage(VariableChangedMessage message)
    {
        // Only messages with an empty scene name are handled. A matching one overwrites _value
        // without conversion, and that value is converted back before it reaches the module.
        if (message.SceneName != string.Empty)
        {
          return;
        }
        if (message.VariableName == _variableName)
        {
            _value = message.VariableValue;
            SetValueInParent();
        }
    }
}
