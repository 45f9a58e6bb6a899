/*
 * Animates a 2D module's position, size or both between parsed start and end vectors, using iTween
 * value tweens that push each interpolated value back into the module. Init parses the optional
 * position and size nodes into LayoutAnimationData, and OnScreenSizeChanged parses them again.
 * OnExecute starts one tween per enabled property, and both tweens are named after the command, so
 * OnDisable stops them together. Two end flags track completion. The completion callback that sets
 * the last flag starts DelayedFinish, which finishes the command at the end of the frame.
 */
using System;
using System.Globalization;
using UnityEngine;
using System.Collections;
using System.Linq;

public class CommandUIAnimateLayout : Command
{
    private iTween.EaseType m_easeType;
    private Module2D m_module;
    private bool m_animatePosition;
    private bool m_animateSize;

    /// <summary>
    /// Parsed data for each property, left null when that property isn't animated.
    /// OnScreenSizeChanged replaces these objects with freshly parsed ones.
    /// </summary>
    private LayoutAnimationData m_positionAnimationData;
    private LayoutAnimationData m_sizeAnimationData;
    /// <summary>
    /// Completion flags that OnExecute resets on every run. A property that isn't animated counts
    /// as ended at once, so only the animated properties hold back the finish.
    /// </summary>
    private bool m_positionAnimationEnded;
    private bool m_sizeAnimationEnded;

    /// <summary>
    /// Holds one parsed property: the start and end values and, per axis (index 0 is x, 1 is y),
    /// whether that value carried a '%' suffix. When IsStartDefined is false, the start is read
    /// from the module at execution time.
    /// </summary>
    private class LayoutAnimationData
    {
        public LayoutAnimationData(bool isStartDefined, Vector2 start, Vector2 end, bool[] isPercentageStart, bool[] isPercentageEnd)
        {
            this.IsStartDefined = isStartDefined;
            this.Start = start;
            this.End = end;
            this.IsPercentageStart = isPercentageStart;
            this.IsPercentageEnd = isPercentageEnd;
        }
        public bool IsStartDefined;
        public Vector2 Start;
        public Vector2 End;
        public bool[] IsPercentageStart;
        public bool[] IsPercentageEnd;
    }

    #region initialize
    public override void Init(XMLNode commandNode)
    {
        base.Init(commandNode);

        m_module = GetComponent<Module2D>();
        // Without a Module2D, parsing stops here and both animate flags stay false, so OnExecute
        // finishes the command without starting any tween.
        if (m_module == null)
        {
            Debug.LogWarning("This is no 2d-Module");
            return;
        }

        m_animatePosition = InitializeAnimatePosition(commandNode);

        if (m_animatePosition)
        {
            // The position child holds its own start and end. A missing end makes
            // InitializeAnimationData throw XMLParserException.
            XMLNode positionNode = XMLPropertyManager.getInstance.GetNode(commandNode, "position");
            m_positionAnimationData = InitializeAnimationData(positionNode, "position");
        }

        m_animateSize = InitializeAnimateSize(commandNode);
        if (m_animateSize)
        {
            XMLNode sizeNode = XMLPropertyManager.getInstance.GetNode(commandNode, "size");
            m_sizeAnimationData = InitializeAnimationData(sizeNode, "size");
        }

        m_easeType = InitializeEaseType(commandNode);
    }

    /// <summary>
    /// Copies the parsed data from another instance, including m_animatePosition and
    /// m_animateSize; the module is the one this copy sits on.
    /// </summary>
    public override void Init(Command command)
    {
        base.Init(command);
        CommandUIAnimateLayout ani = (command as CommandUIAnimateLayout);
        m_module = GetComponent<Module2D>();
        _node = ani._node;
        m_animatePosition = ani.m_animatePosition;
        m_animateSize = ani.m_animateSize;
        m_easeType = ani.m_easeType;
        // LayoutAnimationData is a class, so both commands share the same parsed objects until one
        // of them parses again in OnScreenSizeChanged.
        m_sizeAnimationData = ani.m_sizeAnimationData;
        m_positionAnimationData = ani.m_positionAnimationData;
    }
    #endregion

    protected override void OnExecute()
    {
        // Resetting the flags on every run makes a repeated execution wait for fresh completion
        // callbacks instead of reusing the previous run's flags.
        m_sizeAnimationEnded = false;
        m_positionAnimationEnded = false;

        if (m_animatePosition)
        {
            ExecuteAnimatePosition();
        }
        else
        {
            m_positionAnimationEnded = true;
        }

        if (m_animateSize)
        {
            ExecuteAnimateSize();
        }
        else
        {
            m_sizeAnimationEnded = true;
        }

        // This check only passes when neither property animates. Otherwise the end callbacks start
        // the finish.
        if (m_positionAnimationEnded && m_sizeAnimationEnded)
        {
            StartCoroutine("DelayedFinish", CommandName);
        }
    }

    private void ExecuteAnimatePosition()
    {
        // Casting a Vector2 to Vector3 sets z to 0, so the tween only interpolates x and y.
        Vector3 end = (Vector3)m_positionAnimationData.End;
        // Without a defined start, the tween begins at the module's current position as read when
        // the command executes, not when it was parsed.
        Vector3 start = (Vector3)m_module.GetCurrentPosition();

        if (m_positionAnimationData.IsStartDefined)
        {
            start = (Vector3)m_positionAnimationData.Start;
        }

        string updateCallbackMethod = "OnUpdatePosition";
        bool isXStartOrEndPercentage = false;
        bool isYStartOrEndPercentage = false;

        if (m_positionAnimationData != null)
        {
            isXStartOrEndPercentage = m_positionAnimationData.IsPercentageStart[0] || m_positionAnimationData.IsPercentageEnd[0];
            isYStartOrEndPercentage = m_positionAnimationData.IsPercentageStart[1] || m_positionAnimationData.IsPercentageEnd[1];
        }
        // An axis counts as a percentage if either its start or its end carried '%'. Any such axis
        // switches the update callback to the percentage variant.
        if (isXStartOrEndPercentage || isYStartOrEndPercentage)
        {
            updateCallbackMethod = "OnUpdatePositionPercentage";
        }

        // iTween calls the onupdate method by name on this GameObject with each interpolated
        // Vector3, and oncomplete passes CommandName to OnUpdatePositionEnd.
        iTween.ValueTo(this.gameObject, iTween.Hash(
        "name", CommandName,
        "from", start,
        "to", end,
        "time", Duration,
        "easetype", m_easeType,
        "onupdate", updateCallbackMethod,
        "oncomplete", "OnUpdatePositionEnd",
        "oncompletetarget", this.gameObject,
        "oncompleteparams", CommandName));
    }

    /// <summary>
    /// Mirrors ExecuteAnimatePosition for width and height, starting from the module's current size
    /// when no start was parsed.
    /// </summary>
    private void ExecuteAnimateSize()
    {
        Vector3 end = (Vector3)m_sizeAnimationData.End;
        Vector3 start = (Vector3)m_module.GetCurrentSize();

        if (m_sizeAnimationData.IsStartDefined)
        {
            start = (Vector3)m_sizeAnimationData.Start;
        }

        string updateCallbackMethod = "OnUpdateSize";
        bool isXStartOrEndPercentage = false;
        bool isYStartOrEndPercentage = false;

        if (m_sizeAnimationData != null)
        {
            isXStartOrEndPercentage = m_sizeAnimationData.IsPercentageStart[0] || m_sizeAnimationData.IsPercentageEnd[0];
            isYStartOrEndPercentage = m_sizeAnimationData.IsPercentageStart[1] || m_sizeAnimationData.IsPercentageEnd[1];
        }
        if (isXStartOrEndPercentage || isYStartOrEndPercentage)
        {
            updateCallbackMethod = "OnUpdateSizePercentage";
        }

        iTween.ValueTo(this.gameObject, iTween.Hash(
        "name", CommandName,
        "from", start,
        "to", end,
        "time", Duration,
        "easetype", m_easeType,
        "onupdate", updateCallbackMethod,
        "oncomplete", "OnUpdateSizeEnd",
        "oncompletetarget", this.gameObject,
        "oncompleteparams", CommandName));
    }

    /// <summary>
    /// Applies the interpolated width and height as absolute values (false flag), and does nothing
    /// while either end axis is marked as a percentage.
    /// </summary>
    private void OnUpdateSize(Vector3 newSize)
    {
        if (m_sizeAnimationData == null)
        {
            return;
        }

        if (m_sizeAnimationData.IsPercentageEnd[0] || m_sizeAnimationData.IsPercentageEnd[1])
        {
            return;
        }

        m_module.UpdateWidth(newSize.x, false);
        m_module.UpdateHeight(newSize.y, false);
    }

    /// <summary>
    /// Applies the values as percentages (true flag), and only when both end axes carry '%'.
    /// </summary>
    private void OnUpdateSizePercentage(Vector3 newSize)
    {
        if (m_sizeAnimationData == null)
        {
            return;
        }

        if (!m_sizeAnimationData.IsPercentageEnd[0] || !m_sizeAnimationData.IsPercentageEnd[1])
        {
            return;
        }

        m_module.UpdateWidth(newSize.x, true);
        m_module.UpdateHeight(newSize.y, true);
    }

    /// <summary>
    /// Coordinates are cast to int before being applied, so 12.7 becomes 12. This runs only when no
    /// end axis is a percentage.
    /// </summary>
    private void OnUpdatePosition(Vector3 newPosition)
    {
        if (m_positionAnimationData == null)
        {
            return;
        }

        if (m_positionAnimationData.IsPercentageEnd[0] || m_positionAnimationData.IsPercentageEnd[1])
        {
            return;
        }

        m_module.UpdateX((int)newPosition.x, false);
        m_module.UpdateY((int)newPosition.y, false);
    }

    /// <summary>
    /// Percentage counterpart of OnUpdatePosition: it also casts to int, so 33.9 becomes 33, and it
    /// applies only when both end axes are percentages.
    /// </summary>
    private void OnUpdatePositionPercentage(Vector3 newPosition)
    {
        if (m_positionAnimationData == null)
        {
            return;
        }

        if (!m_positionAnimationData.IsPercentageEnd[0] || !m_positionAnimationData.IsPercentageEnd[1])
        {
            return;
        }

        m_module.UpdateX((int)newPosition.x, true);
        m_module.UpdateY((int)newPosition.y, true);
    }

    /// <summary>
    /// Either end callback may come last. Each one checks both flags, so the finish starts once the
    /// later of the two tweens completes.
    /// </summary>
    private void OnUpdateSizeEnd(string command)
    {
        m_sizeAnimationEnded = true;
        if (m_positionAnimationEnded && m_sizeAnimationEnded)
        {
            StartCoroutine("DelayedFinish", command);
        }
    }

    private void OnUpdatePositionEnd(string command)
    {
        m_positionAnimationEnded = true;
        if (m_positionAnimationEnded && m_sizeAnimationEnded)
        {
            StartCoroutine("DelayedFinish", command);
        }
    }

    private void OnCommandUIEnd(string command)
    {
        FinishCommand(command);
    }

    /// <summary>
    /// Stops every tween named CommandName, which covers both the position tween and the size
    /// tween.
    /// </summary>
    private void OnDisable()
    {
        iTween.StopByName(CommandName);
        enabled = false;
    }

    protected Module2D GetModule()
    {
        return m_module;
    }

    //NOTE wandelt einen string-array von werten in einen vector2 um. Entweder ein integer-wert oder Prozentwerte mit Suffix(letzte stelle), jeweils für x und y Position.
    private Vector2 GetScreenPercentageVector(string[] vector, ref bool[] isPercentage)
    {
        bool isPercentageX, isPercentageY;
        Vector2 result = new Vector2(GetScreenPercentageValue(vector[0], ResolutionManager.GetInstance().GetWidth(), out isPercentageX), GetScreenPercentageValue(vector[1], ResolutionManager.GetInstance().GetHeight(), out isPercentageY));
        isPercentage[0] = isPercentageX;
        isPercentage[1] = isPercentageY;
        return result;
    }

    /// <summary>
    /// Parses one axis. A trailing 's' scales the number by the screen dimension and rounds it to
    /// whole pixels. A trailing '%' returns the bare number and sets isPercentage. Any other text
    /// parses as a plain number. Empty text returns 0 and is not a percentage. Parsing uses the
    /// invariant culture, so decimals need a '.'.
    /// </summary>
    private float GetScreenPercentageValue(string strValue, float nScreenValue, out bool isPercentage)
    {
        isPercentage = false;
        if (strValue.Length > 0)
        {
            if (strValue[strValue.Length - 1] == 's')
            {
                string strNewValue = strValue.Substring(0, strValue.Length - 1);

                // Adding 0.5 before the int cast rounds to the nearest value for positive input.
                // For example, "50s" with width 1001 gives 500.5 + 0.5 = 501.
                float result = (int)(nScreenValue * Convert.ToSingle(strNewValue, CultureInfo.InvariantCulture) / 100.0f + 0.5f);

                return result;
            }
            if (strValue[strValue.Length - 1] == '%')
            {
                isPercentage = true;
                return Convert.ToSingle(strValue.Substring(0, strValue.Length - 1), CultureInfo.InvariantCulture);
            }
            else
            {
                return Convert.ToSingle(strValue, CultureInfo.InvariantCulture);
            }
        }
        return 0.0f;
    }

    /// <summary>
    /// The position tag being present is enough to animate position. InitializeAnimateSize applies
    /// the same rule to the size tag.
    /// </summary>
    private bool InitializeAnimatePosition(XMLNode commandNode)
    {
        bool animatePosition = false;
        if (XMLPropertyManager.getInstance.hasTag(commandNode, "position"))
        {
            animatePosition = true;
        }
        return animatePosition;
    }

    private bool InitializeAnimateSize(XMLNode commandNode)
    {
        bool animateSize = false;
        if (XMLPropertyManager.getInstance.hasTag(commandNode, "size"))
        {
            animateSize = true;
        }
        return animateSize;
    }

    /// <summary>
    /// Builds the data for one property node. The start is optional and defaults to zero with both
    /// percentage flags false. The end is required.
    /// </summary>
    private LayoutAnimationData InitializeAnimationData(XMLNode animationNode, string magic)
    {
        bool isStartDefined = XMLPropertyManager.getInstance.hasTag(animationNode, "start");

        Vector2 start = Vector2.zero;
        Vector2 end = Vector2.zero;
        bool[] isPercentageStart = new bool[2];
        bool[] isPercentageEnd = new bool[2];
        if (isStartDefined)
        {
            string[] startVector = XMLPropertyManager.getInstance.GetVector2AsString(animationNode, "start");
            start = GetScreenPercentageVector(startVector, ref isPercentageStart);
        }

        if (XMLPropertyManager.getInstance.hasTag(animationNode, "end"))
        {
            string[] endVector = XMLPropertyManager.getInstance.GetVector2AsString(animationNode, "end");
            end = GetScreenPercentageVector(endVector, ref isPercentageEnd);
        }
        else
        {
            throw new XMLParserException("Missing <end> Attribute. Line: " + animationNode.LineNumber);
        }

        return new LayoutAnimationData(isStartDefined, start, end, isPercentageStart, isPercentageEnd);
    }

    /// <summary>
    /// Falls back to linear when the command has no easeType tag.
    /// </summary>
    private iTween.EaseType InitializeEaseType(XMLNode commandNode)
    {
        iTween.EaseType easeType = iTween.EaseType.linear;
        if (XMLPropertyManager.getInstance.hasTag(commandNode, "easeType"))
        {
            easeType = XMLPropertyManager.getInstance.GetEaseType(commandNode, "easeType");
        }

        return easeType;
    }

    /// <summary>
    /// Parses again from the stored _node, so values with an 's' suffix follow the new
    /// ResolutionManager width and height.
    /// </summary>
    public override void OnScreenSizeChanged()
    {
        base.OnScreenSizeChanged();

        if (m_animatePosition)
        {
            XMLNode positionNode = XMLPropertyManager.getInstance.GetNode(_node, "position");
            m_positionAnimationData = InitializeAnimationData(positionNode, "position");
        }

        if (m_animateSize)
        {
            XMLNode sizeNode = XMLPropertyManager.getInstance.GetNode(_node, "size");
            m_sizeAnimationData = InitializeAnimationData(sizeNode, "size");
        }
    }

    /// <summary>
    /// StartCoroutine starts this method by its name string, so renaming it breaks both the
    /// immediate finish and the finish driven by the callbacks.
    /// </summary>
    IEnumerator DelayedFinish(string command)
    {
        yield return new WaitForEndOfFrame();
        OnCommandUIEnd(command);
    }
}
