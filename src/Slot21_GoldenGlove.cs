/*
 * Tracks whether a glove is lit, keeping the public isOn flag and the on image in step.
 */
using UnityEngine;

public class Slot21_GoldenGlove : MonoBehaviour
{
    public bool isOn;
    [SerializeField]
    private GameObject onImg;

    public void OnGlove()
    {
        isOn = true;
        onImg.SetActive(true);
    }

    public void DisableGlove()
    {
        isOn = false;
        onImg.SetActive(false);
    }
}
