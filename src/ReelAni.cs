using UnityEngine;

/// <summary>
///릴 wave애니용 스크립트
/// </summary>
public class ReelAni : MonoBehaviour
{

    public GameObject[] reelSprite;

    /// <summary>
    /// n번째 릴 wave애니 시작
    /// </summary>
    /// <param name="n">릴 번호</param>
    public void WaveAni(int n)
    {
        // Resetting the local position before enabling makes each wave start from the reel's
        // origin, even if a previous run left the sprite displaced. The index n must be within
        // reelSprite.
        reelSprite[n].transform.localPosition = new Vector3(0, 0, 0);
        reelSprite[n].gameObject.SetActive(true);
    }

    /// <summary>
    /// n번째 릴 wave애니 비활성화
    /// </summary>
    /// <param name="n"> 릴 번호</param>
    public void StopWaveAni(int n)
    {
        // Only hides the sprite; the position is reset on the next WaveAni call, not here.
        reelSprite[n].gameObject.SetActive(false);
    }
}
