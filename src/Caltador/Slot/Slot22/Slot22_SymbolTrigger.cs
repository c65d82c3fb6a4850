/*
 * Slides a symbol left when it enters either of two custom states, then sets it sticky. ETC_1
 * moves 1.52 units over 0.833 seconds and passes 1 to SetState, while ETC_2 moves 0.5 over 0.27
 * seconds and passes 2. Each shift is measured from where the symbol sits when the state arrives.
 */
using JALNEDOR.Slot;
using DG.Tweening;
using UnityEngine;

namespace Caltador.Slot.Slot22
{
    public class Slot22_SymbolTrigger : SymbolTrigger
    {
        [SerializeField] private AnimationCurve m_moveCurve;
        protected override void OnChangeSymbolState(SymbolParam param)
        {
            if (param.state == SymbolState.ETC_1)
            {
                transform.DOLocalMoveX(transform.localPosition.x - 1.52f, 0.833f).SetEase(m_moveCurve).OnComplete(() =>
                {
                    m_Symbol.SetState(SymbolState.STICKY, 1);
                });
            }

            if (param.state == SymbolState.ETC_2)
            {
                transform.DOLocalMoveX(transform.localPosition.x - 0.5f, 0.27f).SetEase(m_moveCurve).OnComplete(() =>
                {
                    m_Symbol.SetState(SymbolState.STICKY, 2);
                });
            }
        }
    }
}
