/*
 * A component whose only method, Start, has an empty body.
 */
using UnityEngine;

public class LockCanvasScalar : MonoBehaviour
{
    void Start()
    {
    }
}
