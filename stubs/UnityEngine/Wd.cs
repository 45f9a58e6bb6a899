// Stand-in for the Unity engine (not the real engine): UnityException.
using System;

namespace UnityEngine
{
    public class UnityException : Exception { }
}
