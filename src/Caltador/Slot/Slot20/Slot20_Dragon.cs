/*
 * Drives this slot's dragon, a Spine skeleton that appears with Hatch, plays a breath attack and
 * is hidden again with Disable. Each Shoot method plays "blaze" with "idle" queued after it,
 * clears bIdle and starts a breath coroutine. That coroutine waits 1 s in total and restarts the
 * breathGozo animator. It then moves one or more Slot20_Breath objects to a fixed point or along
 * path points, and finally sets mSlot.m_Breath to true. bIdle is shared with the PlayFlySfx
 * coroutine started by Hatch: while it reads true the wing sounds alternate, and the first time it
 * reads false the sound switches to the breath clip.
 */
using JALNEDOR;
using JALNEDOR.Sound;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Caltador.Slot.Slot20
{
    public class Slot20_Dragon : MonoBehaviour
    {
        /// <summary>
        /// Local-space units per second for every breath movement; at 1200 a 600-unit leg takes
        /// about 0.5 s.
        /// </summary>
        [SerializeField]
        float breathSpeed = 1200f;
        /// <summary>
        /// True from Hatch until Disable.
        /// </summary>
        public bool isHatched = false;
        [SerializeField]
        GameObject m_EffectFx;
        [SerializeField]
        SkeletonAnimation m_skeleton;
        #region Sound
        [SerializeField]
        AudioSource dragonAudioSource;
        [SerializeField]
        AudioClip[] wingSfx;
        [SerializeField]
        float fWingDelay;
        [SerializeField]
        AudioClip breathSfx;
        #endregion
        [SerializeField]
        Slot20_Breath[] breathObj;
        [SerializeField]
        Animator breathGozo;
        [SerializeField]
        GameObject disappearEffect;
        [SerializeField]
        Slot20 mSlot;
        /// <summary>
        /// Read only by PlayFlySfx's first loop. Shoot methods clear it, and the fire, water and
        /// light breaths set it back after about 1 s; wood breath leaves it false. With fire, water
        /// or light, that loop exits only if it checks the flag inside that window, so fWingDelay
        /// must stay below that time.
        /// </summary>
        bool bIdle = true;
        private void Awake()
        {
            // Takes the SkeletonAnimation from this GameObject, replacing any value set in the
            // Inspector.
            m_skeleton = GetComponent<SkeletonAnimation>();
        }

        /// <summary>
        /// Places the dragon at the same start position Disable restores, plays "start2" once and
        /// then loops "idle". bIdle is set before the wing-sound coroutine starts, so that
        /// coroutine begins in its wing loop.
        /// </summary>
        public void Hatch()
        {
            bIdle = true;
            disappearEffect.SetActive(false);
            transform.localPosition = new Vector3(10f, 20f, -1f);
            isHatched = true;
            // Activation comes before StartCoroutine because Unity cannot start a coroutine on an
            // inactive GameObject.
            gameObject.SetActive(true);
            m_skeleton.state.SetAnimation(0, "start2", false);
            m_skeleton.state.AddAnimation(0, "idle", true, 0f);
            StartCoroutine(PlayFlySfx());
        }
        /// <summary>
        /// Sends the breath to a fixed point instead of along guide-line points.
        /// </summary>
        public void ShootFireBreath()
        {            
            m_skeleton.state.SetAnimation(0, "blaze", false);
            m_skeleton.state.AddAnimation(0, "idle", true, 0f);
            bIdle = false;
            StartCoroutine(FireBreath());
        }
        public void ShootFireBreath(PathGuidLine path)
        {
            m_skeleton.state.SetAnimation(0, "blaze", false);
            m_skeleton.state.AddAnimation(0, "idle", true, 0f);
            bIdle = false;
            StartCoroutine(FireBreath());
        }


        public void ShootWaterBreath(PathGuidLine guidLine)
        {            
            m_skeleton.state.SetAnimation(0, "blaze", false);
            m_skeleton.state.AddAnimation(0, "idle", true, 0f);
            bIdle = false;
            StartCoroutine(WaterBreath(guidLine));
        }
        public void ShootLightBreath(PathGuidLine guidLine)
        {
            m_skeleton.state.SetAnimation(0, "blaze", false);
            m_skeleton.state.AddAnimation(0, "idle", true, 0f);
            bIdle = false;
            StartCoroutine(LightBreath(guidLine));
        }

        /// <summary>
        /// Launches one breath per guidLine entry at the same time. changeSymbols[i] is the cell
        /// index hit by breath i, so it needs at least guidLine.Length entries, and guidLine may
        /// hold at most five paths.
        /// </summary>
        public void ShootWoodBreath(PathGuidLine[] guidLine, List<int> changeSymbols)
        {            
            m_skeleton.state.SetAnimation(0, "blaze", false);
            m_skeleton.state.AddAnimation(0, "idle", true, 0f);
            bIdle = false;
            StartCoroutine(WoodBreath(guidLine, changeSymbols));
        }

        /// <summary>
        /// Only turns on the disappear effect; the dragon itself stays visible until Disable.
        /// </summary>
        public void MoveOut()
        {
            disappearEffect.SetActive(true);
        }

        /// <summary>
        /// Resets the skeleton to its setup pose and reinitialises it so the next Hatch starts
        /// clean. Deactivating the object also stops its coroutines, including the endless
        /// PlayFlySfx.
        /// </summary>
        public void Disable()
        {
            isHatched = false;
            m_skeleton.state.ClearTrack(0);
            m_skeleton.ClearState();
            m_skeleton.skeleton.SetSlotsToSetupPose();
            m_skeleton.Initialize(true);
            gameObject.SetActive(false);
            transform.localPosition = new Vector3(10f, 20f, -1f);
        }
        /// <summary>
        /// Waits 3.2 s in total, then moves breath 0 along path and raises m_Breath. It calls
        /// neither ShowBreath nor DisableBreath and plays no breath sounds.
        /// </summary>
        IEnumerator FireBreath2(PathGuidLine path)
        {
            breathObj[0].transform.localPosition = new Vector3(-320f, 160f);
            yield return new WaitForSeconds(2.5f);
            PlayBreathGozo();
            yield return new WaitForSeconds(0.7f);
            breathObj[0].gameObject.SetActive(true);
            yield return StartCoroutine(PathMoveCoroutine(path));
            mSlot.m_Breath = true;
            yield return new WaitForSeconds(0.5f);
            breathObj[0].gameObject.SetActive(false);
            breathGozo.gameObject.SetActive(false);
        }
        /// <summary>
        /// Breath 0 slides from (-290,185) to (80,-40). That leg is about 433 units, so at 1200
        /// units per second it lasts roughly 0.36 s. After it lands, m_Breath is raised,
        /// DisableBreath follows 0.3 s later, and the object is deactivated 0.7 s after that.
        /// </summary>
        IEnumerator FireBreath()
        {
            breathObj[0].transform.localPosition = new Vector3(-290f, 185f);
            yield return new WaitForSeconds(0.3f);
            PlayBreathGozo();
            yield return new WaitForSeconds(0.7f);
            breathObj[0].ShowBreath();
            breathObj[0].gameObject.SetActive(true);
            breathObj[0].PlayBreathEffectSFX();
            bIdle = true;
            // Assigning the Vector2 result sets z to 0, and the target reuses the current z, so
            // only x and y decide arrival. MoveTowards lands exactly on the target once it is
            // within one step, which lets this equality test end the loop.
            while(breathObj[0].transform.localPosition != new Vector3(80f, -40f, breathObj[0].transform.localPosition.z))
            {
                breathObj[0].transform.localPosition = Vector2.MoveTowards(breathObj[0].transform.localPosition, new Vector2(80f, -40f), Time.deltaTime * breathSpeed);
                yield return null;
            }
            breathObj[0].PlayBreathExplosionSfx();
            mSlot.m_Breath = true;
            yield return new WaitForSeconds(0.3f);
            breathObj[0].DisableBreath();            
            yield return new WaitForSeconds(0.7f);
            breathObj[0].gameObject.SetActive(false);
            breathGozo.gameObject.SetActive(false);
        }

        /// <summary>
        /// Same timing as FireBreath, but the breath follows guidLine's points.
        /// </summary>
        IEnumerator WaterBreath(PathGuidLine guidLine)
        {
            breathObj[0].transform.localPosition = new Vector3(-290f, 185f);
            yield return new WaitForSeconds(0.3f);
            PlayBreathGozo();
            yield return new WaitForSeconds(0.7f);
            breathObj[0].ShowBreath();
            breathObj[0].gameObject.SetActive(true);
            breathObj[0].PlayBreathEffectSFX();
            bIdle = true;
            yield return StartCoroutine(PathMoveCoroutine(guidLine));
            breathObj[0].PlayBreathExplosionSfx();
            mSlot.m_Breath = true;
            yield return new WaitForSeconds(0.3f);
            breathObj[0].DisableBreath();
            yield return new WaitForSeconds(0.7f);
            breathObj[0].gameObject.SetActive(false);
            breathGozo.gameObject.SetActive(false);
        }

        /// <summary>
        /// Unlike WaterBreath, m_Breath is raised as soon as the path ends, and the explosion sound
        /// and DisableBreath come 0.5 s later.
        /// </summary>
        IEnumerator LightBreath(PathGuidLine guidLine)
        {
            breathObj[0].transform.localPosition = new Vector3(-290f, 185f);
            yield return new WaitForSeconds(0.3f);
            PlayBreathGozo();
            yield return new WaitForSeconds(0.7f);
            breathObj[0].ShowBreath();
            breathObj[0].gameObject.SetActive(true);
            breathObj[0].PlayBreathEffectSFX();
            bIdle = true;
            yield return StartCoroutine(PathMoveCoroutine(guidLine));
            mSlot.m_Breath = true;
            yield return new WaitForSeconds(0.5f);
            breathObj[0].PlayBreathExplosionSfx();
            breathObj[0].DisableBreath();
            yield return new WaitForSeconds(0.7f);
            breathObj[0].gameObject.SetActive(false);
            breathGozo.gameObject.SetActive(false);
        }

        /// <summary>
        /// All five breath objects are moved back to the start point, but only the first
        /// guidLine.Length are shown, and only breath 0 plays the launch sound. The multi-path
        /// mover applies the symbol effects and changes itself, and m_Breath is raised 1.2 s after
        /// it returns.
        /// </summary>
        IEnumerator WoodBreath(PathGuidLine[] guidLine, List<int> changeSymbols)
        {
            for(int i = 0; i < 5; i++)
            {
                breathObj[i].transform.localPosition = new Vector3(-290f, 185f);
            }
            yield return new WaitForSeconds(0.3f);
            PlayBreathGozo();

            yield return new WaitForSeconds(0.7f);
            for(int i = 0; i < guidLine.Length; i++)
            {
                breathObj[i].gameObject.SetActive(true);
                breathObj[i].ShowBreath();
            }
            breathObj[0].PlayBreathEffectSFX();
            yield return StartCoroutine(PathMoveCoroutine(guidLine, changeSymbols));
            yield return new WaitForSeconds(1.2f);
            mSlot.m_Breath = true;
            for (int i = 0; i < guidLine.Length; i++)
            {
                breathObj[i].gameObject.SetActive(false);
            }
            breathGozo.gameObject.SetActive(false);
        }

        /// <summary>
        /// Alternates wingSfx[0] and wingSfx[1], one every fWingDelay seconds, while bIdle reads
        /// true; wingSfx needs at least two clips. Once it sees false, it plays breathSfx 0.3 s
        /// later and pauses 2 s. It then alternates wing sounds forever without checking bIdle
        /// again, until the object is deactivated.
        /// </summary>
        IEnumerator PlayFlySfx()
        {
            int currentFlyCount = 0;
            while (bIdle)
            {
                if (currentFlyCount % 2 == 0)
                {
                    dragonAudioSource.PlayOneShot(wingSfx[0]);
                }
                else
                {
                    dragonAudioSource.PlayOneShot(wingSfx[1]);
                }
                yield return new WaitForSeconds(fWingDelay);
                currentFlyCount++;

            }
            yield return new WaitForSeconds(0.3f);
            dragonAudioSource.PlayOneShot(breathSfx);
            yield return new WaitForSeconds(2f);
            currentFlyCount = 0;
            while (true)
            {
                if (currentFlyCount % 2 == 0)
                {
                    dragonAudioSource.PlayOneShot(wingSfx[0]);
                }
                else
                {
                    dragonAudioSource.PlayOneShot(wingSfx[1]);
                }
                yield return new WaitForSeconds(fWingDelay);
                currentFlyCount++;               
            }
        }
        /// <summary>
        /// Moves breath 0 through the first path.precision entries of vPathPosList in order, one
        /// MoveTowards step per frame. A point equal to the current position is passed without
        /// using a frame.
        /// </summary>
        IEnumerator PathMoveCoroutine(PathGuidLine path)
        {
            for(int i = 0; i < path.precision; i++)
            {
                while(path.vPathPosList[i] != breathObj[0].transform.localPosition)
                {
                    breathObj[0].transform.localPosition = Vector2.MoveTowards(breathObj[0].transform.localPosition, path.vPathPosList[i], Time.deltaTime * breathSpeed);
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Steps every breath once per frame in the same loop, so each one finishes on its own.
        /// Each breath walks exactly 100 points of its path, whatever its precision. At the 100th
        /// point it hides, plays its explosion and shows the wood effect on its cell. It then
        /// counts frame time and changes that cell once past 0.5 s. The coroutine returns when no
        /// breath is still moving or counting.
        /// </summary>
        IEnumerator PathMoveCoroutine(PathGuidLine[] path, List<int> changeSymbol)
        {            
            bool bMove = true;
            int[] currentPathCountArray = Enumerable.Repeat(0, path.Length).ToArray();
            // Fixed at five slots, so a sixth path would index past the end.
            float[] delayTimeArray = new float[5];
            while (bMove)
            {
                bMove = false;
                for (int i = 0; i < currentPathCountArray.Length; i++)
                {
                    if (currentPathCountArray[i] < 100)
                    {
                        bMove = true;
                        breathObj[i].transform.localPosition = Vector2.MoveTowards(breathObj[i].transform.localPosition, path[i].vPathPosList[currentPathCountArray[i]], Time.deltaTime * breathSpeed);
                        if (breathObj[i].transform.localPosition == path[i].vPathPosList[currentPathCountArray[i]])
                        {
                            currentPathCountArray[i]++;
                            if (currentPathCountArray[i] >= 100)
                            {
                                breathObj[i].DisableBreath();
                                breathObj[i].PlayBreathExplosionSfx();
                                ShowSymbolEffect(changeSymbol[i]);
                            }
                        }
                    }
                    else
                    {
                        if (delayTimeArray[i] < 0.5f)
                        {
                            bMove = true;
                            delayTimeArray[i] += Time.deltaTime;
                            // Runs once: on later frames the counter is above 0.5, and the branch
                            // containing this check is no longer entered.
                            if (delayTimeArray[i] > 0.5f)
                            {
                                ChangeSymbol(changeSymbol[i]);
                            }
                        }
                    }
                }
                yield return null;
            }
        }
        /// <summary>
        /// Cells are numbered reel by reel, three rows each: index 7 gives reel 2, row 1.
        /// DontRequireReceiver lets symbols that lack a ShowWoodEffect method ignore the message.
        /// </summary>
        void ShowSymbolEffect(int symbolIdx)
        {
            int reelIdx = symbolIdx / 3;
            int symbolIdx2 = symbolIdx % 3;
            mSlot.reelController.GetReel(reelIdx).GetSymbol(symbolIdx2, false).SendMessage("ShowWoodEffect", SendMessageOptions.DontRequireReceiver);
        }
        /// <summary>
        /// Uses the same reel-and-row split as ShowSymbolEffect and puts symbol id 256 in that
        /// cell.
        /// </summary>
        void ChangeSymbol(int symbolIdx)
        {
            int reelIdx = symbolIdx / 3;
            int symbolIdx2 = symbolIdx % 3;
            mSlot.reelController.GetReel(reelIdx).SetSymbol(symbolIdx2, 256);
        }
        /// <summary>
        /// Turning the object off and on and then calling Play restarts the "Slot20_BreathGozo"
        /// state even if an earlier breath left it showing. Each breath coroutine hides it again at
        /// its end.
        /// </summary>
        void PlayBreathGozo()
        {
            breathGozo.gameObject.SetActive(false);
            breathGozo.gameObject.SetActive(true);
            breathGozo.StopPlayback();
            breathGozo.Play("Slot20_BreathGozo");
        }
    }
}
