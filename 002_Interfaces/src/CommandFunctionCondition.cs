/*
 * Holds the state and helpers shared by the typed conditions. Each subclass fills the variable
 * name, the operators and the result in its constructor. Compare stores its outcome in _Result, so
 * a condition line can read it back through GetResult after evaluation.
 */
using System.Xml;

public abstract class CommandFunctionCondition
{
    protected readonly string _WhiteSpace = " ";
    protected string _ComparingVariableName = string.Empty;
    protected string _ComparingOperator;
    protected string _LogicalOperator;

    protected bool _Result;
    protected string _VariableName;

    public abstract bool Compare();
    public abstract XmlNode CreateConditionXmlNode(XmlDocument document);

    protected CommandFunctionCondition()
    {
    }

    public bool GetResult()
    {
        return this._Result;
    }

    public string GetLogicalOperator()
    {
        return this._LogicalOperator;
    }

    public XmlNode CreateLogicalOperatorXmlNode(XmlDocument document)
    {
        XmlNode logicalOperatorNode = document.CreateElement("LogicalOperator");
        logicalOperatorNode.InnerText = _LogicalOperator;
        return logicalOperatorNode;
    }

    protected string CreateConditionString(string comparingValue)
    {
        // Joins the three parts with single spaces, e.g. score GE 10, the same layout that
        // AddCondition splits apart.
        return _VariableName + _WhiteSpace + _ComparingOperator + _WhiteSpace + comparingValue;
    }
}
