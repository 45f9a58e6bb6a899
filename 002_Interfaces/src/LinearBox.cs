/*
 * Arranges layoutable children along a row (HORIZONTAL, positions written to X) or a column
 * (VERTICAL, positions written to Y) and returns the container's width and height. An axis passed
 * as the 1e+08 sentinel is derived from the children: the main axis from their summed sizes, the
 * cross axis from the largest child. Fixed children are laid out before percentage children, which
 * get the space left over. Children are then placed by main-axis alignment: the start group
 * forward from 0, the end group backward from the far edge and the centre group in the gap
 * between. A last pass places relative children and aligns layouted ones on the cross axis.
 */
using System.Collections.Generic;
using UnityEngine;

public class LinearBox : LayoutContainer
{
    /// <summary>
    /// Compared only against HORIZONTAL and VERTICAL; the if/else branches treat any value that is
    /// not HORIZONTAL as vertical.
    /// </summary>
    public int m_nOrientation;
    public const int VERTICAL = 1;
    public const int HORIZONTAL = 2;
    public const int VBOX = VERTICAL, HBOX = HORIZONTAL;

    /// <summary>
    /// Defaults to a row; pass VERTICAL or VBOX to get a column.
    /// </summary>
    public LinearBox(int nOrientation = HORIZONTAL)
    {
        m_nOrientation = nOrientation;
    }

    public override Vector2 UpdateChildrenLayout(float explicitWidth, float explicitHeight)
    {
        // An explicit size equal to this value means that axis is unknown and must be derived from
        // the children; the same value is passed down to children for their own unknown axes.
        const float UNKNOWN_SIZE = 1e+08f;
        Vector2 v2Result = new Vector2();
        // This single list feeds every pass below, so a child's index decides its order within its
        // alignment group.
        List<LayoutObject> layoutables = GetLayoutableChildren();

        // Unknown axes start at 0 and are accumulated or raised further down.
        float width = (explicitWidth == UNKNOWN_SIZE) ? 0 : explicitWidth;
        float height = (explicitHeight == UNKNOWN_SIZE) ? 0 : explicitHeight;

        // When the cross axis is unknown, take the largest cross size plus margins among children
        // with an explicit measurement on that axis. Example: a row with one child of height 20
        // plus 4 margin and another of height 30 plus 0 margin gets height 30. With no such child
        // the value stays -1, and the size stays 0 until the maximum pass further down.
        if ((explicitHeight == UNKNOWN_SIZE && m_nOrientation == HORIZONTAL) || (explicitWidth == UNKNOWN_SIZE && m_nOrientation == VERTICAL))
        { // size is unknown, needs calculation by children sizes if children are not percentage based
            //get max height of all the children which are not percentage based
            float maxHeightOrWidth = -1;
            for (int i = 0; i < layoutables.Count; ++i)
            {
                LayoutObject layoutObj = layoutables[i];
                LayoutObject.LayoutInfo layout = layoutObj.GetLayout();
                if (m_nOrientation == HORIZONTAL)
                {
                    if (layout.m_nHeightMeasurement == LayoutObject.PC_EXPLICIT)
                    {
                        maxHeightOrWidth = Mathf.Max(maxHeightOrWidth, (layout.m_Height + layout.GetVerticalMargin()));
                    }
                }
                else
                {
                    if (layout.m_nWidthMeasurement == LayoutObject.PC_EXPLICIT)
                    {
                        maxHeightOrWidth = Mathf.Max(maxHeightOrWidth, (layout.m_Width + layout.GetHorizontalMargin()));
                    }
                }
            }
            if (m_nOrientation == HORIZONTAL)
            {
                if (maxHeightOrWidth >= 0)
                {
                    height = maxHeightOrWidth;
                }
                else
                {
                    //do nothing, call all the children with 100% percentage and assume first includes all features etc..
                }
            }
            else
            {
                if (maxHeightOrWidth >= 0)
                {
                    width = maxHeightOrWidth;
                }
                else
                {
                    //do nothing, call all the children with 100% percentage and assume first includes all features etc..
                }
            }
        }
        // When the main axis is unknown, each child is laid out with an unknown main size and the
        // cross size found so far. The main sizes of the non-relative children are summed;
        // percentage children get no special treatment here. Example: children 40 and 60 wide,
        // margins included, give a row width of 100.
        if ((explicitHeight == UNKNOWN_SIZE && m_nOrientation == VERTICAL) || (explicitWidth == UNKNOWN_SIZE && m_nOrientation == HORIZONTAL))
        {
            // run through children, and sum up the sizes until max floats first ?
            for (int i = 0; i < layoutables.Count; ++i)
            {
                LayoutObject layoutObj = layoutables[i];
                if (m_nOrientation == HORIZONTAL)
                {
                    layoutObj.UpdateLayout(UNKNOWN_SIZE, height);
                    if (layoutObj.GetPositioning() != LayoutObject.PC_RELATIVE)
                    {
                        width += layoutObj.GetWidthIncludingMargins();
                    }
                }
                else
                {
                    layoutObj.UpdateLayout(width, UNKNOWN_SIZE);
                    if (layoutObj.GetPositioning() != LayoutObject.PC_RELATIVE)
                    {
                        height += layoutObj.GetHeightIncludingMargins();
                    }
                }
            }
        }
        else
        {
            // calculate remaining space
            float remainingAmount;
            if (m_nOrientation == HORIZONTAL)
            {
                // With the main axis known, the whole explicit length is the starting budget for
                // the fixed children.
                width = explicitWidth;
                remainingAmount = width;
            }
            else
            {
                height = explicitHeight;
                remainingAmount = height;
            }

            List<LayoutObject> percentageChildren = new List<LayoutObject>();
            float percentages = 0;
            int marginPercentages = 0;
            // Percentage children on the main axis are deferred and their percentages summed.
            // Every other layouted child is laid out against the container's current width and
            // height, and its main size with margins is taken from the budget. Nothing clamps the
            // budget, so it can go below zero.
            for (int i = 0; i < layoutables.Count; ++i)
            {
                LayoutObject layoutObj = layoutables[i];
                LayoutObject.LayoutInfo layout = layoutObj.GetLayout();
                if ((layout.m_nWidthMeasurement == LayoutObject.PC_PERCENTAGE && m_nOrientation == HORIZONTAL) || (layout.m_nHeightMeasurement == LayoutObject.PC_PERCENTAGE && m_nOrientation == VERTICAL))
                {
                    percentageChildren.Add(layoutObj);
                    if (m_nOrientation == HORIZONTAL)
                    {
                        percentages += layout.m_Width;
                        marginPercentages += layoutObj.GetHorizontalMargin();
                    }
                    else
                    {
                        percentages += layout.m_Height;
                        marginPercentages += layoutObj.GetVerticalMargin();
                    }
                }
                else
                {
                    if (layoutObj.GetPositioning() != LayoutObject.PC_RELATIVE)
                    {
                        layoutObj.UpdateLayout(width, height);
                        if (m_nOrientation == HORIZONTAL)
                        {
                            remainingAmount -= layoutObj.GetWidthIncludingMargins();
                        }
                        else
                        {
                            remainingAmount -= layoutObj.GetHeightIncludingMargins();
                        }
                    }
                    else
                    {
                        // A relative child gets the raw explicit sizes, which may still be the
                        // sentinel on the cross axis, and uses none of the budget.
                        layoutObj.UpdateLayout(explicitWidth, explicitHeight);
                    }
                }
            }

            //put non percentage use out of remaining amount for percentage calc
            if (percentages > 100)
            {
                // When the percentages total more than 100, the budget is scaled down and
                // truncated to an integer: a budget of 300 with percentages totalling 150 becomes
                // 200.
                remainingAmount = (int)(remainingAmount * 100f / percentages);
            }

            // updateLayout children with 100% width, no margins , divide space between elements referring to their percentage
            for (int i = 0; i < percentageChildren.Count; ++i)
            {
                LayoutObject layoutObj = percentageChildren[i];
                // Every non-relative percentage child receives the same remainingAmount as its
                // main-axis size; relative ones get the raw explicit sizes.
                if (layoutObj.GetPositioning() != LayoutObject.PC_RELATIVE)
                {
                    if (m_nOrientation == HORIZONTAL)
                    {
                        layoutObj.UpdateLayout(remainingAmount, height);
                    }
                    else
                    {
                        layoutObj.UpdateLayout(width, remainingAmount);
                    }
                }
                else
                {
                    layoutObj.UpdateLayout(explicitWidth, explicitHeight);
                }
            }
        }
        // If the cross axis was unknown, it is now raised to the largest cross size with margins
        // among all children, relative ones included, since every child has been laid out.
        if ((explicitHeight == UNKNOWN_SIZE && m_nOrientation == HORIZONTAL) || (explicitWidth == UNKNOWN_SIZE && m_nOrientation == VERTICAL))
        {
            float maxVal = 0;
            for (int i = 0; i < layoutables.Count; ++i)
            {
                LayoutObject layoutObj = layoutables[i];
                if (m_nOrientation == HORIZONTAL)
                {
                    maxVal = Mathf.Max(maxVal, layoutObj.GetHeightIncludingMargins());
                }
                else
                {
                    maxVal = Mathf.Max(maxVal, layoutObj.GetWidthIncludingMargins());
                }
            }
            if (m_nOrientation == HORIZONTAL)
            {
                height = Mathf.Max(height, maxVal);
            }
            else
            {
                width = Mathf.Max(width, maxVal);
            }
        }


        // divide the list by vertical alignment, 0=left/top 1=center 2=right/bottom        
        List<LayoutObject> lefts = GetChildrenByAlignment(layoutables, (m_nOrientation == HORIZONTAL) ? (int)ALIGNMENT.ALIGN_LEFT : (int)ALIGNMENT.ALIGN_TOP);
        // Each group tests a single bit. A child with no main-axis bit lands in no group and keeps
        // its main-axis coordinate unchanged. A child with several bits, such as left and right,
        // is placed once per group and ends with the position from the last group processed:
        // centre after end after start.
        List<LayoutObject> centers = GetChildrenByAlignment(layoutables, (m_nOrientation == HORIZONTAL) ? (int)ALIGNMENT.ALIGN_CENTER : (int)ALIGNMENT.ALIGN_MIDDLE);
        List<LayoutObject> rights = GetChildrenByAlignment(layoutables, (m_nOrientation == HORIZONTAL) ? (int)ALIGNMENT.ALIGN_RIGHT : (int)ALIGNMENT.ALIGN_BOTTOM);


        // from left -> define the rect of all left items        
        float x = 0;
        // The start group is placed forward from 0, at the cursor plus the leading margin, and the
        // cursor advances by the full size with margins. Example: sizes 50 and 30, each with left
        // margin 5, give X values 5 and 55 and leave leftXPos at 80.
        for (int i = 0; i < lefts.Count; ++i)
        {
            LayoutObject layoutObj = lefts[i];
            if (layoutObj.GetPositioning() != LayoutObject.PC_LAYOUTED)
            {
                continue;
            }
            if (m_nOrientation == HORIZONTAL)
            {
                layoutObj.X = (int)(x + layoutObj.GetLeftMargin());
                x += layoutObj.GetWidthIncludingMargins();
            }
            else
            {
                layoutObj.Y = (int)(x + layoutObj.GetTopMargin());
                x += layoutObj.GetHeightIncludingMargins();
            }
        }

        float leftXPos = x;

        // from right going to left -> define rect of all right items   
        x = (m_nOrientation == HORIZONTAL) ? width : height;
        // The end group is walked from its last child backwards from the far edge, so the last
        // child touches that edge. Example: width 200 with sizes 40 then 60 and no margins gives X
        // 140 for the second child, 100 for the first, and rightXPos 100.
        for (int i = rights.Count - 1; i >= 0; --i)
        {
            LayoutObject layoutObj = rights[i];
            if (layoutObj.GetPositioning() != LayoutObject.PC_LAYOUTED)
            {
                continue;
            }
            if (m_nOrientation == HORIZONTAL)
            {
                x -= layoutObj.GetWidthIncludingMargins();
                layoutObj.X = (int)(x + layoutObj.GetLeftMargin());
            }
            else
            {
                x -= layoutObj.GetHeightIncludingMargins();
                layoutObj.Y = (int)(x + layoutObj.GetTopMargin());
            }
        }

        float rightXPos = x;

        // arranging all middle aligned item togather and center them   
        float middleTotalWidth = 0;
        for (int i = 0; i < centers.Count; ++i)
        {
            LayoutObject layoutObj = centers[i];
            if (layoutObj.GetPositioning() != LayoutObject.PC_LAYOUTED)
            {
                continue;
            }
            if (m_nOrientation == HORIZONTAL)
            {
                middleTotalWidth += layoutObj.GetWidthIncludingMargins();
            }
            else
            {
                middleTotalWidth += layoutObj.GetHeightIncludingMargins();
            }
        }
        // The centre group starts halfway into the gap between the other two groups: leftXPos 80,
        // rightXPos 100 and a group total of 10 give a start of 85. If the group is wider than the
        // gap, the start falls before leftXPos and overlaps the start group.
        x = (rightXPos - leftXPos - middleTotalWidth) / 2 + leftXPos;
        for (int i = 0; i < centers.Count; ++i)
        {
            LayoutObject layoutObj = centers[i];
            if (layoutObj.GetPositioning() != LayoutObject.PC_LAYOUTED)
            {
                continue;
            }
            if (m_nOrientation == HORIZONTAL)
            {
                layoutObj.X = (int)(x + layoutObj.GetLeftMargin());
                x += layoutObj.GetWidthIncludingMargins();
            }
            else
            {
                layoutObj.Y = (int)(x + layoutObj.GetTopMargin());
                x += layoutObj.GetHeightIncludingMargins();
            }
        }

        // arranging relative items
        // based on alignment set their position accordingly
        for (int i = 0; i < layoutables.Count; ++i)
        {
            // Relative children are placed on both axes, with offsets measured inward from the
            // aligned edge. When several bits are set, left wins over right over centre, and top
            // wins over bottom over middle. Centring ignores both the offset and the margins.
            LayoutObject layoutObj = layoutables[i];
            LayoutObject.LayoutInfo layout = layoutObj.GetLayout();
            if (layoutObj.GetPositioning() == LayoutObject.PC_RELATIVE)
            {
                if ((layout.m_nAlign & (int)ALIGNMENT.ALIGN_LEFT) != 0)
                {
                    layoutObj.X = layoutObj.GetRelativeX() + layoutObj.GetLeftMargin();
                }
                else if ((layout.m_nAlign & (int)ALIGNMENT.ALIGN_RIGHT) != 0)
                {
                    // Example: width 200, child width 50, offset 10 and right margin 5 give X =
                    // 200 - 65 = 135.
                    layoutObj.X = (int)(width - (layoutObj.Width + layoutObj.GetRelativeX() + layoutObj.GetRightMargin()));
                }
                else if ((layout.m_nAlign & (int)ALIGNMENT.ALIGN_CENTER) != 0)
                {
                    layoutObj.X = (int)((width - layoutObj.Width) / 2);
                }
                if ((layout.m_nAlign & (int)ALIGNMENT.ALIGN_TOP) != 0)
                {
                    layoutObj.Y = layoutObj.GetRelativeY() + layoutObj.GetTopMargin();
                }
                else if ((layout.m_nAlign & (int)ALIGNMENT.ALIGN_BOTTOM) != 0)
                {
                    layoutObj.Y = (int)(height - (layoutObj.Height + layoutObj.GetRelativeY() + layoutObj.GetBottomMargin()));
                }
                else if ((layout.m_nAlign & (int)ALIGNMENT.ALIGN_MIDDLE) != 0)
                {
                    layoutObj.Y = (int)((height - layoutObj.Height) / 2);
                }
            }
            else
            {
                // Layouted children already have their main-axis coordinate, so only the cross
                // axis is set here, with the same precedence; a child with no cross-axis bit keeps
                // that coordinate unchanged.
                if (m_nOrientation == HORIZONTAL)
                {
                    if ((layout.m_nAlign & (int)ALIGNMENT.ALIGN_TOP) != 0)
                    {
                        layoutObj.Y = layoutObj.GetTopMargin();
                    }
                    else if ((layout.m_nAlign & (int)ALIGNMENT.ALIGN_BOTTOM) != 0)
                    {
                        // Example: row height 40, child height 20 and bottom margin 5 give Y = 15.
                        layoutObj.Y = (int)(height - (layoutObj.Height + layoutObj.GetBottomMargin()));
                    }
                    else if ((layout.m_nAlign & (int)ALIGNMENT.ALIGN_MIDDLE) != 0)
                    {
                        layoutObj.Y = (int)((height - layoutObj.Height) / 2);
                    }
                }
                else
                {
                    if ((layout.m_nAlign & (int)ALIGNMENT.ALIGN_LEFT) != 0)
                    {
                        layoutObj.X = layoutObj.GetLeftMargin();
                    }
                    else if ((layout.m_nAlign & (int)ALIGNMENT.ALIGN_RIGHT) != 0)
                    {
                        layoutObj.X = (int)(width - (layoutObj.Width + layoutObj.GetRightMargin()));
                    }
                    else if ((layout.m_nAlign & (int)ALIGNMENT.ALIGN_CENTER) != 0)
                    {
                        layoutObj.X = (int)((width - layoutObj.Width) / 2);
                    }
                }
            }
        }

        // Known axes come back as they were passed in; unknown ones come back as the computed sum
        // or maximum.
        v2Result.x = width;
        v2Result.y = height;

        return v2Result;
    }

    /// <summary>
    /// Returns, in input order, every child whose alignment mask shares any bit with align.
    /// </summary>
    public List<LayoutObject> GetChildrenByAlignment(List<LayoutObject> layoutables, int align)
    {
        List<LayoutObject> list = new List<LayoutObject>();
        for (int i = 0; i < layoutables.Count; ++i)
        {
            LayoutObject layoutObj = layoutables[i];
            if ((layoutObj.GetLayout().m_nAlign & align) != 0)
            {
                list.Add(layoutObj);
            }
        }
        return list;
    }
}
