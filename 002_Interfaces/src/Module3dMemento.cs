using UnityEngine;

//############## This is still true for children and parent classes => MODEL ##############
public class Module3dMemento : ModuleMemento
{
    #region Properties
    public Vector3 Position { get; set; }
    public Quaternion Rotation { get; set; }
    #endregion
}
