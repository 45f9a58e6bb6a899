/*
 * Tints this object per camera: just before each camera renders it, that camera's name picks one
 * of five colors, so each named view shows the object differently.
 */
using UnityEngine;

public class ObjectColorCamChanger : MonoBehaviour {
	
	private Renderer _renderer;
	
	void Start () {
		_renderer = gameObject.GetComponent<Renderer>();	
	}
	
	void OnWillRenderObject(){

		if(_renderer == null){
			return;	
		}
	
		// A camera whose name matches none of the five keeps whatever color the previous camera
		// set.
		if(Camera.current.name == "Camera Left Outer")
			gameObject.GetComponent<Renderer>().material.color = Color.red;
		else if(Camera.current.name == "Camera Left")
			gameObject.GetComponent<Renderer>().material.color = Color.yellow;
		else if(Camera.current.name == "Camera Middle")
			gameObject.GetComponent<Renderer>().material.color = Color.gray;
		else if(Camera.current.name == "Camera Right")
			gameObject.GetComponent<Renderer>().material.color = Color.green;
		else if(Camera.current.name == "Camera Right Outer")
			gameObject.GetComponent<Renderer>().material.color = Color.blue;
		
	}
	
}
