/*
 * Wraps the backend's device list as callback-style commands: fetch it, read one entry, count
 * entries and delete one. GetDevices and DeleteDevice require the player to be online and finish
 * asynchronously. They pass a private method to the backend, and that method later invokes the
 * callback stored in _CallbackMethod. GetDeviceData and GetDeviceCount answer directly from the
 * backend and call back immediately.
 */
using System;
using Fenlavia.PlayerTools.Services;
using Fenlavia.PlayerTools.Helpers;

namespace Interfaces.Zenlara
{
	public class Devices : ZenlaraIF
	{
		public Devices ()
		{
			Init();
			this._ClassName = typeof(Devices).Name;
		}

		public void GetDevices(Object callback, Object errorHandlingParameters) 
		{
			//needs Internet
			if(!ZenlaraBackend.getInstance.IsOnline)
			{
				CallbackMethod callbackMethod = this.ConvertCallback(callback);
				callbackMethod();
				
				this.SetStringFromParameter("errormessage", "Player is not online. Check your connection.");
				this.SetVariableInDatabase(false);
				return;
			}
			// Set only after the online check has passed.
			_NeedsInternetConnectivity = true;


			this.SetErrorHandlingParameters(errorHandlingParameters);
			this._CallbackMethod = this.ConvertCallback(callback);
			
			// Completion arrives through GetDevicesCallbackMethod, so _CallbackMethod must not be
			// replaced on this instance before the backend responds.
			ZenlaraBackend.getInstance.Devices.GetDevices( new ZenlaraDevices.CallbackMethod(this.GetDevicesCallbackMethod) );
		}

		private void GetDevicesCallbackMethod()
		{
			UnityEngine.Debug.Log("GOT DEVICES!");
			this._CallbackMethod();
		}

		public void GetDeviceData(Object callback, Object errorHandlingParameters)
		{
			this.SetErrorHandlingParameters(errorHandlingParameters);
			this._CallbackMethod = this.ConvertCallback(callback);
			
			int index = this.GetIntegerFromParameter("index");
			bool isIndexValid = ZenlaraBackend.getInstance.Devices.IsIndexValid(index);

			// Fields are written only for a valid index. The result variable is the validity flag,
			// so callers should check it before using the fields.
			if(isIndexValid)
			{
				ZenlaraDevices.DeviceData deviceData = ZenlaraBackend.getInstance.Devices.GetDeviceData(index);
				this.SetStringFromParameter("name", deviceData.name);
				this.SetStringFromParameter("type", deviceData.type);
				this.SetStringFromParameter("os", deviceData.os);
				this.SetStringFromParameter("version", deviceData.version);
			}

			this.SetVariableInDatabase(isIndexValid);
			this._CallbackMethod();
		}

		public void GetDeviceCount(Object callback, Object errorHandlingParameters)
		{
			this.SetErrorHandlingParameters(errorHandlingParameters);
			this._CallbackMethod = this.ConvertCallback(callback);
			
			int numberOfDevices = ZenlaraBackend.getInstance.Devices.GetNumberOfDevices();

			this.SetVariableInDatabase(numberOfDevices);
			this._CallbackMethod();
		}

		public void DeleteDevice(Object callback, Object errorHandlingParameters)
		{
			//needs Internet
			if(!ZenlaraBackend.getInstance.IsOnline)
			{
				CallbackMethod callbackMethod = this.ConvertCallback(callback);
				callbackMethod();
				
				this.SetStringFromParameter("errormessage", "Player is not online. Check your connection.");
				this.SetVariableInDatabase(false);
				return;
			}
			_NeedsInternetConnectivity = true;

			this.SetErrorHandlingParameters(errorHandlingParameters);
			this._CallbackMethod = this.ConvertCallback(callback);

			int index = this.GetIntegerFromParameter("index");
			bool isIndexValid = ZenlaraBackend.getInstance.Devices.IsIndexValid(index);

			// Valid index: the delete is asynchronous and the answer comes from
			// DeleteDeviceCallbackMethod. Invalid index: false is returned at once without
			// contacting the backend.
			if(isIndexValid)
			{
				ZenlaraBackend.getInstance.Devices.DeleteDevice( new ZenlaraDevices.CallbackMethod(this.DeleteDeviceCallbackMethod), index );
			}
			else
			{
				this.SetVariableInDatabase(isIndexValid);
				this._CallbackMethod();
			}
		}

		private void DeleteDeviceCallbackMethod()
		{
			// The outcome is read from the backend's retValue once the delete has called back.
			bool retValue = ZenlaraBackend.getInstance.Devices.retValue;
			this.SetVariableInDatabase(retValue);
			this._CallbackMethod();
		}

		/// <summary>
		/// Accepts only the four listed names; parameters are converted but not checked.
		/// </summary>
		public string VerifyZenlaraCommand(Object methodName, Object parameters)
		{
			string methodNameAsString = (string)methodName;
			this._ParameterDictionary = this.ConvertParameters(parameters);
			string errorMessage = string.Empty;
			
			switch(methodNameAsString)
			{
			case "GetDevices":
			case "GetDeviceData":
			case "GetDeviceCount":
			case "DeleteDevice":
				break;
			default:
				errorMessage = this.HandleCommandNotKnown(methodNameAsString);
				break;
			}
			
			return errorMessage;
		}
	}
}
