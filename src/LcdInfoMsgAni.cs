/*
 * Its empty Start and Update do nothing when attached.
 */
using UnityEngine;
using DG.Tweening;

public class LcdInfoMsgAni : MonoBehaviour
{

    void Start()
    {
    }

    void Update()
    {

    }
}
