/*
 * Looks up one player through a CMDB getPlayer GET request and reports its DNS name.
 * HandleResponse parses the reply as XML, takes the first Player node under the first child of
 * root, and passes the text of its DNSname node to the success callback. Request errors go to the
 * error callback instead. Both callbacks receive the player ID given at construction, so a caller
 * can match replies to players.
 */
namespace Interfaces.CMDB
{
	// cmdbURL: /getPlayer/{0}	
	public class GetPlayerByPlayerID : CMDBInterface 
	{
		public delegate void SuccessCallbackMethod(string playerID, string hostname);
		public delegate void ErrorCallbackMethod(string playerID, string error);
		
		private SuccessCallbackMethod _successCallbackMethod;
		private ErrorCallbackMethod _errorCallbackMethod;
		
		
		private string _playerID;
		
		public GetPlayerByPlayerID(string playerID, SuccessCallbackMethod successCallback, ErrorCallbackMethod errorCallback){
			Init();
			
			_playerID = playerID;
			_successCallbackMethod = successCallback;
			_errorCallbackMethod = errorCallback;
		}
		
		public void Execute(){
			string command = GenerateCommand("getPlayer", _playerID);
			ExecuteGetCommand(command);
		}
		
		protected override void HandleResponse(string responseText){ 
			XMLNode root = XMLParser.Parse(responseText);
			XMLNode player0 = root.GetNode("root>0>Player>0");

			XMLPropertyManager mgr = XMLPropertyManager.getInstance;
			XMLNode dnsnameNode = mgr.GetNode(player0, "DNSname");
			
			_successCallbackMethod(_playerID, dnsnameNode.GetValue("_text"));
		}
		
		protected override void HandlerRequestError(string error) {
			_errorCallbackMethod(_playerID, error);
		}
	}
}
