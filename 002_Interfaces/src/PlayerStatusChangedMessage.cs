/*
 * Reports a move between two PlayerStatus states and publishes itself through EventAggregator
 * typed as PlayerStatusChangedMessage, so subscribers to that type receive it.
 */
using UnityEngine;

public class PlayerStatusChangedMessage {

	private PlayerStatus.PlayerState _newPlayerState;
	private PlayerStatus.PlayerState _oldPlayerState;

    public PlayerStatusChangedMessage(PlayerStatus.PlayerState newPlayerState)
    {
        _newPlayerState = newPlayerState;
        // With only the new state given, the old state is set to NONE rather than to a real
        // previous state.
        _oldPlayerState = PlayerStatus.PlayerState.NONE;
    }

	public PlayerStatusChangedMessage(PlayerStatus.PlayerState oldPlayerState, PlayerStatus.PlayerState newPlayerState) {
		_oldPlayerState = oldPlayerState;
		_newPlayerState = newPlayerState;
	}

	public PlayerStatus.PlayerState NewPlayerState {
		get { return _newPlayerState; }
	}

	public PlayerStatus.PlayerState OldPlayerState {
		get { return _oldPlayerState; }
	}

    public void Publish()
    {
        EventAggregator.Instance.Publish<PlayerStatusChangedMessage>(this);
    }
}
