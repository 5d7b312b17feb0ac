/*
 * Unity component holding a serialized array of Shader references.
 */
using UnityEngine;

public class ShadersHolder : MonoBehaviour
{
    public Shader[] List;
}
