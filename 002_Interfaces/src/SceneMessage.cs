/*
 * Empty abstract base that scene-related messages such as StartReloadScenesMessage derive from.
 */
using UnityEngine;

public abstract class SceneMessage {

}
