/*
 * Abstract base that, in Awake, subscribes the subclass's OnChangeSymbolState to the OnChageState
 * event of the Symbol on the same object, and unsubscribes in OnDestroy.
 */
namespace Caltador.Slot
{
	using JALNEDOR.Slot;
	using UnityEngine;

    [RequireComponent(typeof(Symbol))]
    public abstract class SymbolTrigger : MonoBehaviour
	{
	    protected Symbol m_Symbol;

	    protected abstract void OnChangeSymbolState(SymbolParam param);

        protected virtual void Awake()
	    {
	        m_Symbol = GetComponent<Symbol>();
	        m_Symbol.OnChageState += OnChangeSymbolState;
	    }

	    protected virtual void OnDestroy()
	    {
	        m_Symbol.OnChageState -= OnChangeSymbolState;
	    }
	}
}
