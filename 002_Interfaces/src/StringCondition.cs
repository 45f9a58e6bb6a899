/*
 * Compares a named string variable from VariableDatabase with a fixed text using EQ or NE; any
 * other operator gives false. A missing variable, read as null, is treated as an empty string, so
 * under EQ it matches an empty comparing value, such as one parsed from the text x EQ followed by
 * a trailing space.
 */
using System;
using System.Xml;

public class StringCondition : CommandFunctionCondition
{
    private string _comparingValue;
    private string _variableValue;

    public StringCondition(string variableName, string value, string comparingOperator, string logicalOperator)
    {
        this._VariableName = variableName;
        this._comparingValue = value;
        this._ComparingOperator = comparingOperator;
        this._LogicalOperator = logicalOperator;
        this._Result = false;
    }

    public StringCondition(string variableName, string value, string comparingOperator)
    {
        this._VariableName = variableName;
        this._comparingValue = value;
        this._ComparingOperator = comparingOperator;
        this._LogicalOperator = string.Empty;
        this._Result = false;
    }

    public override bool Compare()
    {
        this._Result = false;
        _variableValue = VariableDatabase.getInstance.GetValue<string>(_VariableName);
        if (_variableValue == null)
        {
            _variableValue = string.Empty;
        }
        switch (this._ComparingOperator)
        {
            case "EQ":
                // String.Equals is ordinal and case-sensitive, so Open and open differ.
                if ( String.Equals(this._variableValue, this._comparingValue))
                {
                    this._Result = true;
                }
                break;
            case "NE":
                if (!String.Equals(this._variableValue, this._comparingValue))
                {
                    this._Result = true;
                }
                break;
        }
        return this._Result;
    }

    #region XmlExport

    public override XmlNode CreateConditionXmlNode(XmlDocument document)
    {
        XmlNode condition = document.CreateElement("Condition");
        // The value is written as it is; a value with spaces survives reloading because
        // AddCondition rejoins everything after the operator.
        condition.InnerText = CreateConditionString(_comparingValue);
        XmlAttribute typeAttr = document.CreateAttribute("type");
        typeAttr.InnerText = "string";
        condition.Attributes.Append(typeAttr);
        return condition;
    }

    #endregion
}
