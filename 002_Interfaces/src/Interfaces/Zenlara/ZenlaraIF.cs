/*
 * Resolves named command parameters against a shared variable store, runs web requests, and reacts
 * when the connection drops. Each parameter is a ValueStruct. When isVariable is true, its value
 * is converted to a string and used as a key into VariableDatabase; otherwise the value itself is
 * the literal. Getters read through that rule and setters write back only to variable entries. The
 * request coroutines log and publish an OnErrorTriggerMessage on failure, store a get-response
 * under the "returnValue" variable, then invoke _CallbackMethod. Update fires that same callback
 * with an error when the backend goes offline.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Interfaces.Zenlara;

namespace Interfaces.Zenlara
{
	//Base class for all crestron interfaces
	public class ZenlaraIF 
	{
		//crestron commands
		public delegate void CallbackMethod();
		/// <summary>
		/// Callback and error parameters travel as object; ConvertCallback and
		/// SetErrorHandlingParameters cast them back to their real types.
		/// </summary>
		protected delegate void ZenlaraCommand(object callback, object errorHandlingParams);
		private PririVia.LocalStorage _localStorage;


		//For Crestron-Skript Synchronisation
		public struct ValueStruct
		{
			/// <summary>
			/// Either the literal parameter value or, when isVariable is true, the name of a
			/// VariableDatabase entry.
			/// </summary>
			public System.Object value;
			public bool isVariable;
		}

		/// <summary>
		/// Keyed by parameter name. It stays null until assigned, and every getter and setter below
		/// dereferences it.
		/// </summary>
		protected Dictionary<string, ValueStruct> _ParameterDictionary;
		/// <summary>
		/// These three fields are filled by SetErrorHandlingParameters and appear only in log lines
		/// and the published error message.
		/// </summary>
		protected string _CommandName;
		protected string _ReferingSceneName;
		protected string _CommandLine;
		protected CallbackMethod _CallbackMethod;
		protected string _ClassName;
		/// <summary>
		/// Online state seen by the previous Update; Update compares it with the current state to
		/// detect a transition.
		/// </summary>
		protected bool _LastFrameOnlineStatus = false;
		/// <summary>
		/// While false, Update returns at once and no offline reaction happens.
		/// </summary>
		protected bool _NeedsInternetConnectivity = false;

		public ZenlaraIF()
		{

		}


		/// <summary>
		/// Seeds _LastFrameOnlineStatus from the current backend state, so the first Update does
		/// not see a spurious change.
		/// </summary>
		protected void Init()
		{
			ZenlaraBackend.getInstance.FakeInit();
			_LastFrameOnlineStatus = ZenlaraBackend.getInstance.IsOnline;
		}


		/// <summary>
		/// Direct cast; any other runtime type throws InvalidCastException.
		/// </summary>
		protected Dictionary<string, ValueStruct> ConvertParameters(System.Object parameter)
		{
			return (Dictionary<string, ValueStruct>)parameter;
		}

		protected CallbackMethod ConvertCallback(System.Object callback)
		{
			return (CallbackMethod)callback;
		}

		/// <summary>
		/// Expects a string array of at least three items in this order: command name, scene name,
		/// command line. A shorter array throws IndexOutOfRangeException.
		/// </summary>
		protected void SetErrorHandlingParameters(System.Object errorHandlingParameters)
		{
			string[] errorHandlingParams = (string[])errorHandlingParameters;
			_CommandName = errorHandlingParams[0];
			_ReferingSceneName = errorHandlingParams[1];
			_CommandLine = errorHandlingParams [2];
		}

		protected void ExecuteSetCommand(string command)
		{
		}

		protected void ExecuteGetCommand(string command)
		{
		}

		/// <summary>
		/// Coroutine: the yield suspends until the WWW request finishes. The callback runs on both
		/// success and failure, so it must be non-null.
		/// </summary>
		private IEnumerator HandleSetCommand(string request)
		{
			Debug.Log(request);
			
			WWW wwwRequest = new WWW(request);
			yield return wwwRequest;
			if (!string.IsNullOrEmpty(wwwRequest.error))
			{
				Debug.LogError("Scene: " + _ReferingSceneName + ". Crestron Command Error: " + _CommandName + ". WWW-Error: " + wwwRequest.error + ". Line: " + _CommandLine);
				OnErrorTriggerMessage errorMessage = new OnErrorTriggerMessage(_ReferingSceneName,_CommandName);
				EventAggregator.Instance.Publish<OnErrorTriggerMessage>(errorMessage);
			}
			else
			{
				Debug.Log("Scene: " + _ReferingSceneName + ". Crestron Command: " + _CommandName + " successfully send. Line: " + _CommandLine);
			}
			
			_CallbackMethod();
		}
		
		
		/// <summary>
		/// Same flow as HandleSetCommand, except that on success the response text is stored before
		/// the callback runs.
		/// </summary>
		private IEnumerator HandleGetCommand(string request)
		{
			Debug.Log(request);
			
			WWW wwwRequest = new WWW(request);
			yield return wwwRequest;
			if (!string.IsNullOrEmpty(wwwRequest.error))
			{
				Debug.LogError("Scene: " + _ReferingSceneName + ". Crestron Command Error: " + _CommandName + ". WWW-Error: " + wwwRequest.error + ". Line: " + _CommandLine);
				OnErrorTriggerMessage errorMessage = new OnErrorTriggerMessage(_ReferingSceneName,_CommandName);
				EventAggregator.Instance.Publish<OnErrorTriggerMessage>(errorMessage);
			}
			else
			{
				SetVariableInDatabase(wwwRequest.text);
				Debug.Log("Scene: " + _ReferingSceneName + ". Crestron Command: " + _CommandName + " successfully send. Received value = " + wwwRequest.text + ". Line: " + _CommandLine);
			}
			
			_CallbackMethod();
		}


		/// <summary>
		/// The "returnValue" entry holds the target variable name. The value is written whether or
		/// not that entry is flagged as a variable.
		/// </summary>
		protected void SetVariableInDatabase(System.Object value)
		{
			ValueStruct returnValue;
			_ParameterDictionary.TryGetValue("returnValue", out returnValue);
			VariableDatabase.getInstance.SetValue(Convert.ToString(returnValue.value), value);
		}


		/// <summary>
		/// A missing key yields a default struct with isVariable false, so nothing is written and
		/// no error is raised.
		/// </summary>
		protected void SetStringFromParameter(string valueName, string value)
		{
			ValueStruct valueStruct;
			_ParameterDictionary.TryGetValue(valueName, out valueStruct);
			if (valueStruct.isVariable == true)
			{
				VariableDatabase.getInstance.SetValue(Convert.ToString(valueStruct.value), value);
			}
		}


		protected void SetIntegerFromParameter(string valueName, int value)
		{
			ValueStruct valueStruct;
			_ParameterDictionary.TryGetValue(valueName, out valueStruct);
			if (valueStruct.isVariable == true)
			{
				VariableDatabase.getInstance.SetValue(Convert.ToString(valueStruct.value), value);
			}
		}


		/// <summary>
		/// Per-frame check; only interfaces that set _NeedsInternetConnectivity react to connection
		/// loss.
		/// </summary>
		public virtual void Update()
		{
			if (!_NeedsInternetConnectivity)
			{
				return;
			}

			// set reaction when becoming offline
			if (_LastFrameOnlineStatus != ZenlaraBackend.getInstance.IsOnline)
			{
				// The offline reaction runs only when the backend reports OnToOff and a callback
				// is pending. It writes the error text to the "errormessage" variable, writes
				// false to the returnValue variable, then calls back.
				if (ZenlaraBackend.getInstance.OnToOff && _CallbackMethod != null)
				{
					SetStringFromParameter("errormessage", "Player is not online. Check your connection.");
					SetVariableInDatabase(false);
					_CallbackMethod();
				}

				// remember stage
				_LastFrameOnlineStatus = ZenlaraBackend.getInstance.IsOnline;
			}
		}


		//Getter-functions
		//For cresstron functions
		protected string GetStringFromParameter(string valueName)
		{
			string value = "";
			ValueStruct valueStruct;
			_ParameterDictionary.TryGetValue(valueName, out valueStruct);
			if (valueStruct.isVariable == true)
			{
				// Variable entry: the stored value is the lookup key, and the string comes from
				// the database.
				value = VariableDatabase.getInstance.GetValue<string>(Convert.ToString(valueStruct.value));
			} else
			{
				value = Convert.ToString(valueStruct.value);
			}
			return value;
		}


		// used for showid and duration
		protected int GetIntegerFromParameter(string valueName)
		{
			// -1 means the key is absent, so it cannot be told apart from a literal -1.
			int value = -1;

			ValueStruct valueStruct;
			if (!_ParameterDictionary.TryGetValue(valueName, out valueStruct))
			{
				return value;
			}

			if (valueStruct.isVariable == true)
			{
				value = VariableDatabase.getInstance.GetValue<int>(Convert.ToString(valueStruct.value));
			} else
			{
				value = Convert.ToInt32(valueStruct.value);
			}
			
			return value;
		}


		protected long GetLongFromParameter(string valueName)
		{
			long value = -1;
			
			ValueStruct valueStruct;
			if (!_ParameterDictionary.TryGetValue(valueName, out valueStruct))
			{
				return value;
			}
			
			if (valueStruct.isVariable == true)
			{
				value = VariableDatabase.getInstance.GetValue<int>(Convert.ToString(valueStruct.value));
			} else
			{
				value = Convert.ToInt64(valueStruct.value);
			}
			
			return value;
		}

		/// <summary>
		/// Unlike the integer getters, a missing key does not return -1. The default struct has a
		/// null value, which Convert.ToSingle turns into 0.
		/// </summary>
		protected float GetFloatFromParameter(string valueName)
		{
			float value = -1;
			ValueStruct valueStruct;
			_ParameterDictionary.TryGetValue(valueName, out valueStruct);
			if (valueStruct.isVariable == true)
			{
				value = VariableDatabase.getInstance.GetValue<float>(Convert.ToString(valueStruct.value));
			} else
			{
				// Invariant culture, so a literal "1.5" parses as 1.5 whatever the device locale.
				value = Convert.ToSingle(valueStruct.value, System.Globalization.CultureInfo.InvariantCulture);
			}
			return value;
		}

		
		/// <summary>
		/// Builds, but does not throw, an exception whose Data holds every parameter key with its
		/// raw value, for the caller to throw.
		/// </summary>
		protected Exception GenerateException()
		{
			ZenlaraInterfaceException ex = new ZenlaraInterfaceException("Parameter Error: illegal content");
			foreach (KeyValuePair<string, ValueStruct> kvp in _ParameterDictionary)
			{
				ex.Data.Add(kvp.Key, kvp.Value.value);
			}
			return ex;
		}
		
				
		protected string VerifyDefaultCommand(string command)
		{
			return "";
		}
		
		
		/// <summary>
		/// For example, command "foo" with _ClassName "X" gives "Command: foo isn't supported by
		/// the X".
		/// </summary>
		protected string HandleCommandNotKnown(string command)
		{
			return "Command: " + command + " isn't supported by the " + _ClassName;
		}
	}
}
