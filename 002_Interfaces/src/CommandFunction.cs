/*
 * Groups other commands into a function that is parsed from XML Line elements and then run either
 * all at once or one line per frame. Init(XMLNode) builds a list of line objects (plain lines,
 * sub-line lists and condition lines) and stores it in the shared property dictionary. SetCommands
 * resolves each line against a command dictionary or a scene repository. OnExecute either runs
 * every line and finishes at once, or, with the "singlestep" execution method, runs one line there
 * and one per Update call. In single-step mode _lineCount tracks the position until the last line
 * finishes the command and rewinds it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Assets.Source.Repositories;

public class CommandFunction : Command
{
    /// <summary>
    /// The line list lives in the base class property dictionary under the "commandFunctionLines"
    /// key rather than in a field. The getter only casts, so it returns null while the key holds
    /// null, as it does after the scene-based Init.
    /// </summary>
    private List<ICommandFunctionLine> _commandLines
    {
        get { return (List<ICommandFunctionLine>) _PropertyDictionary["commandFunctionLines"]; }
        set { _PropertyDictionary["commandFunctionLines"] = value; }
    }

    /// <summary>
    /// Only "singlestep" is checked. Any other value, including null when SetExecutionMethod is
    /// never called, runs all lines at once.
    /// </summary>
    private string _executionMethod;
    /// <summary>
    /// Index of the next line to run in single-step mode. It is reset to 0 on init and whenever the
    /// command finishes.
    /// </summary>
    private int _lineCount;

    public override void Init(IScene scene, string commandName = null, string moduleName = null)
    {
        base.Init(scene, commandName, moduleName);
        // Registers the key with no lines, which makes OnExecute finish immediately.
        _PropertyDictionary.Add("commandFunctionLines", null);
        ReferingScene = scene;
        SetupCommand();
        _lineCount = 0;
    }

    public override void Init(XMLNode node)
    {
        base.Init(node);
        XMLPropertyManager propertyManager = XMLPropertyManager.getInstance;
        XMLNodeList commandList = propertyManager.GetNodeList(node, "Line");
        // A function without Line elements is a parsing error, reported with the command's line
        // number.
        if (commandList != null)
        {
            _commandLines = new List<ICommandFunctionLine>();

            foreach (XMLNode commandLineNode in commandList)
            {
                ICommandFunctionLine commandLine = null;

                // A line is either plain, a sub-line list or a condition line; a line with both
                // SubLines and Conditions is a condition line.
                if (propertyManager.hasTag(commandLineNode, "SubLines"))
                {
                    commandLine = CreateCommandSubLine(commandLineNode);
                }

                if (propertyManager.hasTag(commandLineNode, "Conditions"))
                {
                    commandLine = CreateConditionLine(commandLineNode);
                }
                else if (commandLine == null)
                {
                    commandLine = CreateCommandLine(commandLineNode);
                }

                _commandLines.Add(commandLine);
            }
        }
        else
        {
            string tmpMsg = "CommandFunction: Coudn't parse CommandFunction. No Lines in the CommandFunction found. Line: " +
                            _CommandLineNumber;
            throw new CommandParsingException(tmpMsg);
        }
        _lineCount = 0;
    }

    /// <summary>
    /// Reads the Line children of the sub-line node into a CommandFunctionSubLine. Each child is
    /// parsed as a plain command line, so sub-lines do not nest further. Returns null when no child
    /// Line list is found.
    /// </summary>
    private CommandFunctionSubLine CreateCommandSubLine(XMLNode node)
    {
        CommandFunctionSubLine commandLine = null;
        XMLPropertyManager propertyManager = XMLPropertyManager.getInstance;
        XMLNode commandSubLineNode = propertyManager.GetNode(node, "Sublines");
        XMLNodeList commandList = propertyManager.GetNodeList(commandSubLineNode, "Line");

        if (commandList != null)
        {
            commandLine = new CommandFunctionSubLine();
            commandLine.CommandLines = new List<ICommandFunctionLine>();

            foreach (XMLNode commandLineNode in commandList)
            {
                commandLine.CommandLines.Add(CreateCommandLine(commandLineNode));
            }
        }

        return commandLine;
    }

    /// <summary>
    /// Builds a condition line from paired Condition and LogicalOperator elements, then attaches
    /// the sub-lines found in the same node.
    /// </summary>
    private CommandFunctionConditionLine CreateConditionLine(XMLNode node)
    {
        var commandLine = new CommandFunctionConditionLine(_CommandLineNumber);
        XMLPropertyManager propertyManager = XMLPropertyManager.getInstance;
        XMLNode conditionNode = propertyManager.GetNode(node, "Conditions");
        XMLNodeList conditionList = propertyManager.GetNodeList(conditionNode, "Condition");
        XMLNodeList operatorList = propertyManager.GetNodeList(conditionNode, "LogicalOperator");
        
        // The number of operators must be one less than the conditions: A op B op C needs two
        // operators, and a single condition needs none.
        if (conditionList != null && (operatorList != null ? operatorList.Count : 0) == conditionList.Count - 1)
        {
            // Operator i joins condition i and condition i+1, and the last condition gets an empty
            // operator. For example, three conditions and two operators give (c0, op0), (c1, op1),
            // (c2, "").
            for (int i = 0; i < conditionList.Count; i++)
            {
                var exp = (XMLNode) conditionList[i];
                string expType = exp.GetValue("@type");
                string expression = exp.GetValue("_text");
                string isVariable = exp.GetValue("@isvariable");
                string logicalOperator = string.Empty;
                if (i < conditionList.Count - 1)
                {
                    var op = (XMLNode) operatorList[i];
                    logicalOperator = op.GetValue("_text");
                }
                commandLine.AddCondition(expType, expression, logicalOperator, isVariable);
            }
        }
        else
        {
            string tmpMsg = "CommandFunction: Couldn't create ConditionLine. Line: " + _CommandLineNumber;
            throw new CommandParsingException(tmpMsg);
        }

        commandLine.Sublines = CreateCommandSubLine(node);

        return commandLine;
    }

    /// <summary>
    /// Creates a reference to another command by name, storing the current scene name with it.
    /// </summary>
    private CommandFunctionLine CreateCommandLine(XMLNode node)
    {
        var commandLine = new CommandFunctionLine();
        commandLine.CommandName = node.GetValue("_text");
        commandLine.SceneName = ReferingScene.Name;

        /* recursive calls are illegal
         * check if calling command has the same name as the execution command "this".
         */
        if (commandLine.CommandName == CommandName)
        {
            string tmpMsg = "CommandFunction: Illegal command. Recursive functionallity is not supported. Line: " +
                          _CommandLineNumber;
            throw new CommandParsingException(tmpMsg);
        }

        return commandLine;
    }

    /// <summary>
    /// Resolves every line's command from the given dictionary. A CommandNotFoundException is
    /// rethrown with this function's line number appended to its message.
    /// </summary>
    public void SetCommands(IDictionary<string, Command> coms)
    {
        try
        {
            _commandLines.ForEach(x => x.SetCommand(coms));
        }
        catch (CommandNotFoundException e)
        {
            throw new CommandNotFoundException(e.Message + ". Line: " + _CommandLineNumber);
        }
    }

    /// <summary>
    /// Same resolution as the dictionary overload, but against a scene repository.
    /// </summary>
    public void SetCommands(SceneRepository scene)
    {
        try
        {
            _commandLines.ForEach(x => x.SetCommand(scene));
        }
        catch (CommandNotFoundException e)
        {
            throw new CommandNotFoundException(e.Message + ". Line: " + _CommandLineNumber);
        }
    }

    public void SetExecutionMethod(string executionMethod)
    {
        _executionMethod = executionMethod;
    }

    /// <summary>
    /// A null list, as set by the scene-based Init, finishes at once. Otherwise the non-single-step
    /// mode runs every line in list order within this call and then finishes, while single-step
    /// mode runs only the first line here.
    /// </summary>
    protected override void OnExecute()
    {
        if (_commandLines == null)
        {
            FinishCommand();
            return;
        }

        if (_executionMethod == "singlestep")
        {
            ExecuteLine();
        }
        else
        {
            _commandLines.ForEach(c => c.ExecuteLine());
            FinishCommand();
        }
    }

    /// <summary>
    /// In single-step mode, each Update call runs the next line after base.Update has run.
    /// </summary>
    public override void Update()
    {
        base.Update();
        if (_executionMethod == "singlestep")
        {
            ExecuteLine();
        }
    }

    private void ExecuteLine()
    {
        _commandLines[_lineCount].ExecuteLine();
        _lineCount++;
        if (_lineCount == _commandLines.Count)
        {
            FinishCommand();
        }
    }


    /// <summary>
    /// Finishes under this command's own name and rewinds the single-step index, so a later
    /// execution starts again from the first line.
    /// </summary>
    protected override void FinishCommand()
    {
        FinishCommand(CommandName);
        _lineCount = 0;
    }

    /// <summary>
    /// Searches plain lines and the direct sub-lines of condition lines for a command with the
    /// given name. Sub-line lists that are not inside a condition line, and any deeper levels, are
    /// not searched.
    /// </summary>
    public bool HasCommand(string name)
    {
        foreach (ICommandFunctionLine command in _commandLines)
        {
            if (command is CommandFunctionLine)
            {
                if (((CommandFunctionLine)command).CommandName.Equals(name))
                {
                    return true;
                }
            }
            else if (command is CommandFunctionConditionLine)
            {
                List<ICommandFunctionLine> subLines = ((CommandFunctionConditionLine)command).Sublines.CommandLines;
                foreach (ICommandFunctionLine subLine in subLines)
                {
                    if (subLine is CommandFunctionLine && ((CommandFunctionLine)subLine).CommandName.Equals(name))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public void DeleteCommandLine(string commandName)
    {
    }
}
