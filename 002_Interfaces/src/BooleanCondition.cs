/*
 * Checks a named boolean variable against a fixed true or false value, reading the variable's
 * current value from VariableDatabase on each Compare call. Only EQ and NE can match, and any
 * other operator leaves the result false. On export the condition becomes a spaced condition
 * string inside a Condition element typed bool.
 */
using System.Xml;

public class BooleanCondition : CommandFunctionCondition
{
    private bool _comparingValue;
    private bool _variableValue;

    public BooleanCondition(string variableName, bool value, string comparingOperator, string logicalOperator)
    {
        this._VariableName = variableName;
        this._comparingValue = value;
        this._ComparingOperator = comparingOperator;
        this._LogicalOperator = logicalOperator;
        this._Result = false;
    }

    /// <summary>
    /// Used when no logical operator follows this condition; the empty string keeps
    /// CreateConditionListXmlNode from writing a LogicalOperator element after it.
    /// </summary>
    public BooleanCondition(string variableName, bool value, string comparingOperator)
    {
        this._VariableName = variableName;
        this._comparingValue = value;
        this._ComparingOperator = comparingOperator;
        this._LogicalOperator = string.Empty;
        this._Result = false;
    }

    public override bool Compare()
    {
        // Reset first, so a true left over from an earlier call never survives an operator that
        // matches no case.
        this._Result = false;
        _variableValue = VariableDatabase.getInstance.GetValue<bool>(_VariableName);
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
        }
        return this._Result;
    }

    #region XmlExport

    public override XmlNode CreateConditionXmlNode(XmlDocument document)
    {
        XmlNode condition = document.CreateElement("Condition");
        // bool.ToString gives True or False, so a condition on door EQ true is written as door EQ
        // True, which Convert.ToBoolean reads back without regard to case.
        condition.InnerText = CreateConditionString(_comparingValue.ToString());
        XmlAttribute typeAttr = document.CreateAttribute("type");
        typeAttr.InnerText = "bool";
        condition.Attributes.Append(typeAttr);
        return condition;
    }

    #endregion
}
