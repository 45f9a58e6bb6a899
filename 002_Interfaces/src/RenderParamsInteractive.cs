/*
 * Adds an enabled flag, true by default, and an overridable texture setter that does nothing here.
 */
using UnityEngine;

public class RenderParamsInteractive : RenderParams {
	private bool _enabled = true;
	
	public RenderParamsInteractive() 
	{
	}
	
	public void SetPhase(bool phase) 
	{
	    _enabled = phase;
	}

	public bool GetPhase() 
	{
	    return _enabled;
	}
	
	public virtual void SetTexture(Texture tex, int id)  {
	}
}
