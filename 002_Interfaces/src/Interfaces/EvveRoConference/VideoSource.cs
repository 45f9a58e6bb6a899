/*
 * Handles three source commands for the backend interface. SetSource, GetSources and GetSource
 * each store the error handling parameters, convert the callback into _CallbackMethod and invoke
 * it at once on the calling thread. VerifyWellaRaCommand stores the converted parameters, then
 * returns an empty string for those three names and the text from HandleCommandNotKnown for any
 * other name.
 */
using EvveRo.Database;

namespace Interfaces.EvveRoConference
{
	internal class VideoSource : WellaRaInterface
	{
		public VideoSource()
		{
			Init();
			_ClassName = typeof(VideoSource).Name;
		}

		public void SetSource(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);

			string sourcename = GetStringFromParameter("sourcename");
			if(WellaRaBackend.GetInstance.Source.GetSource().ContainsKey(sourcename))
			{
				WellaRaSource.SourceInfo sourceinfo = WellaRaBackend.GetInstance.Source.GetSource()[sourcename];
			}

			// The callback runs whether or not the requested source name is present in the backend
			// dictionary.
			_CallbackMethod();
		}

		public void GetSources(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			_CallbackMethod();
		}

		public void GetSource(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			_CallbackMethod();
		}

		public string VerifyWellaRaCommand(object methodName, object parameters)
		{
			// A non-string methodName throws InvalidCastException here; a null one becomes a null
			// string and reaches the default branch.
			string call = (string)methodName;
			_ParameterDictionary = ConvertParameters(parameters);
			string strError = string.Empty;
			switch(call)
			{
			case "SetSource":
			case "GetSources":
			case "GetSource":
				break;
			default:
				strError = HandleCommandNotKnown(call);
				break;
			}

			return strError;
		}
	}
}
