/*
 * Paged paytable popup built on a scroll view controller. On its first Start it removes every
 * Image under the grid. It then fills the grid with clones of the BG pages, adding an extra copy
 * of the last page before them and of the first page after them. Init shows the body and refreshes
 * the scroller, and the left and right buttons move one page unless an animation is running.
 */
using JALNEDOR.Popup;
using Caltador.Lobby;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Popup {
public class PayTable : JALNEDOR.Popup.Popup {
    
    [SerializeField] protected GameObject mainBody;
    [SerializeField] protected PayTableScrollViewController scrollViewController;
    public GameObject[] BG;

    protected bool m_Spawn;

    /// <summary>
    /// BG entries act as templates: they are hidden here, and only their active clones live in the
    /// grid.
    /// </summary>
    protected virtual void Awake()
    {
        m_Spawn = false;
        foreach (var b in BG)
        {
            b.SetActive(false);
        }
    }

    protected virtual void Start()
    {
        if (!m_Spawn)
        {
            m_Spawn = true;
            
            var debugs = scrollViewController.grid.GetComponentsInChildren<Image>();
            if (debugs.Length > 0)
            {
                foreach (var image in debugs)
                {
                    Destroy(image.gameObject);
                }
            }

            // Example: BG = [A, B, C] gives the grid children C, A, B, C, A. BG needs at least one
            // entry, or the BG.Length - 1 index throws.
            var lastBg = Instantiate(BG[BG.Length - 1], scrollViewController.grid.transform);
            lastBg.gameObject.SetActive(true);
            foreach (var bg in BG)
            {
                var obj = Instantiate(bg, scrollViewController.grid.transform);
                obj.gameObject.SetActive(true);
            }

            var firstBg = Instantiate(BG[0], scrollViewController.grid.transform);
            firstBg.gameObject.SetActive(true);
        }
    }
    
    public override void Init() {
        mainBody.SetActive(true);
        scrollViewController.Refresh();
    }
    
    public virtual void OnClickLeftPage() {
        OnClickSFX();
        // The click sound plays even when the move is ignored because an animation is running.
        if (scrollViewController.isAnimating) return;
        scrollViewController.Move(-1);
    }
    
    public virtual void OnClickRightPage() {

        OnClickSFX();
        
        if (scrollViewController.isAnimating) return;
        
        scrollViewController.Move(1);
    }

    public virtual void OnClickBackToGame() {

        OnClickSFX();
        mainBody.SetActive(false);
        base.Close();
    }

    protected virtual void OnClickSFX() {
        if (CaltadorLobbySound.Instance != null) {
            CaltadorLobbySound.Instance.PlayButtonInfoSFX(0.5f);
        }
    }
}}
