/*
 * Compares a named int variable from VariableDatabase with either a fixed int or, when a comparing
 * variable name is set, that second variable's current value, using EQ, NE, GE, LE, GT or LT. Any
 * other operator leaves the result false. The XML form records which of the two kinds of condition
 * it holds, so it can be parsed back.
 */
using System.Xml;

public class IntegerCondition : CommandFunctionCondition
{
    private int _comparingValue;
    private int _variableValue;

    /// <summary>
    /// An empty comparing variable name selects the literal value; any other name makes Compare
    /// replace the literal with that variable's value.
    /// </summary>
    public IntegerCondition(string variableName, int value, string comparingOperator, string logicalOperator = "", string comparingVariableName = "")
    {
        this._VariableName = variableName;
        this._comparingValue = value;
        this._ComparingVariableName = comparingVariableName;
        this._ComparingOperator = comparingOperator;
        this._LogicalOperator = logicalOperator;
        this._Result = false;
    }

    public override bool Compare()
    {
        this._Result = false;
        _variableValue = VariableDatabase.getInstance.GetValue<int>(_VariableName);
        if(!string.IsNullOrEmpty(_ComparingVariableName))
        {
            // The fetched value overwrites _comparingValue, so the literal given to the
            // constructor is lost once a comparing variable is used. Export still writes the name,
            // because it checks the name first. E.g. level GE maxLevel with level 3 and maxLevel 5
            // gives false.
            _comparingValue = VariableDatabase.getInstance.GetValue<int>(_ComparingVariableName);
        }
        switch (this._ComparingOperator)
        {
            case "EQ":
                if (this._variableValue == this._comparingValue)
                {
                    this._Result = true;
                }
                break;
            case "NE":
                if (this._variableValue != this._comparingValue)
                {
                    this._Result = true;
                }
                break;
            case "GE":
                if (this._variableValue >= this._comparingValue)
                {
                    this._Result = true;
                }
                break;
            case "LE":
                if (this._variableValue <= this._comparingValue)
                {
                    this._Result = true;
                }
                break;
            // Strict and inclusive forms differ only at equality: score GT 10 with score 10 is
            // false, while GE is true.
            case "GT":
                if (this._variableValue > this._comparingValue)
                {
                    this._Result = true;
                }
                break;
            case "LT":
                if (this._variableValue < this._comparingValue)
                {
                    this._Result = true;
                }
                break;
        }
        return this._Result;
    }

    #region XmlExport

    /// <summary>
    /// Writes the comparing variable name, marked isvariable="true", when one is set, otherwise
    /// the literal value.
    /// </summary>
    public override XmlNode CreateConditionXmlNode(XmlDocument document)
    {
        XmlNode condition = document.CreateElement("Condition");
        condition.InnerText = CreateConditionString(string.IsNullOrEmpty(_ComparingVariableName) ? _comparingValue.ToString() : _ComparingVariableName);
        XmlAttribute typeAttr = document.CreateAttribute("type");
        typeAttr.InnerText = "int";
        condition.Attributes.Append(typeAttr);
        if (!string.IsNullOrEmpty(_ComparingVariableName))
        {
            XmlAttribute isVariableAttr = document.CreateAttribute("isvariable");
            isVariableAttr.InnerText = "true";
            condition.Attributes.Append(isVariableAttr);
        }
        return condition;
    }

    #endregion
}
