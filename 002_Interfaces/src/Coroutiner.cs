using System.Collections;
using UnityEngine;

/// <summary>
/// helper class, since we cant use Monobehaviour.StartCoroutine("SomeCoroutineName") inside a non-monobehaviour-class
/// </summary>
public class Coroutiner : MonoBehaviour
{
    public static Coroutiner Instance = null;

    private void Awake()
    {
        // The last Coroutiner to wake becomes Instance. Coroutines started through it stop if its
        // GameObject is destroyed.
        Instance = this;
    }

    public Coroutine StartNonMonoCoroutine(IEnumerator firstIterationResult)
    {
        return base.StartCoroutine(firstIterationResult);
    }

    public void OnApplicationQuit()
    {
        Instance = null;
    }
}
