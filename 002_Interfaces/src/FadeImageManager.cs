/*
 * Lazily creates one shared GameObject named fadeimg and one GUITexture on it, which the fade
 * behaviours and SceneNoTransition draw through. Unity's null check means a destroyed object is
 * created again on the next call.
 */
using UnityEngine;

public static class FadeImageManager
{
    private static GUITexture FADE_TEX = null;
    private static GameObject FADE_OBJ = null;

    public static GUITexture GetFadeTexture()
    {
        GameObject fadeObject = GetFadeObject();
        if (FADE_TEX == null)
        {
            FADE_TEX = fadeObject.AddComponent<GUITexture>();
        }

        return FADE_TEX;
    }

    public static GameObject GetFadeObject()
    {
        if (FADE_OBJ == null)
        {
            FADE_OBJ = new GameObject("fadeimg");
        }
        return FADE_OBJ;
    }
}
