using UnityEngine;

//############## This is still true for children and parent classes => MODEL ##############
public class Module2dMemento : ModuleMemento
{
    #region Properties
    public Vector3 Position { get; set; }
    public Vector3 Scale { get; set; }
    public Quaternion Rotation { get; set; }
    public int RenderPriority { get; set; }
    public bool RequestStartOffset { get; set; }
    public float Alpha { get; set; }
    #endregion
}
