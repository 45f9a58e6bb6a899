/*
 * Arranges layout objects in a tree. Each container sizes itself from its own layout settings and
 * its children's measured size. AddChild links a child both ways: the child goes in the list and
 * gets its Parent set, which ToGlobalPoint later walks up.
 */
using UnityEngine;
using System.Collections.Generic;

public class LayoutContainer : LayoutObject
{
	private List<LayoutObject> m_aChildren = new List<LayoutObject>();
	
	public LayoutContainer()
	{
	}
	
	private Vector2 _globalPoint = new Vector2();
	private float fScaleX = 1.0f;
	private float fScaleY = 1.0f;
	
	public float ScaleX { 
		get 
		{ 
			return fScaleX; 
		}
	}
	
	public float ScaleY { 
		get 
		{ 
			return fScaleY; 
		}
	}
	
	/// <summary>
	/// Applies each ancestor's scale and then its offset, innermost first, until a null Parent ends
	/// the walk; e.g. local (10,5) in a container at X=100, Y=0 with scale 2 gives (120,10) before
	/// the parent is applied.
	/// </summary>
	public Vector2 ToGlobalPoint(Vector2 localPoint) 
	{
		_globalPoint = localPoint;
		
		LayoutContainer current = this;
		while (current != null) 
		{
			_globalPoint.x = _globalPoint.x * current.ScaleX + current.X;
			_globalPoint.y = _globalPoint.y * current.ScaleY + current.Y;
			current = (LayoutContainer)current.Parent;
		}
		
		return _globalPoint;
	}
	
	public LayoutObject GetChildAt(int nIndex)
	{
		return m_aChildren[nIndex];
	}
	
	public int GetNumChildren()
	{
		return m_aChildren.Count;
	}
	
	public override void UpdateLayout(float parentExplicitWidth, float parentExplicitHeight)
	{
		LayoutObject.LayoutInfo pLayout = GetLayout();
		
		float nExplicitWidth = NO_SIZE;
		switch (pLayout.m_nWidthMeasurement) 
		{
		case LayoutObject.TYPE_PERCENT:
			// Percent sizes are rounded to the nearest whole unit: a parent of 300 at 50 percent
			// gives 150.5, truncated to 150.
			nExplicitWidth = (int)(parentExplicitWidth * (pLayout.m_Width / 100.0f) + 0.5f);
			break;
		case LayoutObject.TYPE_AUTO:
			nExplicitWidth = NO_SIZE;
			break;
		case LayoutObject.TYPE_ABSOLUTE:
			nExplicitWidth = pLayout.m_Width;
			break;
		}
		float nExplicitHeight = NO_SIZE;
		switch (pLayout.m_nHeightMeasurement) 
		{
		case LayoutObject.TYPE_PERCENT:
			nExplicitHeight = (int)(parentExplicitHeight * (pLayout.m_Height / 100.0f) + 0.5f);
			break;
		case LayoutObject.TYPE_AUTO:
			nExplicitHeight = NO_SIZE;
			break;
		case LayoutObject.TYPE_ABSOLUTE:
			nExplicitHeight = pLayout.m_Height;
			break;
		}
		
		// Children are measured against the explicit sizes just resolved, so auto dimensions pass
		// NO_SIZE down.
		Vector2 newSize = UpdateChildrenLayout(nExplicitWidth, nExplicitHeight);
		
		Width = MergeSize(nExplicitWidth, pLayout.m_nMinWidth, pLayout.m_nMaxWidth, (int)newSize.x);
		Height = MergeSize(nExplicitHeight, pLayout.m_nMinHeight, pLayout.m_nMaxHeight, (int)newSize.y);
	}
	
	/// <summary>
	/// An auto size (NO_SIZE) takes the children's measured size unclamped, while an explicit size
	/// is clamped to the min and max; e.g. 250 with min 50 and max 200 yields 200.
	/// </summary>
	public float MergeSize(float nExplicit, int nMin, int nMax, int nCalculated)
	{
		if (nExplicit == NO_SIZE)
			return nCalculated;
		return Mathf.Max(nMin, Mathf.Min((float)nMax, nExplicit));
	}
	
	/// <summary>
	/// The base version returns (0,0), so an auto-sized container has zero size unless a subclass
	/// overrides this to measure its children.
	/// </summary>
	public virtual Vector2 UpdateChildrenLayout(float explicitWidth, float explicitHeight)
	{
		
		return new Vector2();
	}
	
	public List<LayoutObject> GetLayoutableChildren()
	{
		List<LayoutObject> layoutableChildren = new List<LayoutObject>();
		for (int i = 0; i < GetNumChildren(); ++i)
		{
			LayoutObject child = GetChildAt(i);
			if (child.IsLayoutable())
			{
				layoutableChildren.Add(child);
			}
		}
		return layoutableChildren; 
	}
	
	public void AddChild(LayoutObject child)
	{
		m_aChildren.Add(child);
		child.Parent= this;
	}
	public void RemoveAllChilds()
	{
		m_aChildren.Clear();
	}
	
}
