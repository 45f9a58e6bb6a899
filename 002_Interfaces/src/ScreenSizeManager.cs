/*
 * Holds the output resolution. Init with a zero vector makes Width and Height read Screen.width
 * and Screen.height live, and any other vector fixes them to its truncated components. Before
 * Init, both return 0.
 */
using UnityEngine;

public static class ScreenSizeManager {

    private static int _X;
    private static int _Y;
    private static bool _USESCREENSIZE;

    public static int Width {
        get {
            int x = _X;
            if (_USESCREENSIZE) {
                x = Screen.width;
            }
            return x;
        }
    }

    public static int Height {
        get {
            int y = _Y;
            if (_USESCREENSIZE) {
                y = Screen.height;
            }
            return y;
        }
    }

    public static void Init(Vector2 v) {
        _USESCREENSIZE = false;
        if (v == Vector2.zero) {
            _USESCREENSIZE = true;
        }else {
            _X = (int)v.x;
            _Y = (int) v.y;
        }
    }
}
