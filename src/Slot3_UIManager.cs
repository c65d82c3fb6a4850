using UnityEngine;
using JALNEDOR;
using JALNEDOR.Sound;

/// <summary>
/// Drives the fold panel and the reel diamond and light animations; the fold and unfold sounds both
/// use the same clip.
/// </summary>
public class Slot3_UIManager : MonoBehaviour
{
    [SerializeField] GameObject unFolderObj;
    public Animator[] reelLight;
    public Animator[] reelDia;
    [SerializeField] private SFXAudioClipInfo foldSfx;

    #region Method

    public void Fold()
    {
        unFolderObj.SetActive(false);
        SoundManager.Instance.PlayFX(foldSfx.id, foldSfx.audioClip);
    }

    public void UnFold()
    {
        unFolderObj.SetActive(true);
        SoundManager.Instance.PlayFX(foldSfx.id, foldSfx.audioClip);
    }

    /// <summary>
    /// Only the first two diamond animators are used, so the array needs at least two entries.
    /// </summary>
    public void ReelDiaIdleAni()
    {
        for (int dia = 0; dia < 2; dia++)
        {
            reelDia[dia].StopPlayback();
            reelDia[dia].Play("03_ReelDiaIdle");
        }
    }

    public void ReelDiaDefaultAni()
    {
        for (int dia = 0; dia < 2; dia++)
        {
            reelDia[dia].StopPlayback();
            reelDia[dia].Play("03_ReelDiaDefault");
        }
    }

    public void ReelDiaSpinAni()
    {
        for (int dia = 0; dia < 2; dia++)
        {
            reelDia[dia].StopPlayback();
            reelDia[dia].Play("03_ReelDiaSpin");
        }
    }

    public void ReelDiaWinAni()
    {
        for (int dia = 0; dia < 2; dia++)
        {
            reelDia[dia].StopPlayback();
            reelDia[dia].Play("03_ReelDiaWin");
        }
    }

    /// <summary>
    /// Only the first three light animators are used, so the array needs at least three entries.
    /// </summary>
    public void ReelLightIdleAni()
    {
        for (int lightIndex = 0; lightIndex < 3; lightIndex++)
        {
            reelLight[lightIndex].StopPlayback();
            reelLight[lightIndex].Play("03_ReelLight_Idle");
        }
    }

    public void ReelLightSpinAni()
    {
        for (int lightIndex = 0; lightIndex < 3; lightIndex++)
        {
            reelLight[lightIndex].StopPlayback();
            reelLight[lightIndex].Play("03_ReelLight_Spin");
        }
    }

    public void ReelLightWinAni()
    {
        for (int lightIndex = 0; lightIndex < 3; lightIndex++)
        {
            reelLight[lightIndex].StopPlayback();
            reelLight[lightIndex].Play("03_ReelLight_Win");
        }
    }

    #endregion
}
