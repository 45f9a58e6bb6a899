/// <summary>
/// Flips a boolean variable in VariableDatabase named by the required &lt;variable&gt; tag;
/// initialization throws CommandParsingException if the tag is missing or empty. A variable that
/// does not exist yet is created as true, while an existing one is inverted, so a stored false
/// becomes true and a stored true becomes false. The command finishes right after the write.
/// </summary>
public class CommandToggleBool : Command
{
    private string _variable;
    public CommandToggleBool()
    {

    }

    public override void Init(XMLNode commandNode)
    {
        base.Init(commandNode);

        XMLPropertyManager xmlProps = XMLPropertyManager.getInstance;

        if (XMLPropertyManager.getInstance.hasTag(commandNode, "variable"))
        {
            _variable = XMLPropertyManager.getInstance.GetString(commandNode, "variable");
            if (_variable == string.Empty || _variable == null)
                throw new CommandParsingException("CommandToggleBool: no <variable> found in line " + commandNode.LineNumber);
        }
        else
        {
            throw new CommandParsingException("CommandToggleBool: no <variable> found in line " + commandNode.LineNumber);
        }
    }

    protected override void OnExecute()
    {
        bool toggleVar = true;
        if (VariableDatabase.getInstance.Exists(_variable))
        {
            toggleVar = VariableDatabase.getInstance.GetValue<bool>(_variable);
            toggleVar = !toggleVar;
        }

        VariableDatabase.getInstance.SetValue(_variable, toggleVar);
        FinishCommand();
    }
}
