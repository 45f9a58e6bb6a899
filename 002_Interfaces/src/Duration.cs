/*
 * Immutable time span kept in seconds, readable as seconds or as milliseconds; for example, 1.5
 * gives 1500.
 */
using UnityEngine;

public class Duration {
	
	private readonly float _mSeconds;

    public Duration()
    {
        _mSeconds = 0;
    }


	public Duration(float seconds)
	{
		_mSeconds = seconds;
	}


	public float GetSeconds()
	{
		return _mSeconds;
	}

	public float GetMilliSeconds()
	{
		return _mSeconds * 1000;
	}

}
