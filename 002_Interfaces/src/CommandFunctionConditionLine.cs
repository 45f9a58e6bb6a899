/*
 * Holds one conditional line of a command function: a list of typed conditions parsed from text
 * and a block of sublines that runs only when those conditions pass. AddCondition splits each
 * condition string and builds an IntegerCondition, FloatCondtion, BooleanCondition or
 * StringCondition from the type name. Sublines must be assigned before SetCommand, ExecuteLine or
 * the XML export is called, because each of them reads its CommandLines directly. When the line
 * runs, every condition is compared in order and the results are then chained pairwise through
 * each condition's logical operator.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Assets.Source.Repositories;

public class CommandFunctionConditionLine : ICommandFunctionLine
{
    /// <summary>
    /// Used only to name the source line in parse error messages.
    /// </summary>
    private readonly int _commandLineNumber;
    /// <summary>
    /// Holds the last string given to AddCondition, for the parse error message.
    /// </summary>
    private string _conditionString;

    private List<CommandFunctionCondition> _conditionList;
    public CommandFunctionSubLine Sublines;
    public CommandFunctionConditionLine(int commandLineNumber)
    {
        _conditionList = new List<CommandFunctionCondition>();
        _commandLineNumber = commandLineNumber;
    }

    public void AddCondition(string type, string conditionString, string logicalOperator, string isVariableString)
    {
        _conditionString = conditionString;
        // Splitting on single spaces makes the first part the variable and the second the
        // operator, and the rest is rejoined as the value, so a string value may contain spaces.
        // E.g. name EQ John Smith gives name, EQ and John Smith. A string with fewer than three
        // parts is dropped without error.
        string[] strSplit = conditionString.Split(' ');
        if (strSplit.Length >= 3)
        {
            string variableName = strSplit[0];
            string comparingOperator = strSplit[1];
            string comparingValue = strSplit[2];
            if (strSplit.Length > 3)
            {
                for (int i = 3; i < strSplit.Length; i++)
                {
                    comparingValue += ' ' + strSplit[i];
                }
            }
            CommandFunctionCondition condition = this.GenerateCondition(type, variableName, comparingValue, comparingOperator, logicalOperator, isVariableString);
            this._conditionList.Add(condition);
        }
    }

    public void SetCommand(IDictionary<string, Command> coms)
    {
        // Only the sublines hold commands to bind; the conditions read variables and need no
        // binding.
        Sublines.CommandLines.ForEach(x => x.SetCommand(coms));
    }

    public void SetCommand(SceneRepository scene)
    {
        Sublines.CommandLines.ForEach(x => x.SetCommand(scene));
    }

    public void ExecuteLine()
    {
        if (IsConditionValid())
        {
            Sublines.CommandLines.ForEach(x => x.ExecuteLine());
        }
    }

    private bool IsConditionValid()
    {
        bool result = false;
        // Every condition is compared so that each stored result is current before CheckConditions
        // reads it through GetResult. With a single condition the loop's last result is the
        // answer, and with an empty list the result stays false, so the sublines never run.
        foreach (CommandFunctionCondition condition in _conditionList)
        {
            result = condition.Compare();
        }

        if (_conditionList.Count > 1)
        {
            result = this.CheckConditions();
        }

        return result;
    }

    /// <summary>
    /// Combines adjacent pairs, condition i with i+1, using condition i's logical operator, and
    /// returns false at the first pair that fails. E.g. for A AND B OR C with A true, B false and C
    /// true, the A,B pair gives false and the line fails even though the OR pair is true. A missing
    /// or unknown operator between two conditions also gives false, and the last condition's
    /// operator is never read.
    /// </summary>
    private bool CheckConditions()
    {
        bool result = false;

        for (int i = 0; i < _conditionList.Count - 1; i++ )
        {
            switch (_conditionList[i].GetLogicalOperator())
            {
                case "AND":
                    result = _conditionList[i].GetResult() && _conditionList[i + 1].GetResult();
                    break;
                case "OR":
                    result = _conditionList[i].GetResult() || _conditionList[i + 1].GetResult();
                    break;
                default:
                    result = false;
                    break;
            }
            if (!result)
            {
                return result;
            }
        }
        return result;
    }

    private CommandFunctionCondition GenerateCondition(string type, string variableName, string value, string comparingOperator, string logicalOperator, string isVariableString)
    {
        CommandFunctionCondition condition = null;
        bool isComparingVariable = false;
        string comparingVariableName = string.Empty;

        // Convert.ToBoolean accepts only true or false text, in any case, and this call sits
        // outside the try blocks below. When it is true, the value text is taken as the name of a
        // second variable to compare against.
        if (!string.IsNullOrEmpty(isVariableString))
        {
            isComparingVariable = Convert.ToBoolean(isVariableString);
            if(isComparingVariable)
            {
                comparingVariableName = value;
            }
        }
        // Type names other than int, float, bool and string match no case and leave the condition
        // null.
        switch (type)
        {
            case "int":
                try
                {
                    // With a comparing variable the literal stays 0, and IntegerCondition reads
                    // the other variable at compare time. Only the int case passes a comparing
                    // variable name; the other types treat the value text as a literal.
                    int comparingValue = 0;
                    if (!isComparingVariable)
                    {
                        comparingValue = Convert.ToInt32(value);
                    }
                    condition = new IntegerCondition(variableName, comparingValue, comparingOperator, logicalOperator, comparingVariableName);
                }
                catch (Exception e)
                {
                    ThrowConditionParsingException(type, value);
                }
                break;
            case "float":
                try
                {
                    // Invariant culture requires a dot as the decimal separator, e.g. 1.5, which
                    // matches what FloatCondtion writes on export.
                    float comparingValue = Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
                    // A null or empty logical operator selects the constructor that stores
                    // string.Empty.
                    if (string.IsNullOrEmpty(logicalOperator))
                    {
                        condition = new FloatCondtion(variableName, comparingValue, comparingOperator);
                    }
                    else
                    {
                        condition = new FloatCondtion(variableName, comparingValue, comparingOperator, logicalOperator);
                    }
                }
                catch (Exception e)
                {
                    ThrowConditionParsingException(type, value);
                }
                break;
            case "bool":
                try
                {
                    bool comparingValue = Convert.ToBoolean(value);
                    if (string.IsNullOrEmpty(logicalOperator))
                    {
                        condition = new BooleanCondition(variableName, comparingValue, comparingOperator);
                    }
                    else
                    {
                        condition = new BooleanCondition(variableName, comparingValue, comparingOperator, logicalOperator);
                    }
                }
                catch (Exception e)
                {
                    ThrowConditionParsingException(type, value);
                }
                break;
            case "string":
                // String values are used as text without conversion, so this case cannot fail to
                // parse.
                if (string.IsNullOrEmpty(logicalOperator))
                {
                    condition = new StringCondition(variableName, value, comparingOperator);
                }
                else
                {
                    condition = new StringCondition(variableName, value, comparingOperator, logicalOperator);
                }
                break;
        }
        return condition;
    }

    private void ThrowConditionParsingException(string type, string value)
    {
        string expMsg = "Couldn't parse CommandFunction. Value '" + value + "'  coudn't be converted into the given type '" + type + "' Condition: '" + _conditionString + "' Line: " + _commandLineNumber;
        throw new CommandParsingException(expMsg);
    }

    #region XmlExport

    public XmlNode CreateLineXmlNode(XmlDocument document)
    {
        return CreateConditionLineXmlNode(document);
    }

    private XmlNode CreateConditionLineXmlNode(XmlDocument document)
    {
        // The Conditions child comes before the sublines' Sublines element, the same order in
        // which ExecuteLine tests and then runs.
        XmlNode conditionLineNode = document.CreateElement("Line");
        conditionLineNode.AppendChild(CreateConditionListXmlNode(document));
        conditionLineNode.AppendChild(Sublines.CreateLineXmlNode(document));
        return conditionLineNode;
    }

    private XmlNode CreateConditionListXmlNode(XmlDocument document)
    {
        XmlNode conditionListNode = document.CreateElement("Conditions");
        foreach (CommandFunctionCondition condition in this._conditionList)
        {
            conditionListNode.AppendChild(condition.CreateConditionXmlNode(document));
            // A LogicalOperator element follows a condition only when it has one, so A AND B is
            // written as Condition, LogicalOperator, Condition.
            if (!string.IsNullOrEmpty(condition.GetLogicalOperator()))
            {
                conditionListNode.AppendChild(condition.CreateLogicalOperatorXmlNode(document));
            }
        }
        return conditionListNode;
    }
    #endregion
}
