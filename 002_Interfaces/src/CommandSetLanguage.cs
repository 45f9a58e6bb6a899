using UnityEngine;

/// <summary>
/// This command sets the language in the string database.
/// It is e.g. used to set the language via drop down menu
/// 
/// If the language is modified the command causes an event
/// to notify other modules on this language change.
/// 
/// <example>
/// Use
/// <code>
/// <Content ... type="Module2DCombobox">
///     <defCmd name="select" type="SetLanguage" Module="SetLanguage" >
///     </defCmd>
/// </Content>
/// </code>
/// </example>
/// 
/// Example implementation for language switching via Combobox
/// <code>
/// <defScene name="Switch_Language">
///
///	  <defModule namespace="GameLogic" name="LanguageScene" />
///
///   <defModule name="Camera" />
///   <defModule name="Languages" />
///   <defModule name="SetLanguage" />
///
///   <Content name="LanguageListScene" type="Module2DList"/>
/// 
///   <Content name="DEList" type="Module2DMenuEntry" Text$="TOKEN_DE" NavigateToScene="LanguageDE" />
///   <Content name="ENList" type="Module2DMenuEntry" Text$="TOKEN_EN" NavigateToScene="LanguageEN" />
///   <Content name="FRList" type="Module2DMenuEntry" Text$="TOKEN_FR" NavigateToScene="LanguageFR" />
///   <Content name="ITList" type="Module2DMenuEntry" Text$="TOKEN_IT" NavigateToScene="LanguageIT" />
///
/// 	<defCmd name="back" type="NavigateBackInHistory" Module="NavigateBackward">
///	  </defCmd>
/// </defScene>
///
///<!-- Switch language Combobox for submenu-->
///<defScene name="SwitchLanguageSubMenu">
///
///  <defModule namespace="GameLogic" name="LanguageScene" />
///
///  <defCmd name="FrameUpdate" type="FrameUpdate" Module="FrameUpdate" Permanent="1"/>
///
/// <defCmd name="showElements" type="Parallel" Module="Parallel" >
///    <Command name="ShowEntry" type="Parallel"/>
///    <Command name="ShowLanguageCombo" type="Parallel"/>
///    <Command name="ToggleLanguageCombo" type="Parallel"/>
/// </defCmd>
///
///	<defCmd name="hideElements" type="Parallel" Module="Parallel" >
///	   <Action state="hide">HideLanguageCombo</Action>
///	</defCmd>
///
/// <defCmd name="toggleCombobox" type="Parallel" Module="Parallel" >
///    <Action state="show">ShowLanguageCombo</Action>
///	   <Action state="toggle">ToggleLanguageCombo</Action>
/// </defCmd>
///
///  <Content name="Backbutton" type="Module2DMenuEntry" Text$="TOKEN_BACK" NavigateToScene="Main_GameMenu" />
///
///  <Content name="SwitchLanguage" type="Module2DSoundToggleButton">
///   <defCmd name="showElement" type="Control" Module="ShowHide">
///     <Action state="show">ShowEntry</Action>
///   </defCmd>
///  
///	 <defCmd name="hideElement" type="Control" Module="ShowHide">
///     <Action state="hide">HideLanguageCombo</Action>
///   </defCmd>
///  
///   <defCmd name="toggle" type="Control" Module="ToggleButton">
///     <Action state="ON">ToggleLanguageCombo</Action>
///   </defCmd>
///  
///   <Content name="LanguageCombo" type="Module2DCombobox">
///     <defCmd name="select" type="SetLanguage" Module="SetLanguage" >
///     </defCmd>
///  
///     <defCmd name="initComboEntries" type="Control" Module="InitLanguageCombo">
///       <Action state="init">InitLanguageCombo</Action>
///     </defCmd>
///   </Content>
///  </Content>
///
///</defScene>
/// </code>
/// </example>
public class CommandSetLanguage : Command
{
    /// <summary>
    /// The setter adds the key when absent, so it works before the dictionary holds it; the getter
    /// throws until one of the XML tags has been read.
    /// </summary>
    private bool _isVariable
    {
        get
        {
            return (bool)_PropertyDictionary["isVariable"];
        }
        set
        {
            if (_PropertyDictionary.ContainsKey("isVariable"))
            {
                _PropertyDictionary["isVariable"] = value;
            }
            else
            {
                _PropertyDictionary.Add("isVariable", value);
            }
        }
    }

public    string m_sLanguage;

    /// <summary>
    /// Initializes a new instance of the <see cref="CommandSetLanguage"/> class.
    /// </summary>
    public CommandSetLanguage()
    {
    }

    #region ICommand implementation

    public override void Init(XMLNode commandNode)
    {
        base.Init(commandNode);

        // "variable" wins over "language" when both tags are present; with neither, the language
        // stays null.
        if (XMLPropertyManager.getInstance.hasTag(commandNode, "variable") == true)
        {
            this._isVariable = true;
            this.m_sLanguage = XMLPropertyManager.getInstance.GetString(commandNode, "variable");
        }
        else if (XMLPropertyManager.getInstance.hasTag(commandNode, "language") == true)
        {
            this._isVariable = false;
            this.m_sLanguage = XMLPropertyManager.getInstance.GetString(commandNode, "language");
        }
    }

    public override void Init(Command command)
    {
        base.Init(command);

        try
        {
            // The language and whether it names a variable are copied.
            this.m_sLanguage = (command as CommandSetLanguage).m_sLanguage;
            this._isVariable = (command as CommandSetLanguage)._isVariable;
        }
        catch (System.Exception e)
        {
            // A wrong source type is only logged, and the language stays unset.
            print(e.Message);
        }
    }

    protected override void OnExecute()
    {
        string lang = m_sLanguage;

        if (this._isVariable == true)
        {
            lang = VariableDatabase.getInstance.GetValue<string>(m_sLanguage);
        }

        // Persisted first so the choice survives a restart, then applied to the string database.
        StartUpManager.SaveLanguage(lang);

        // switch to new language
        StringDatabase.getInstance.setLanguage(lang);
                        
        FinishCommand();
        
        enabled = false;
    }
    #endregion
}
