using UnityEngine;

public class screenPlane : MonoBehaviour {

	/// <summary>
	/// Declared order fixes the underlying values: near 0, screen 1, far 2.
	/// </summary>
	private enum sPlane {near, screen, far};
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
