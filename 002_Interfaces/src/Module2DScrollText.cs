/*
 * Scrolls a single line of text across the screen as a ticker. Init fixes the direction, the start
 * position and a frame-based speed, and each Paint moves the strip before drawing it. When the
 * text leaves the screen it jumps back to its starting edge, swaps in any text queued by
 * RequestText and calls FinishedConditionReached.
 */
using System;
using UnityEngine;

public class Module2DScrollText : Module2DText
{
	private string m_sRequestedText;

	private int m_MoveAmount;

	private int m_FrameSteps;

	private int m_FrameCount;

	private float m_fTextWidth;

	private Vector2 m_Direction2D;

	public override void Init(XMLNode node)
	{
		base.Init(node);
		// No word wrap and allowed overflow keep the text on one line, so the measured width
		// matches the strip that scrolls.
		SetWordWrap(false);
		SetOverflow(true);
		XMLPropertyManager mgr = XMLPropertyManager.getInstance;
		string text = mgr.GetString(node, "text");
		UpdateText(text);
		m_sRequestedText = text;
		SetTransformAnchor(20);
		Vector3 pos = base.transform.position;
		// Without a direction tag m_Direction2D stays zero, so the text is never moved and never
		// wraps.
		if (mgr.hasTag(node, "direction"))
		{
			string direction = mgr.GetString(node, "direction");
			if (direction == "x")
			{
				m_Direction2D = Vector2.right;
				pos.x = 0f - m_fTextWidth;
			}
			else if (direction == "y")
			{
				m_Direction2D = Vector2.right;
				pos.x = 0f - m_fTextWidth;
				base.transform.Rotate(new Vector3(0f, 0f, 90f));
			}
			else if (direction == "-y")
			{
				m_Direction2D = -Vector2.right;
				pos.x = Screen.height;
				base.transform.Rotate(new Vector3(0f, 0f, 90f));
			}
			else
			{
				m_Direction2D = -Vector2.right;
				pos.x = Screen.width;
			}
		}
		base.transform.position = pos;
		float speed = mgr.GetFloat(node, "speed");
		float standardScreenResolution = 7680f;
		float screenWidth = Screen.width;
		// Speed is scaled by screen width over 7680 and turned into whole steps: a scaled 0.25
		// moves 1 unit every 4 frames, 3.6 moves 4 units each frame because Convert.ToInt32
		// rounds, and 0 never moves.
		float factor = screenWidth / standardScreenResolution;
		speed *= factor;
		if (speed == 0f)
		{
			m_FrameSteps = 1;
			m_MoveAmount = 0;
		}
		else if (speed < 1f)
		{
			m_FrameSteps = Convert.ToInt32(1f / speed);
			m_MoveAmount = 1;
		}
		else
		{
			m_FrameSteps = 1;
			m_MoveAmount = Convert.ToInt32(speed);
		}
		m_FrameCount = 0;
	}

	private void UpdateText(string strText)
	{
		m_fTextWidth = GC2dRendererUnity.GetTextWidth(strText, GetFontSize(), GetFont());
		base.SetText(strText);
	}

	public override void SetText(string strText)
	{
		m_fTextWidth = GC2dRendererUnity.GetTextWidth(strText, GetFontSize(), GetFont());
		base.SetText(strText);
	}

	public override void Paint(LayoutEngine layout)
	{
		if (base.gameObject.activeInHierarchy)
		{
			OnScroll();
			base.Paint(layout);
		}
	}

	private void OnScroll()
	{
		float x = base.transform.position.x;
		// A rotated strip travels the screen height, so it wraps and restarts at that edge.
		float edge = (Mathf.Abs(base.transform.right.y) > 0.5f) ? Screen.height : Screen.width;
		// A move happens once the counter exceeds m_FrameSteps; subtracting instead of resetting
		// keeps a steady cadence, so with 4 steps the text moves on every 4th call.
		if (m_FrameCount > m_FrameSteps)
		{
			m_FrameCount -= m_FrameSteps;
			x += (float)m_MoveAmount * m_Direction2D.x;
		}
		// The wrap tests read the position from before this call's move, so a wrap happens one
		// call after the strip crosses the edge.
		if (m_Direction2D.x == -1f)
		{
			if (base.transform.position.x <= 0f - m_fTextWidth)
			{
				x = edge;
				UpdateText(m_sRequestedText);
				FinishedConditionReached();
			}
		}
		else if (m_Direction2D.x == 1f && base.transform.position.x >= edge)
		{
			x = 0f - m_fTextWidth;
			UpdateText(m_sRequestedText);
			FinishedConditionReached();
		}
		base.transform.position = new Vector3(x, base.transform.position.y, base.transform.position.z);
		int frames = 1;
		m_FrameCount += frames;
	}

	public void RequestText(string sText)
	{
		m_sRequestedText = sText;
	}
}
