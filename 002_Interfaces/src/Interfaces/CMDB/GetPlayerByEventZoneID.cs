/*
 * Asks the CMDB service for the players of one event zone. Execute turns the stored zone ID into a
 * getPlayerByEventZoneId command and sends it with ExecuteGetCommand. HandleResponse then passes a
 * string list to the callback given at construction.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Interfaces.CMDB
{
	// cmdbURL: /getPlayerByEventZoneId/{0}	
	public class GetPlayerByEventZoneID : CMDBInterface{
		public delegate void CallbackMethod(List<string> playerList);
		private CallbackMethod _callbackMethod;		
		private string _eventZoneID;
		
		public GetPlayerByEventZoneID(string eventZoneID, CallbackMethod callback){
			// Init runs before the ID and callback are stored.
			Init();
			_eventZoneID = eventZoneID;
			_callbackMethod = callback;
		}
		
		public void Execute(){
			string command = GenerateCommand("getPlayerByEventZoneId",_eventZoneID);
			ExecuteGetCommand(command);
		}
		
		protected override void HandleResponse(string responseText){
			List<string> playerList = new List<string>();
			
			_callbackMethod(playerList);
		}
		
	}
}
