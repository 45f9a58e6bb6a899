/*
 * Asks the CMDB service for a location's event zone. Execute turns the stored location ID into a
 * getEventZoneByLocationId command and sends it with ExecuteGetCommand. HandleResponse then passes
 * a string list to the callback given at construction.
 */
using System.Collections.Generic;

namespace Interfaces.CMDB
{
	// cmdbURL: /getEventZoneByLocationId/{0}	
	public class GetEventZoneByLocationID : CMDBInterface 
	{
		public delegate void CallbackMethod(List<string> eventZone);
		
		private CallbackMethod _callbackMethod;		
		private string _locationID;
		
		public GetEventZoneByLocationID(string locationID, CallbackMethod callback){
			// Init runs before the ID and callback are stored.
			Init();
			
			_locationID = locationID;
			_callbackMethod = callback;
		}
		
		public void Execute(){
			string command = GenerateCommand("getEventZoneByLocationId", _locationID);
			ExecuteGetCommand(command);
		}
		
		protected override void HandleResponse(string responseText){
			List<string> eventZone = new List<string>();
			
			_callbackMethod(eventZone);
		}
		
	}
}
