/*
 * Drives a bonus panel for a slot game that shows dragon eggs, four dragons, gauge lights and
 * effect objects in either normal or free-spin mode. Init calls Release to reset state, slides the
 * body up from y -600 over two seconds, and after three seconds plays the egg-fall animation.
 * SetMode picks which eggs, gauges and statue sprites are shown. FillGauge lights gauge images and
 * blinks the eggs with a random colour. The DragonHatching coroutines hatch an egg and a dragon
 * and fire its breath, and DragonEffectAndDisable clears that dragon again. The shared flag
 * m_IsFreeSpin decides whether egg 0 or eggs 1 and 2, and which gauge array, each step touches.
 */
using JALNEDOR;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot20
{
    /// <summary>
    /// Pairs a statue Image with its sprites. SetMode shows bornSprite[0] in normal mode and
    /// bornSprite[1] in free spins, so every array needs at least two entries.
    /// </summary>
    [System.Serializable]
    public class Statue_Skeleton
    {
        public Image born;
        public Sprite[] bornSprite;
    }

    public class Slot20_BonusHUD : MonoBehaviour
    {
        [SerializeField] GameObject m_Body;
        /// <summary>
        /// Dragons are indexed by dragonIndex - 1, and the debug keys in Update loop over four, so
        /// four entries are expected.
        /// </summary>
        [SerializeField] Slot20_Dragon[] m_Dragon;
        /// <summary>
        /// Egg 0 is used in normal mode and eggs 1 and 2 in free spins.
        /// </summary>
        [SerializeField] Slot20_DragonEgg[] m_DragonEgg;
        [SerializeField] Slot20 mSlot;

        /// <summary>
        /// Indexed by dragonIndex - 1 like m_Dragon. FillGauge also indexes auraFx with a random 0
        /// to 3, so it needs at least four entries.
        /// </summary>
        [SerializeField] GameObject[] hatchFx;
        [SerializeField] GameObject[] auraFx;

        [SerializeField] GameObject m_GaugeUI;
        [SerializeField] GameObject m_GaugeUIFree;
        /// <summary>
        /// m_Gauges is used in normal mode and m_GaugesFree in free spins. FillGauge lights them
        /// from index 0 upward.
        /// </summary>
        [SerializeField] Image[] m_Gauges;
        [SerializeField] Image[] m_GaugesFree;
        [SerializeField] Animator eggAni;
        [SerializeField] Statue_Skeleton[] statueSkeleton;

        [SerializeField] SFXAudioClipInfo[] eggFallSfx;
        [SerializeField] SFXAudioClipInfo symbolLightSfx;
        [SerializeField] SFXAudioClipInfo eggHatchSfx;

        public Animator bodyAni;
        public GameObject enteranceFx;
        /// <summary>
        /// m_FillCount holds the clamped lit count. The per-mode counts are copied into it by
        /// SetMode, and Release zeroes the one for the current mode.
        /// </summary>
        int m_FillCount;
        int m_NormalFillCount;
        int m_FreeFillCount;
        bool m_IsFreeSpin;
        Color effectColor;

        [SerializeField] AnimationCurve m_MoveCurve;

        bool m_IsHatching;
        public Vector2[] symbolPosArray;
        public Transform GuidLineParent;
        /// <summary>
        /// Awake fills this list with the first 15 children of GuidLineParent, and breath paths
        /// pick entries by board position. LightpathguidLineList is not filled by this class, yet
        /// case 4 of the two-argument DragonHatching indexes it.
        /// </summary>
        public List<PathGuidLine> pathguidLineList = new List<PathGuidLine>();
        public List<PathGuidLine> LightpathguidLineList = new List<PathGuidLine>();

        /// <summary>
        /// Stays true until the first EggFallAni. While it is true, Release only reseals eggs and
        /// does not replay the fall animation.
        /// </summary>
        bool bIntro = true;
        /// <summary>
        /// Hides the body until Init and caches the guide lines. GuidLineParent must have at least
        /// 15 children, or GetChild throws.
        /// </summary>
        void Awake()
        {
            m_Body.SetActive(false);
            for (int i = 0; i < 15; ++i)
            {
                pathguidLineList.Add(GuidLineParent.GetChild(i).GetComponent<PathGuidLine>());
            }
        }
        
        public void Init()
        {
            // Resets dragons, gauges and eggs before the body becomes visible, so nothing from a
            // previous round shows during the slide.
            Release();
            
            // set position down
            m_Body.transform.localPosition = new Vector3(0f,-600f,0f);
            m_Body.SetActive(true);
            // The tween takes 2 s and the Invoke below fires after 3 s, so the egg falls once the
            // body is in place. Invoke looks the method up by its name string, so renaming
            // EggFallAni makes this call fail silently.
            m_Body.transform.DOLocalMoveY(0f, 2f).SetEase(m_MoveCurve);
            
            Invoke("EggFallAni",3f);
        }

        /// <summary>
        /// Slides the body down to -600 over 2 s with the same curve. FreeEndAfterNormalAni brings
        /// it back to 0 without reactivating it.
        /// </summary>
        public void FreeEndAni()
        {
            m_Body.SetActive(true);
            m_Body.transform.DOLocalMoveY(-600f, 2f).SetEase(m_MoveCurve);
        }

        public void FreeEndAfterNormalAni()
        {
            m_Body.transform.DOLocalMoveY(0f, 2f).SetEase(m_MoveCurve);
        }
        
        public void EggFallAni()
        {
            // Clearing the flag here lets later Release calls replay this animation once an egg
            // has hatched.
            bIntro = false;
            if (!m_IsFreeSpin)
            {
                eggAni.gameObject.SetActive(true);
                // StopPlayback followed by Play restarts the reset state, so the fall plays again
                // even if the animator was already in it.
                eggAni.StopPlayback();
                eggAni.Play("Slot20_DragonEgg_Reset_Reqular");
                
                // play egg hit
                GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(eggFallSfx[0].id, eggFallSfx[0].audioClip, 0.6f, 1, 0.3f, 0f, 0f, false, 0.3f);
            }
            else
            {
                // Both free-spin eggs are resealed before their fall animation. Free spins play
                // both egg-fall clips, while normal mode plays only the first.
                m_DragonEgg[1].Seal();
                m_DragonEgg[2].Seal();
                eggAni.gameObject.SetActive(true);
                eggAni.StopPlayback();
                eggAni.Play("Slot20_DragonEgg_Reset_FreeSpin");
                
                GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(eggFallSfx[0].id, eggFallSfx[0].audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
                GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(eggFallSfx[1].id, eggFallSfx[1].audioClip, 1f, 1, 0.3f, 0f, 0f, false, 0.3f);
            }
        }

        /// <summary>
        /// Keys Q, W, E and R start the one-argument DragonHatching for dragons 1 to 4. F disables
        /// any active dragon and reseals egg 0. These checks run every frame.
        /// </summary>
        public void Update()
        {
            if (Input.GetKeyDown(KeyCode.Q)) StartCoroutine(DragonHatching(1));
            else if (Input.GetKeyDown(KeyCode.W)) StartCoroutine(DragonHatching(2));
            else if (Input.GetKeyDown(KeyCode.E)) StartCoroutine(DragonHatching(3));
            else if (Input.GetKeyDown(KeyCode.R)) StartCoroutine(DragonHatching(4));
            else if (Input.GetKeyDown(KeyCode.F)) { for (int j = 0; j < 4; ++j) { if (m_Dragon[j].isActiveAndEnabled) m_Dragon[j].Disable(); } m_DragonEgg[0].Seal(); }
        }

        /// <summary>
        /// Every gauge is turned off first, and none are relit here, so the lights stay dark until
        /// the next FillGauge even though m_FillCount is restored.
        /// </summary>
        public void SetMode(bool isFreeSpin)
        {
            DisableAllGauge();

            if (!isFreeSpin)
            {
                m_DragonEgg[0].Seal();
                m_DragonEgg[1].gameObject.SetActive(false);
                m_DragonEgg[2].gameObject.SetActive(false);
                
                m_GaugeUI.gameObject.SetActive(true);
                m_GaugeUIFree.gameObject.SetActive(false);
                
                m_IsFreeSpin = false;
                // Restores the saved count for this mode. Release sets it to 0.
                m_FillCount = m_NormalFillCount;
                
                for(int i = 0; i < statueSkeleton.Length; i++)
                {
                    statueSkeleton[i].born.sprite = statueSkeleton[i].bornSprite[0];
                    statueSkeleton[i].born.SetNativeSize();

                }
            }
            else
            {
                m_DragonEgg[0].gameObject.SetActive(false);
                
                m_GaugeUI.gameObject.SetActive(false);
                m_GaugeUIFree.gameObject.SetActive(true);
                
                m_IsFreeSpin = true;
                m_FillCount = m_FreeFillCount;
                
                for(int i = 0; i < statueSkeleton.Length; i++)
                {
                    statueSkeleton[i].born.sprite = statueSkeleton[i].bornSprite[1];
                    statueSkeleton[i].born.SetNativeSize();
                }
            }
        }

        /// <summary>
        /// Clamps the count to the gauge array, so fillCount 7 with 5 gauges lights gauges 0 to 4.
        /// A count of zero or less lights nothing. Only gauges that were inactive play a sound, so
        /// calling again with the same count is silent. In free spins the sound index is shifted by
        /// one, so gauge 0 uses sound 1.
        /// </summary>
        public void FillGauge(int fillCount)
        {
            Image[] gauges = m_IsFreeSpin ? m_GaugesFree : m_Gauges;
            
            m_FillCount = fillCount;
            if (m_FillCount > gauges.Length) m_FillCount = gauges.Length;

            for (int i = 0; i < m_FillCount; ++i)
            {
                if (!gauges[i].gameObject.activeInHierarchy)
                {
                    gauges[i].gameObject.SetActive(true);
                   
                    Slot20_StereoSoundFXPlayer.Instance.PlayAlterLightSFX(m_IsFreeSpin ? i + 1 : i, -0.3f);
                }
            }
            
            // Every aura is switched off first. In normal mode the randomly chosen aura is
            // switched off too, so only free spins leave one aura showing.
            for (int i = 0; i < auraFx.Length; ++i)
                auraFx[i].gameObject.SetActive(false);
            int rnd = SetRandomValue();
            // The same random value picks both the blink colour and the aura index. For example,
            // rnd 2 blinks with the third colour and lights auraFx[2] in free spins.
            effectColor = GetRandomColor(rnd);
            if (!m_IsFreeSpin)
            {
                m_DragonEgg[0].BlinkEffect(effectColor);
                auraFx[rnd].gameObject.SetActive(false);
            }
            else
            {
                m_DragonEgg[1].BlinkEffect(effectColor);
                m_DragonEgg[2].BlinkEffect(effectColor);
                auraFx[rnd].gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// The integer overload of Random.Range excludes its maximum, so this returns 0, 1, 2 or 3.
        /// </summary>
        public int SetRandomValue()
        {
            // 드래곤 랜덤 발동
            int rnd = UnityEngine.Random.Range(0, 4);
            return rnd;
        }

        /// <summary>
        /// Maps 0 to 3 onto fixed HTML colour strings. Any other value returns white. When parsing
        /// succeeds, it also writes the result into the effectColor field.
        /// </summary>
        public Color GetRandomColor(int rnd)
        {
            Color effectColorValue = Color.white;
            switch (rnd)
            {
                case 0:
                    if (ColorUtility.TryParseHtmlString("#FF0B0BFF", out effectColorValue))
                        effectColor = effectColorValue;
                    break;
                case 1:
                    if (ColorUtility.TryParseHtmlString("#6DBFFFFF", out effectColorValue))
                        effectColor = effectColorValue;

                    break;
                case 2:
                    if (ColorUtility.TryParseHtmlString("#6DFF40FF", out effectColorValue))
                        effectColor = effectColorValue;

                    break;
                case 3:
                    if (ColorUtility.TryParseHtmlString("#FFB931FF", out effectColorValue))
                        effectColor = effectColorValue;

                    break;
                default:
                    break;
            }
            return effectColorValue;
        }

        public IEnumerator DragonHatching(int dragonIndex)
        {
            if (dragonIndex > 0)
            {
                hatchFx[dragonIndex - 1].SetActive(true);
                // The aura is switched off and then on, so it is re-enabled even when it was
                // already active.
                auraFx[dragonIndex - 1].SetActive(false);
                auraFx[dragonIndex - 1].SetActive(true);
            }
            yield return new WaitForSeconds(0.7f);
            if (dragonIndex > 0)
            {
                if (!m_IsFreeSpin)
                {
                    m_DragonEgg[0].Hatch();
                }
                else
                {
                    // In free spins, each call hatches the first unhatched egg of 1 and 2. A third
                    // call hatches no egg but still hatches the dragon.
                    for (int i = 1; i <= 2; ++i)
                    {
                        if (!m_DragonEgg[i].isHatched)
                        {
                            m_DragonEgg[i].Hatch();
                            break;
                        }
                    }
                }

                m_Dragon[dragonIndex - 1].Hatch();
                yield return new WaitForSeconds(3.2f);
                switch (dragonIndex)
                {
                    case 1:
                        m_Dragon[dragonIndex - 1].ShootFireBreath(pathguidLineList[0]);
                        break;
                    case 2:
                        break;
                    case 3:
                        break;
                    case 4:
                        break;
                }

                yield return new WaitForSeconds(1.5f);
            }
        }

        /// <summary>
        /// Drives a real bonus from position indices in pos. The timing is 0.7 s for the hatch
        /// effect, then egg and dragon hatch, then 2 s before the breath, then 1.5 s after it.
        /// </summary>
        public IEnumerator DragonHatching(int dragonIndex ,List<int> pos)
        {
            if (dragonIndex > 0)
            {
                hatchFx[dragonIndex - 1].SetActive(true);
                auraFx[dragonIndex - 1].SetActive(false);
                auraFx[dragonIndex - 1].SetActive(true);
                
                GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(eggHatchSfx.id, eggHatchSfx.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
            }
            yield return new WaitForSeconds(0.7f);
            if (dragonIndex > 0)
            {
                if (!m_IsFreeSpin)
                {
                    m_DragonEgg[0].Hatch();
                }
                else
                {
                    for (int i = 1; i <= 2; ++i)
                    {
                        if (!m_DragonEgg[i].isHatched)
                        {
                            m_DragonEgg[i].Hatch();
                            break;
                        }
                    }
                }

                m_Dragon[dragonIndex - 1].Hatch();
                yield return new WaitForSeconds(2f);
                switch (dragonIndex)
                {
                    case 1:
                        // Dragon 1 first shows the hit symbols on the slot. It waits 2 s more only
                        // when CheckHitSymbols reports hits, then breathes without a guide line.
                        mSlot.ShowHitSymbols();
                        if (mSlot.CheckHitSymbols())
                            yield return new WaitForSeconds(2f);
                        m_Dragon[dragonIndex - 1].ShootFireBreath();
                        break;
                    case 2:
                        // Dragon 2 follows the guide line at pos[1], so pos needs at least two
                        // entries.
                        m_Dragon[dragonIndex - 1].ShootWaterBreath(pathguidLineList[pos[1]]);
                        break;
                    case 3:
                        PathGuidLine[]  guidLineArray= new PathGuidLine[pos.Count];
                        for (int i = 0; i < guidLineArray.Length; ++i)
                        {
                            guidLineArray[i] = pathguidLineList[pos[i]];
                        }
                        m_Dragon[dragonIndex - 1].ShootWoodBreath( guidLineArray, pos);
                        break;
                    case 4:
                        // Dragon 4 removes pos[0] / 3 from the position. For example, pos[0] = 7
                        // gives index 2 and lightPos 5, and pos[0] = 14 gives lightPos 10, so
                        // LightpathguidLineList needs entries up to that value.
                        int index = pos[0]/3;
                        int lightPos = pos[0] - index;
                        m_Dragon[dragonIndex - 1].ShootLightBreath(LightpathguidLineList[lightPos]);
                        break;
                }

                yield return new WaitForSeconds(1.5f);
            }
            
        }

        /// <summary>
        /// Takes the same 1-based index as DragonHatching. The dragon moves out, is disabled 0.1 s
        /// later, and its hatch and aura effects are hidden 1 s after that.
        /// </summary>
        public IEnumerator DragonEffectAndDisable(int dragonIndex)
        {
            m_Dragon[dragonIndex - 1].MoveOut();
            yield return new WaitForSeconds(0.1f);
            m_Dragon[dragonIndex - 1].Disable();
            yield return new WaitForSeconds(1f);
            hatchFx[dragonIndex - 1].SetActive(false);
            auraFx[dragonIndex - 1].SetActive(false);
        }

        /// <summary>
        /// Disables each hatched dragon, clears the gauges, hides the other mode's eggs and reseals
        /// the current ones. After the intro, if the first egg of the mode has hatched, it also
        /// replays the fall animation. In free spins only egg 1 is checked, because DragonHatching
        /// hatches egg 1 before egg 2.
        /// </summary>
        public void Release()
        {
            foreach (var d in m_Dragon)
            {
                if (d.isHatched)
                    d.Disable();
            }
            DisableAllGauge();
            if (!m_IsFreeSpin)
            {
                m_DragonEgg[1].gameObject.SetActive(false);
                m_DragonEgg[2].gameObject.SetActive(false);
                if (!bIntro && m_DragonEgg[0].isHatched)
                {
                    m_DragonEgg[0].Seal();
                    EggFallAni();
                }
                else
                {
                    m_DragonEgg[0].Seal();
                }
                // Only the saved count of the current mode is reset. The other mode keeps its
                // value for SetMode.
                m_NormalFillCount = 0;
            }
            else
            {
                m_DragonEgg[0].gameObject.SetActive(false);
                if (!bIntro && m_DragonEgg[1].isHatched)
                {
                    m_DragonEgg[1].Seal();
                    m_DragonEgg[2].Seal();
                    EggFallAni();
                }
                else
                {
                    m_DragonEgg[1].Seal();
                    m_DragonEgg[2].Seal();
                }
                m_FreeFillCount = 0;
            }
            m_FillCount = 0;
            m_IsHatching = false;
        }

        private void DisableAllGauge()
        {
            foreach (var g in m_Gauges)
                g.gameObject.SetActive(false);
            foreach (var g2 in m_GaugesFree)
                g2.gameObject.SetActive(false);
        }

        /// <summary>
        /// Plays the symbol-light clip through the shared sound manager with the same settings used
        /// for the free-spin egg fall.
        /// </summary>
        public void PlaySymbolLightSfx()
        {
            GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(symbolLightSfx.id, symbolLightSfx.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
        }

    }
}
