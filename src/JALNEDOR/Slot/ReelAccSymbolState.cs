/*
 * Marks matching symbols on a reel when a ReelAccSymbolTrigger raises one chosen event. Awake
 * subscribes ChangeState to one of the trigger's three events according to eventType, and
 * ChangeState then gives state and stateIndex to every visible symbol of that reel whose ID equals
 * the event's symbol ID.
 */
using UnityEngine;

namespace JALNEDOR.Slot
{
    public class ReelAccSymbolState : MonoBehaviour
    {
        public enum EventType
        {
            SlowdownStart,
            SlowdownEnd,
            Stop
        }

        public ReelAccSymbolTrigger reelAccSymbolTrigger;

        public EventType eventType = EventType.Stop;

        public SymbolState state;

        public int stateIndex;

        /// <summary>
        /// reelAccSymbolTrigger must already be assigned here; any eventType other than the two
        /// slowdown values subscribes to onStop.
        /// </summary>
        private void Awake()
        {
            if (eventType == EventType.SlowdownStart)
            {
                reelAccSymbolTrigger.onSlowdownStart.AddListener(ChangeState);
            }
            else if (eventType == EventType.SlowdownEnd)
            {
                reelAccSymbolTrigger.onSlowdownEnd.AddListener(ChangeState);
            }
            else
            {
                reelAccSymbolTrigger.onStop.AddListener(ChangeState);

            }
        }

        private void OnDestroy()
        {
            if (reelAccSymbolTrigger != null)
            {
                // Removing from all three events means this method does not need to know which one
                // Awake chose.
                reelAccSymbolTrigger.onSlowdownStart.RemoveListener(ChangeState);
                reelAccSymbolTrigger.onSlowdownEnd.RemoveListener(ChangeState);
                reelAccSymbolTrigger.onStop.RemoveListener(ChangeState);
            }
        }

        private void ChangeState(int reelIndex, int symbolID)
        {
            var reel = reelAccSymbolTrigger.reelController.GetReel(reelIndex);
            for (int i = 0; i < reel.activeSymbolCount; i++)
            {
                Symbol symbol = reel.GetSymbol(i, false);
                if (symbolID == symbol.ID)
                {
                    symbol.SetState(state, stateIndex);
                }
            }
        }
    }
}
