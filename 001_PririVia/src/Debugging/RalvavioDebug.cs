/*
 * Forwards log messages to Unity's console through one static helper.
 */
using System.Diagnostics;
using UnityEngine;

namespace Debugging
{
  public static class RalvavioDebug
  {
  	
  	public static void Log(string message)
    {
      UnityEngine.Debug.Log(message);  
    }
  }
}
