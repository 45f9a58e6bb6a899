/// <summary>
/// Holds one element's layout settings, parsed from strings. Width and height are floats, while the
/// position offsets and the four margins are ints; each number has a flag that is true when it was
/// written with a trailing '%'. The settings also include an alignment bit mask and a positioning
/// mode. The string constructor passes every argument to its matching setter, which strips the '%',
/// parses the rest and throws FormatException when that is not a number. Alignment text such as
/// "top|left" becomes ALIGNMENT bits through GetAlignmentFromString, and GetStringFromAlignment
/// turns the bits back into text.
/// </summary>
public class LayoutParams
{
    public float m_Width, m_Height;
    /// <summary>
    /// Field initializers run before either constructor body, so an empty alignment string in the
    /// string constructor leaves this left-and-top default in place.
    /// </summary>
    public int m_nAlign = (int)ALIGNMENT.ALIGN_LEFT | (int)ALIGNMENT.ALIGN_TOP;
    /// <summary>
    /// A true flag means the paired number was written as a percentage, with a trailing '%', rather
    /// than as an absolute size.
    /// </summary>
    public bool m_bWidthPercentage, m_bHeightPercentage;
    /// <summary>
    /// This default is also kept when the positioning string is empty.
    /// </summary>
    public int m_nPositioning = (int)POSITIONING.PC_LAYOUTED;
    public int m_nRelativeX, m_nRelativeY;
    public bool m_bRelativeXPosPercentage, m_bRelativeYPosPercentage;
    public int m_nMarginLeft, m_nMarginRight, m_nMarginTop, m_nMarginBottom;
    public bool m_bMarginLeftPercentage, m_bMarginRightPercentage, m_bMarginTopPercentage, m_bMarginBottomPercentage;
    /// <summary>
    /// The margin arguments come in left, top, right, bottom order. Every argument must be
    /// non-null, since each setter reads its Length. An empty string gives 0, or keeps the default
    /// for alignment and positioning. Example: strWidth "50%" gives m_Width 50 with
    /// m_bWidthPercentage true.
    /// </summary>
    public LayoutParams(string strWidth, string strHeight, string strAlignment, string strXPos, string strYPos, string strPositioning,
                        string strMarginLeft, string strMarginTop, string strMarginRight, string strMarginBottom)
    {
        SetWidth(strWidth);
        SetHeight(strHeight);
        SetAlignment(strAlignment);
        SetPositioning(strPositioning);
        SetRelativeX(strXPos);
        SetRelativeY(strYPos);

        SetMarginLeft(strMarginLeft);
        SetMarginTop(strMarginTop);
        SetMarginRight(strMarginRight);
        SetMarginBottom(strMarginBottom);
    }

    /// <summary>
    /// Copies every field of obj one by one; all of them are value types, so later changes to obj
    /// do not reach this copy.
    /// </summary>
    public LayoutParams(LayoutParams obj)
    {
        m_Width = obj.m_Width;
        m_bWidthPercentage = obj.m_bWidthPercentage;
        m_Height = obj.m_Height;
        m_bHeightPercentage = obj.m_bHeightPercentage;
        m_nAlign = obj.m_nAlign;
        m_nPositioning = obj.m_nPositioning;
        m_nRelativeX = obj.m_nRelativeX;
        m_bRelativeXPosPercentage = obj.m_bRelativeXPosPercentage;
        m_nRelativeY = obj.m_nRelativeY;
        m_bRelativeYPosPercentage = obj.m_bRelativeYPosPercentage;

        m_nMarginLeft = obj.m_nMarginLeft;
        m_bMarginLeftPercentage = obj.m_bMarginLeftPercentage;
        m_nMarginRight = obj.m_nMarginRight;
        m_bMarginRightPercentage = obj.m_bMarginRightPercentage;
        m_nMarginTop = obj.m_nMarginTop;
        m_bMarginTopPercentage = obj.m_bMarginTopPercentage;
        m_nMarginBottom = obj.m_nMarginBottom;
        m_bMarginBottomPercentage = obj.m_bMarginBottomPercentage;
    }

    public void SetMarginLeft(string strMargin)
    {
        // Margins go through the integer parser, so "5%" gives 5 with the flag set, while "2.5"
        // throws FormatException.
        m_nMarginLeft = GetIntValueFromString(strMargin, ref m_bMarginLeftPercentage);
    }
    public void SetMarginTop(string strMargin)
    {
        m_nMarginTop = GetIntValueFromString(strMargin, ref m_bMarginTopPercentage);
    }
    public void SetMarginRight(string strMargin)
    {
        m_nMarginRight = GetIntValueFromString(strMargin, ref m_bMarginRightPercentage);
    }
    public void SetMarginBottom(string strMargin)
    {
        m_nMarginBottom = GetIntValueFromString(strMargin, ref m_bMarginBottomPercentage);
    }

    public void SetWidth(string strWidth)
    {
        // Width and height go through the float parser, so fractional text such as "12.5" is
        // accepted.
        m_Width = GetFloatValueFromString(strWidth, ref m_bWidthPercentage);
    }

    public void SetHeight(string strHeight)
    {
        m_Height = GetFloatValueFromString(strHeight, ref m_bHeightPercentage);
    }

    public void SetAlignment(string strAlignment)
    {
        // An empty string keeps the current alignment; a null string would throw when Length is
        // read.
        if (strAlignment.Length != 0)
        {
            m_nAlign = GetAlignmentFromString(strAlignment);
        }
    }

    public static int GetAlignmentFromString(string strAlignment) // eg. "left | top"  (there can be only one horizontal alignment value and one vertical)
    {
        if (strAlignment.Length == 0)
        {
            return (int)ALIGNMENT.ALIGN_LEFT | (int)ALIGNMENT.ALIGN_TOP;
        }
        // Tokens are compared exactly as split, with no trimming or case folding, so the separator
        // must have no spaces around it, as in "left|top". Recognised tokens are ORed together, so
        // "left|right" keeps both horizontal bits.
        string[] strAlignmentTypes = strAlignment.Split('|');
        int align = 0;

        for (int i = 0; i < strAlignmentTypes.Length; ++i)
        {
            switch (strAlignmentTypes[i])
            {
                case "left":
                    {
                        align |= (int)ALIGNMENT.ALIGN_LEFT;
                        break;
                    }
                case "center":
                    {
                        align |= (int)ALIGNMENT.ALIGN_CENTER;
                        break;
                    }
                case "right":
                    {
                        align |= (int)ALIGNMENT.ALIGN_RIGHT;
                        break;
                    }
                case "top":
                    {
                        align |= (int)ALIGNMENT.ALIGN_TOP;
                        break;
                    }
                case "middle":
                    {
                        align |= (int)ALIGNMENT.ALIGN_MIDDLE;
                        break;
                    }
                case "bottom":
                    {
                        align |= (int)ALIGNMENT.ALIGN_BOTTOM;
                        break;
                    }
                default:
                    {
                        // An unrecognised token discards every bit gathered so far and resets the
                        // mask to left-and-top, but later tokens are still ORed in:
                        // "right|x|bottom" ends as left, top and bottom.
                        align = (int)ALIGNMENT.ALIGN_LEFT | (int)ALIGNMENT.ALIGN_TOP;
                        break;
                    }
            }
        }
        return align;
    }

    public static string GetStringFromAlignment(int alignment)
    {
        string alignmentString = string.Empty;
        // Only the nine masks with exactly one horizontal bit and one vertical bit have a name.
        // Any other mask, such as 0 or one with two horizontal bits, is reported as "top|left".
        // The text puts the vertical part first; passing it back to GetAlignmentFromString gives
        // the same mask, because the bits are ORed regardless of order.
        switch (alignment)
        {
            case (int)ALIGNMENT.ALIGN_LEFT | (int)ALIGNMENT.ALIGN_TOP:
                {
                    alignmentString = "top|left";
                    break;
                }
            case (int)ALIGNMENT.ALIGN_CENTER | (int)ALIGNMENT.ALIGN_TOP:
                {
                    alignmentString = "top|center";
                    break;
                }
            case (int)ALIGNMENT.ALIGN_RIGHT | (int)ALIGNMENT.ALIGN_TOP:
                {
                    alignmentString = "top|right";
                    break;
                }
            case (int)ALIGNMENT.ALIGN_LEFT | (int)ALIGNMENT.ALIGN_MIDDLE:
                {
                    alignmentString = "middle|left";
                    break;
                }
            case (int)ALIGNMENT.ALIGN_CENTER | (int)ALIGNMENT.ALIGN_MIDDLE:
                {
                    alignmentString = "middle|center";
                    break;
                }
            case (int)ALIGNMENT.ALIGN_RIGHT | (int)ALIGNMENT.ALIGN_MIDDLE:
                {
                    alignmentString = "middle|right";
                    break;
                }
            case (int)ALIGNMENT.ALIGN_LEFT | (int)ALIGNMENT.ALIGN_BOTTOM:
                {
                    alignmentString = "bottom|left";
                    break;
                }
            case (int)ALIGNMENT.ALIGN_CENTER | (int)ALIGNMENT.ALIGN_BOTTOM:
                {
                    alignmentString = "bottom|center";
                    break;
                }
            case (int)ALIGNMENT.ALIGN_RIGHT | (int)ALIGNMENT.ALIGN_BOTTOM:
                {
                    alignmentString = "bottom|right";
                    break;
                }
            default:
                {
                    alignmentString = "top|left";
                    break;
                }
        }

        return alignmentString;
    }

    public void SetPositioning(string strPositioning)
    {
        if (strPositioning.Length != 0)
        {
            // The mode is reset first, so any non-empty value other than "relative", including a
            // misspelling, ends up as layouted.
            m_nPositioning = (int)POSITIONING.PC_LAYOUTED;

            switch (strPositioning)
            {
                case "layouted":
                    {
                        m_nPositioning = (int)POSITIONING.PC_LAYOUTED;
                        break;
                    }
                case "relative":
                    {
                        m_nPositioning = (int)POSITIONING.PC_RELATIVE;
                        break;
                    }
            }
        }
    }

    public float GetWidth()
    {
        return m_Width;
    }

    public bool IsWidthPercentage()
    {
        return m_bWidthPercentage;
    }

    public void SetWidthPercentage(bool val)
    {
        m_bWidthPercentage = val;
    }

    public float GetHeight()
    {
        return m_Height;
    }

    public bool IsHeightPercentage()
    {
        return m_bHeightPercentage;
    }

    public void SetHeightPercentage(bool val)
    {
        m_bHeightPercentage = val;
    }

    public int GetAlign()
    {
        return m_nAlign;
    }

    public int GetPositioning()
    {
        return m_nPositioning;
    }

    public int GetRelativeX()
    {
        return m_nRelativeX;
    }

    public int GetRelativeY()
    {
        return m_nRelativeY;
    }

    public void SetExplicitWidth(float width)
    {
        m_Width = width;
        // Unlike SetWidth(float), this also clears the percentage flag, so the width is then read
        // as an absolute value.
        m_bWidthPercentage = false;
    }

    /// <summary>
    /// Sets an absolute height and clears the height percentage flag.
    /// </summary>
    public void SetExplicitHeight(float height)
    {
        m_Height = height;
        m_bHeightPercentage = false;
    }

    public int GetMarginLeft()
    {
        return m_nMarginLeft;
    }

    public int GetMarginRight()
    {
        return m_nMarginRight;
    }

    public int GetMarginTop()
    {
        return m_nMarginTop;
    }

    public int GetMarginBottom()
    {
        return m_nMarginBottom;
    }

    public void SetRelativeX(string strPos)
    {
        m_nRelativeX = GetIntValueFromString(strPos, ref m_bRelativeXPosPercentage);
    }

    public void SetRelativeY(string strPos)
    {
        m_nRelativeY = GetIntValueFromString(strPos, ref m_bRelativeYPosPercentage);
    }

    /// <summary>
    /// Empty input gives 0 and clears the flag. A trailing '%' is stripped and sets the flag before
    /// parsing. If the rest is not a number, the flag has already changed, but the caller's value
    /// field keeps its old value because the assignment never runs. Parsing uses the invariant
    /// culture, so "12.5%" gives 12.5 with the flag true under every locale.
    /// </summary>
    public float GetFloatValueFromString(string strValue, ref bool bPercentage)
    {
        if (strValue.Length == 0)
        {
            bPercentage = false;
            return 0;
        }
        if (strValue[strValue.Length - 1] == '%')
        {
            strValue = strValue.Substring(0, strValue.Length - 1);
            bPercentage = true;
        }
        else
        {
            bPercentage = false;
        }
        float value;
        if (!float.TryParse(strValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
        {
            // A lone "%" leaves an empty string at this point and also ends in this exception.
            throw new System.FormatException(strValue + " is not a number");
        }
        return value;
    }

    /// <summary>
    /// Follows the same steps as the float version, but int.TryParse uses the current culture and
    /// integer style. So "10%" gives 10 with the flag set, and "10.5" throws FormatException.
    /// </summary>
    public int GetIntValueFromString(string strValue, ref bool bPercentage)
    {
        if (strValue.Length == 0)
        {
            bPercentage = false;
            return 0;
        }
        if (strValue[strValue.Length - 1] == '%')
        {
            strValue = strValue.Substring(0, strValue.Length - 1);
            bPercentage = true;
        }
        else
        {
            bPercentage = false;
        }
        int value;
        if (!int.TryParse(strValue, out value))
        {
            throw new System.FormatException(strValue + " is not a number");
        }
        return value;
    }

    public bool IsRelativeXPosPercentage()
    {
        return m_bRelativeXPosPercentage;
    }

    public void SetRelativeXPosPercentage(bool val)
    {
        m_bRelativeXPosPercentage = val;
    }

    public bool IsRelativeYPosPercentage()
    {
        return m_bRelativeYPosPercentage;
    }

    public void SetRelativeYPosPercentage(bool val)
    {
        m_bRelativeYPosPercentage = val;
    }

    public bool IsMarginLeftPercentage()
    {
        return m_bMarginLeftPercentage;
    }

    public bool IsMarginTopPercentage()
    {
        return m_bMarginTopPercentage;
    }

    public bool IsMarginRightPercentage()
    {
        return m_bMarginRightPercentage;
    }

    public bool IsMarginBottomPercentage()
    {
        return m_bMarginBottomPercentage;
    }

    /// <summary>
    /// Overwrites only the number; the percentage flag set by the string overload stays as it was.
    /// </summary>
    public void SetRelativeX(int x)
    {
        m_nRelativeX = x;
    }

    public void SetRelativeY(int y)
    {
        m_nRelativeY = y;
    }

    /// <summary>
    /// Keeps the existing percentage flag, unlike SetExplicitWidth.
    /// </summary>
    public void SetWidth(float w)
    {
        m_Width = w;
    }

    public void SetHeight(float h)
    {
        m_Height = h;
    }
}
