/*
 * A leaf layout object that adds nothing to LayoutObject.
 */
using UnityEngine;

public class LayoutContent : LayoutObject{
    public LayoutContent()
    {
    }
}
