/*
 * Creates a GameObject, adds the component type named by the string, disables it and returns it as
 * ILoadingScreen.
 */
using UnityEngine;

internal class LoadingScreen
{
    public static ILoadingScreen Create(string screenBehaviour)
    {
        GameObject loadingScreenGo = new GameObject("LoadingScreen");
        System.Type type = System.Type.GetType(screenBehaviour);
        MonoBehaviour screenComponent = loadingScreenGo.AddComponent(type) as MonoBehaviour;

        screenComponent.enabled = false;

        return (ILoadingScreen)screenComponent;
    }
}
