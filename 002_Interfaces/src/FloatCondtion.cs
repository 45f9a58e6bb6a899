/*
 * Compares a named float variable, read from VariableDatabase on each Compare call, with a fixed
 * float using EQ, NE, GE, LE, GT or LT. An unknown operator leaves the result false. On export the
 * value is written in invariant form, so CommandFunctionConditionLine, which parses float values
 * with the invariant culture, can read it back.
 */
using System.Globalization;
using System.Xml;

public class FloatCondtion : CommandFunctionCondition
{
    private float _comparingValue;
    private float _variableValue;

    public FloatCondtion(string variableName, float value, string comparingOperator, string logicalOperator)
    {
        this._VariableName = variableName;
        this._comparingValue = value;
        this._ComparingOperator = comparingOperator;
        this._LogicalOperator = logicalOperator;
        this._Result = false;
    }

    public FloatCondtion(string variableName, float value, string comparingOperator)
    {
        this._VariableName = variableName;
        this._comparingValue = value;
        this._ComparingOperator = comparingOperator;
        // An empty logical operator means no LogicalOperator element is written after this
        // condition on export.
        this._LogicalOperator = string.Empty;
        this._Result = false;
    }

    public override bool Compare()
    {
        // Cleared first, so an earlier true does not carry over when no case matches.
        this._Result = false;
        _variableValue = VariableDatabase.getInstance.GetValue<float>(_VariableName);
        switch (this._ComparingOperator)
        {
            // EQ and NE compare exactly, with no tolerance, so a value produced by arithmetic may
            // fail EQ against a literal that prints the same. If the variable is NaN, EQ and every
            // ordered comparison are false while NE is true.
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
    /// float.ToString uses the invariant culture, so a decimal dot is written whatever the current
    /// culture is.
    /// </summary>
    public override XmlNode CreateConditionXmlNode(XmlDocument document)
    {
        XmlNode condition = document.CreateElement("Condition");
        condition.InnerText = CreateConditionString(_comparingValue.ToString(CultureInfo.InvariantCulture));
        XmlAttribute typeAttr = document.CreateAttribute("type");
        typeAttr.InnerText = "float";
        condition.Attributes.Append(typeAttr);
        return condition;
    }
    #endregion
}
