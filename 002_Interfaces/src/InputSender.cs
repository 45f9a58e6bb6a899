using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Component that forwards the input a module sends (Module.SendInput) to the receiving modules:
/// each receiver's Module.ReceiveInput(data, identifier) is called.
/// </summary>
public class InputSender : MonoBehaviour
{
  /// <summary>Objects whose Module component receives the input.</summary>
  public List<GameObject> Receivers = new List<GameObject>();

  public void Send(object data, string id)
  {
    foreach (GameObject receiver in Receivers)
    {
      if (receiver == null)
      {
        continue;
      }
      Module module = receiver.GetComponent<Module>();
      if (module != null)
      {
        module.ReceiveInput(data, id);
      }
    }
  }
}
