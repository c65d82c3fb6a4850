/*
 * Binds the third slot's UI to its machine: it registers the popups, feeds the top display and
 * plays the reel light and diamond animations. Setup happens once, when the machine's enter
 * message arrives, and its subscriptions last as long as this game object. Fold and UnFold toggle
 * a panel with one shared sound, and each animation method restarts a fixed number of animators on
 * a named state.
 */
using System.Linq;
using UnityEngine;
using JALNEDOR;
using JALNEDOR.Sound;
using JALNEDOR.Popup;
using JALNEDOR.Slot;
using Caltador.Slot;
using Caltador.Slot.Slot3;
using UniRx;
using UniRx.Triggers;

public class Slot3_UIManager : MonoBehaviour
{
    [SerializeField] GameObject unFolderObj;
    public Animator[] reelLight;
    public Animator[] reelDia;
    [SerializeField] private SFXAudioClipInfo foldSfx;

    const string POPUP_FREESPIN = "Slot3_FreeSpinPopup";
    const string POPUP_PAYTABLE = "Slot3_PayTable";
    const float FREESPIN_POPUP_AUTOCLOSE_TIME = 3.5f;

    #region Method

    // The slot has no machine class: the enter broadcast joins the LCD, the free-spin popup and the pay table to the
    // machine. The LCD shows the progressives ("progs", reversed as Slot4's); a result that starts free spins or adds
    // more opens the popup with the spins given; the bottom bar's pay-table click reaches the machine's object.
    void OnSlotMachineEnter()
    {
        SlotMachine slot = GetComponent<SlotMachine>();
        BaseSlotModel model = slot.model;
        Slot3_TopLcdInfo lcd = GetComponentInChildren<Slot3_TopLcdInfo>();
        PopupManager.Instance.AddPopupCache<Slot3_FreeSpinPopup>(POPUP_FREESPIN, PopupOptions.New(model.assetBundleName, fileName: POPUP_FREESPIN));
        PopupManager.Instance.AddPopupCache<Slot3_PayTable>(POPUP_PAYTABLE, PopupOptions.New(model.assetBundleName, fileName: POPUP_PAYTABLE));
        // Takes the first five amounts, reverses them and formats each with separators, so the
        // display's index 0, shown for number 5, gets the fifth amount. Lists shorter than five
        // are ignored.
        model.progs.Where(progs => progs != null && progs.Count >= 5).Subscribe(progs => lcd.ChangeEarnCoinArray(progs.Take(5).Reverse().Select(prog => prog.ToString("n0")).ToArray())).AddTo(gameObject);
        // Baseline for working out how many spins a retrigger adds; it is refreshed each time the
        // popup opens.
        int freeSpins = model.freeSpins.Value;
        // Reads the state every frame but passes it on only when it changes, so the popup opens
        // once per entry into the result state.
        this.UpdateAsObservable().Select(_ => slot.GetCurrentState()).DistinctUntilChanged()
            .Where(state => state == SlotState.ResultState && (model.isFreeSpinStart.Value || model.isExtraFreeSpinStart.Value))
            .Subscribe(_ =>
            {
                bool retrigger = !model.isFreeSpinStart.Value;
                // Example: with a baseline of 10 and a count of 15 on a retrigger, 5 is shown; a
                // fresh start shows the whole count.
                ulong given = (ulong)(model.freeSpins.Value - (retrigger ? freeSpins : 0));
                freeSpins = model.freeSpins.Value;
                PopupManager.Instance.OpenCachedPopup<Slot3_FreeSpinPopup>(POPUP_FREESPIN, popup => popup.Init(given, retrigger ? FreePopupType.RETRIGGER : FreePopupType.INTRO, FREESPIN_POPUP_AUTOCLOSE_TIME, retrigger));
            }).AddTo(gameObject);
    }

    void OnClickPayTable()
    {
        // Relies on the cache entry registered in OnSlotMachineEnter.
        PopupManager.Instance.OpenCachedPopup<Slot3_PayTable>(POPUP_PAYTABLE, popup => popup.Init());
    }

    public void Fold()
    {
        // Fold and UnFold differ only in the panel state; both play the same sound.
        unFolderObj.SetActive(false);
        SoundManager.Instance.PlayFX(foldSfx.id, foldSfx.audioClip);
    }

    public void UnFold()
    {
        unFolderObj.SetActive(true);
        SoundManager.Instance.PlayFX(foldSfx.id, foldSfx.audioClip);
    }

    public void ReelDiaIdleAni()
    {
        // Only the first two diamond animators are driven, so the array needs at least two.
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

    public void ReelLightIdleAni()
    {
        // Only the first three lights are driven, so the array needs at least three.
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
