/*
 * Memento that adds a list of module positions to the fields of Module2dMemento.
 */
using System.Collections.Generic;
using UnityEngine;

public class Module2dTextEffectMemento : Module2dMemento
{
    #region Properties
    public List<Vector3> ModulePositions;
    #endregion
}
