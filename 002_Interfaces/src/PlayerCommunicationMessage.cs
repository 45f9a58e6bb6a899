/// <summary>
/// Pairs a communication status with the scene it concerns; GetTypeAsString returns the enum
/// member's name, such as "Connecting" for value 1.
/// </summary>
public class PlayerCommunicationMessage {
	public enum Status {
		None = 0,
		Connecting = 1,
		Communicating = 2,
		Finished = 3,
		Error = 4
	}

	private Status _status;
	private IScene _scene;

	public PlayerCommunicationMessage(Status type, IScene scene) {
		_status = type;
		_scene = scene;
	}

	public Status GetStatus() {
		return _status;
	}

	public string GetTypeAsString() {
		return _status.ToString();
	}

	public IScene GetScene() {
		return _scene;
	}
}
