/*
 * Sums elapsed real time per string tag on one shared instance: Start stamps the tag with
 * Time.realtimeSinceStartup, End adds the time since that stamp to its sum, and Dump logs every
 * sum.
 */
using UnityEngine;
using System.Collections.Generic;

public class PerfMeasure
{
	static PerfMeasure _instance = null;
	Dictionary<string, PerfData> _perf;
	public struct PerfData
	{
		public float time;
		public float sum;
	}
	public PerfMeasure()
	{
		_perf = new Dictionary<string, PerfData> ();
	}
	public static PerfMeasure Instance {
		get {
			if(_instance == null)
				_instance = new PerfMeasure();
			
			return _instance;
		}
	}
	
	public void Start(string tag)
	{
		PerfData perf;
		if(!_perf.ContainsKey(tag)){
			perf = new PerfData();
			perf.sum = 0;
		}else {
			perf = _perf[tag];
		}
		
		perf.time = Time.realtimeSinceStartup;
		
		// PerfData is a struct, so the changed copy must be written back.
		_perf[tag] = perf;
	}
	
	public void End(string tag)
	{
		if(!_perf.ContainsKey(tag))
			return;
		
		PerfData perf = _perf[tag];
		// With Start at 2.0 and End at 2.5, the sum grows by 0.5; a second End without a new Start
		// measures again from 2.0.
		perf.sum += Time.realtimeSinceStartup - perf.time;
		_perf[tag] = perf;
	}
	
	public void Dump()
	{
		Debug.Log("--- Performance Dump ---");
		foreach(KeyValuePair<string, PerfData> pair in _perf){
			Debug.Log("TAG: " + pair.Key + " --> Time: " + pair.Value.sum);
		}
		
	}
}
