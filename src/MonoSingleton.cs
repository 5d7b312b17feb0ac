using UnityEngine;

/// <summary>
/// Base of a behaviour meant to exist once.
/// </summary>
public abstract class MonoSingleton<T> : MonoBehaviour
{
}
