using System.Collections.Generic;
using UnityEngine;

//############## This is still true for children and parent classes => MODEL ##############
public class Module2dGroupMemento : Module2dMemento
{
    #region Properties
    public List<Vector3> ModulePositions;
    public List<float> ModuleAlphas;
    #endregion
}
