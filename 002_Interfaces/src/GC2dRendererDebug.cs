/*
 * Draws coloured outlines on screen around debug rectangles registered through a static instance.
 * Start creates both lists, the first OnGUI fills the texture list with shuffled colours, and each
 * later OnGUI redraws every stored rectangle as a 2-pixel frame. Rectangles stay until
 * ClearDebugObjects, and AddDebugObject works only after Start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GC2dRendererDebug : MonoBehaviour {
    private static bool _bInstanceSet = false;
    private List<Texture2D> _debugTextures;
    private List<Rect> _debugBoxes;

    private bool _bFirstOnGUI = true;

    private static GC2dRendererDebug _instance;
    public static GC2dRendererDebug Instance {
        get {
            return _instance;
        }
        // Only the first assignment is kept, even a null one, and later sets return with no
        // effect.
        set {
            if (_bInstanceSet) { return;  }
            _bInstanceSet = true;
            _instance = value;
        }
    }

    void Start () {
        _debugBoxes = new List<Rect>();
        _debugTextures = new List<Texture2D>();
    }

    void GenerateTextures()
    {
        // Five steps per channel give 125 one-pixel textures, with each channel set to 0.2, 0.4,
        // 0.6, 0.8 or 1.0 and alpha 0.5.
        int iColorsR = 5, iColorsG = 5, iColorsB = 5;
        float fChangePerIndexR = 1.0f / iColorsR, fChangePerIndexG = 1.0f / iColorsG, fChangePerIndexB = 1.0f / iColorsB;
        
        for (int iIndexR = 1; iIndexR <= iColorsR; iIndexR++)
        {
            float fR = Mathf.Min(1.0f, iIndexR * fChangePerIndexR);
            for (int iIndexG= 1; iIndexG <= iColorsG; iIndexG++)
            {
                float fG = Mathf.Min(1.0f, iIndexG * fChangePerIndexG);
                for (int iIndexB = 1; iIndexB <= iColorsB; iIndexB++)
                {
                    float fB = Mathf.Min(1.0f, iIndexB * fChangePerIndexB);

                    Texture2D tex = new Texture2D(1, 1);
                    tex.SetPixel(0, 0, new Color(fR, fG, fB, 0.5f));
                    tex.Apply();
                    _debugTextures.Add(tex);
                }
            }
        }

        // Sorting by a new GUID per item shuffles the colour order.
        _debugTextures = _debugTextures.OrderBy(a => Guid.NewGuid()).ToList();
    }

    void OnGUI () {
        if(_bFirstOnGUI)
        {
            GenerateTextures();
            _bFirstOnGUI = false;
        }

        int iIndexTexture = 0;
        foreach (Rect rectBox in _debugBoxes)
        {
            // Boxes take colours in list order, and the index wraps by a modulo of Count - 1.
            iIndexTexture %= (_debugTextures.Count - 1);
            
            Texture2D tex = _debugTextures[iIndexTexture];
            int iBorderThickness = 2, iBorderThickness2 = 2;

            // For a box (10,20,100,50), top is (10,20,100,2), bottom (10,68,100,2), left
            // (10,22,2,48), right (108,22,2,48).
            Rect lineBox_Left = new Rect(rectBox.x, rectBox.y + iBorderThickness, iBorderThickness2, rectBox.height - iBorderThickness);
            Rect lineBox_Right = new Rect(rectBox.x + rectBox.width - iBorderThickness2, rectBox.y + iBorderThickness, iBorderThickness2, rectBox.height - iBorderThickness);
            Rect lineBox_Up = new Rect(rectBox.x, rectBox.y, rectBox.width, iBorderThickness);
            Rect lineBox_Down = new Rect(rectBox.x, rectBox.y + rectBox.height - iBorderThickness, rectBox.width, iBorderThickness);

            GUI.DrawTexture(lineBox_Left, tex);
            GUI.DrawTexture(lineBox_Right, tex);
            GUI.DrawTexture(lineBox_Up, tex);
            GUI.DrawTexture(lineBox_Down, tex);

            iIndexTexture++;
        }
    }
    public void AddDebugObject(Rect rect)
    {
        _debugBoxes.Add(rect);
    }

    public void ClearDebugObjects()
    {
        _debugBoxes.Clear();
    }
}
