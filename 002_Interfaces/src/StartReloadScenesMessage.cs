/*
 * A SceneMessage with no data; its type alone is the signal.
 */
using UnityEngine;

public class StartReloadScenesMessage : SceneMessage {
}
