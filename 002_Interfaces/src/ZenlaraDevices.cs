/*
 * Keeps a local list of devices, filled and pruned through request/reply signals on the shared
 * _SIGNALS hub. The constructor subscribes the two reply handlers. GetDevices clears the list and
 * sends this device's name, shortened OS string, type and a fixed version placeholder; the data
 * reply appends each returned entry and fires the stored callback once. DeleteDevice sends the
 * host id of an indexed entry; the delete reply records success in retValue, removes that name on
 * success and fires its callback once. Each callback is a single slot, so a second request made
 * before its reply replaces the first callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class ZenlaraDevices
{
	private CallbackMethod _getDevicesCallback;
	private CallbackMethod _getDeleteCallback;
	private List<DeviceData> _deviceList;
	public delegate void CallbackMethod();

	public ZenlaraDevices() 
	{
		_deviceList 	= new List<DeviceData>();
		// These subscriptions are the only path by which _deviceList is filled or pruned.
		PririVia._SIGNALS.Instance.RECEIVED_GET_DEVICE_DATA_SIGNAL += 	Callback_GET_DEVICE_DATA;
		PririVia._SIGNALS.Instance.RECEIVED_DELETE_DEVICE_SIGNAL   += 	Callback_DELETE_DEVICE;
	}
	
	//========================================================
	//  Get device list & member
	//========================================================	
		
	public void GetDevices(CallbackMethod callbackMethod)
	{
		_getDevicesCallback = callbackMethod;
		
		// Cleared before sending, because the reply handler only appends; this way each reply
		// rebuilds the list.
		_deviceList.Clear();
		
		SortedList _requestParams = new SortedList();
		
		string deviceType;
		// Maps Unity's device type to the lowercase type names sent to the backend; any other
		// value becomes "unknown".
		switch(SystemInfo.deviceType)
		{
		case DeviceType.Desktop:
			deviceType = "computer";
			break;
			
		case DeviceType.Handheld:
			deviceType = "handheld";
			break;
			
		case DeviceType.Console:
			deviceType = "console";
			break;
			
		default:
			deviceType = "unknown";
			break;
		}
		
		// reduce info to portions of information
		// -> "Mac OS X 10.9.1 (13B42)"
		// -> "Mac OS X 10.9.1"
		string os 		= SystemInfo.operatingSystem;
		// Matches a run of letters and spaces followed by digits and dots. If nothing matches, os
		// keeps the full string.
		Regex 	regex 	= new Regex(@"[A-Za-z\s]+[\d\.]+");
		Match 	match 	= regex.Match(os);
		if(match.Success)
		{
			os 	= match.Captures[0].Value; // grabs only first capture
		}

		string version = "---";
		
		Debug.Log("OWN DEVICE-INFO");
		Debug.Log("-- " + SystemInfo.deviceName);
		Debug.Log("-- " + os);
		Debug.Log("-- " + deviceType);
		Debug.Log("-- " + version);
		
		// These keys match the keys that Callback_GET_DEVICE_DATA reads back from each entry.
		_requestParams.Add("hostId" , SystemInfo.deviceName);
		_requestParams.Add("os", 	 	os);
		_requestParams.Add("type", 	 	deviceType);
		_requestParams.Add("version", 	version);

		PririVia._SIGNALS.Instance.SEND_GET_DEVICE_DATA.Invoke(_requestParams);
	}
	
	public List<DeviceData> GetDeviceList()
	{
		return _deviceList;
	}
	
	public List<string> GetDeviceNames()
	{
		List<String> deviceNames = new List<string>();
		// The first item is a placeholder from the string database, so name n in this list is
		// device n-1 in _deviceList.
		string noDeviceEntry  = StringDatabase.getInstance.GetDatabaseString("$db.NoInstantDownloadEntry");
		deviceNames.Add(noDeviceEntry);
		foreach(DeviceData deviceData in _deviceList)
		{
			deviceNames.Add(deviceData.name);
		}
		return deviceNames;
	}
	
	public DeviceData GetDeviceData(int index)
	{
		// An index outside 0..Count-1 throws ArgumentOutOfRangeException; IsIndexValid checks this
		// range.
		return _deviceList[index];
	}

	public int GetNumberOfDevices()
	{
		return _deviceList.Count;
	}

	public bool IsIndexValid(int index)
	{
		if(index >= 0 && index < _deviceList.Count)
			return true;
			
		return false;
	}

	/// <summary>
	/// Removes only the first entry with that name.
	/// </summary>
	void RemoveDeviceFromList(string name)
	{
		for(int i = 0; i < _deviceList.Count; ++i)
		{
			if(_deviceList[i].name == name)
			{
				_deviceList.RemoveAt(i); 
				break;
			}
		}	
	}
	
	// when you want to use RetValue, make a flag against race conditions
	private bool _retValue = false;
	/// <summary>
	/// Success flag of the latest delete reply; it is set before the delete callback runs.
	/// </summary>
	public bool retValue
	{ get {return _retValue; } }
	
	public void DeleteDevice(CallbackMethod callbackMethod, int index)
	{
		_getDeleteCallback = callbackMethod;		

		// The index must be valid; the name sent is the host id the backend reported for that
		// entry.
		string hostId = _deviceList[index].name;
		PririVia._SIGNALS.Instance.SEND_DELETE_DEVICE.Invoke(hostId);
	}

	public struct DeviceData
	{

	    public string name;
		public string type;
		public string os;
		public string version;
	}

	/// <summary>
	/// Each value in deviceList is itself a SortedList of string fields. Unknown keys are ignored,
	/// and missing keys leave the matching field null.
	/// </summary>
	private void Callback_GET_DEVICE_DATA(String hostId, SortedList deviceList)
	{
		Debug.Log("GET DEVICE DATA");
		
		
		for(int i = 0; i < deviceList.Count; ++i)
		{
			SortedList eventList = (SortedList)deviceList.GetByIndex(i);
			DeviceData event_ = new DeviceData();
			
			for( int o = 0; o < eventList.Count; ++o)
			{
				// Every field value is cast to string; a value of any other type throws
				// InvalidCastException.
				string value= (string)eventList.GetByIndex(o);
				
				switch((string)eventList.GetKey(o))
				{
				case "hostId":
					event_.name = value;
					Debug.Log("Name: " + value);
					break;
					
				case "type":
					event_.type = value;
					Debug.Log("Type: " + value);
					break;
					
				case "os":
					event_.os = value;
					Debug.Log("Os: " + value);
					break;
					
				case "version":
					event_.version = value;
					Debug.Log("Version: " + value);
					break;
				}		
			}	
			
			this._deviceList.Add(event_);	
		}
		
		// Cleared after the call so a later reply does not run the same callback again.
		if(_getDevicesCallback != null)
		{
			_getDevicesCallback();
			_getDevicesCallback = null;
		}
	}
	
	
	private void Callback_DELETE_DEVICE(String hostId, bool success)
	{
		_retValue = success;
		// The local list changes only on a successful delete; a failure leaves it as it was.
		if(success == true)
		{
			RemoveDeviceFromList(hostId);
		}
		
		if(_getDeleteCallback != null)
		{
			_getDeleteCallback();
			_getDeleteCallback = null;
		}	
	}
}
