/*
 * Asks the CMDB service for the players at one location. Execute turns the stored location ID into
 * a getPlayerByLocationId command and sends it with ExecuteGetCommand. HandleResponse then passes
 * a string list to the callback given at construction.
 */
using System.Collections.Generic;

namespace Interfaces.CMDB
{
	// cmdbURL: /getPlayerByLocationId/{0}	
	public class GetPlayerByLocationID : CMDBInterface 
	{
		public delegate void CallbackMethod(List<string> playerList);
		
		private CallbackMethod _callbackMethod;		
		private string _locationID;
		
		public GetPlayerByLocationID(string locationID, CallbackMethod callback){
			// Init runs before the ID and callback are stored.
			Init();
			_locationID = locationID;
			_callbackMethod = callback;
		}
		
		public void Execute(){
			string command = GenerateCommand("getPlayerByLocationId", _locationID);
			ExecuteGetCommand(command);
		}
		
		protected override void HandleResponse(string responseText){
			List<string> playerList = new List<string>();
			
			_callbackMethod(playerList);
		}
		
	}
}
