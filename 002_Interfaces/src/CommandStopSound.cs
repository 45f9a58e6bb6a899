/*
 * Fades the AudioSource on this object to zero volume over the <fade> time with iTween, then stops
 * it once the same time has passed. Without a <fade> tag the time is 0, so the stop follows a
 * zero-length wait.
 */
using UnityEngine;
using System.Collections;
using System;

public class CommandStopSound : Command
{
    private float _fadeTime = 0.0f;

	public CommandStopSound()
    {
		
	}
	
	private IEnumerator WaitAndStop(float waitTime)
    {
		// Waits the fade time so that Stop comes after the volume has reached zero.
		yield return new WaitForSeconds(waitTime);
		
		gameObject.GetComponent<AudioSource>().Stop();
	}
	
	public override void Init(XMLNode node)
	{
        base.Init(node);
        XMLNode fadeNode = node.GetNode("fade>0");
        if (fadeNode != null)
        {
            string fadeTimeString = fadeNode.GetValue("_text");
            // Parsed with the invariant culture, so "1.5" reads the same whatever the machine's
            // decimal separator is.
            _fadeTime = System.Convert.ToSingle(fadeTimeString, System.Globalization.CultureInfo.InvariantCulture);
        }
	}
	
    protected override void OnExecute()
    {		
        iTween.AudioTo(this.gameObject, iTween.Hash("volume", 0f, "time", _fadeTime, "easetype", iTween.EaseType.linear));
        this.StartCoroutine(WaitAndStop(_fadeTime));
    }
}
