/*
 * Loads a font synchronously from Resources, so Loaded is set before Load returns; a
 * MediaNotFoundException is set when nothing is found, and Unload only drops the reference.
 */
using UnityEngine;

public class FontData : LoadedData
{
	private Font _font;
	
	public override void Load()
	{
		UnLoaded = false;
		_font = (Font)Resources.Load(SourceFile);
		if (_font == null)
        {
            MediaNotFoundException = new MediaNotFoundException("Could not load font: " + SourceFile);
			MediaNotFoundException.Data.Add("SourceFile", SourceFile);
        }
		Loaded = true;
	}
	
	public override object GetData()
	{
		return _font;
	}
	
	public override void Unload()
	{
		_font = null;
		UnLoaded = true;
	}
}
