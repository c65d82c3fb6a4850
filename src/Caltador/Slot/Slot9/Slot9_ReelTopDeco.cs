/*
 * Sets the playback speed of three animated decorations above the Slot9 reels from the slot state:
 * normal speed while idle, double speed while spinning or showing results.
 */
using UnityEngine;
using JALNEDOR.Slot;

namespace Caltador.Slot.Slot9
{
	public class Slot9_ReelTopDeco : ReelTopDeco
	{
		[SerializeField] private SpriteRenderer decoBG1;
		[SerializeField] private SpriteRenderer decoBG2;
		[SerializeField] private SpriteRenderer decoBG3;
		
		private Animator aniDeco1;
		private Animator aniDeco2;
		private Animator aniDeco3;
		
		private float speedIdle = 1f;
		private float speedSpin = 2f;
		
		protected override void Start()
		{
			base.Start();

			// Takes each Animator from its sprite renderer's object; PlayDecoItem needs these set,
			// so Start must run before any state change is handled.
			aniDeco1 = decoBG1.GetComponent<Animator>();
			aniDeco2 = decoBG2.GetComponent<Animator>();
			aniDeco3 = decoBG3.GetComponent<Animator>();
		}
		
		protected override void OnSlotMachineInit()
		{
		}

		protected override void OnModelModeChange(ModelModeChangeEvent newMode)
		{

		}

        protected override void OnSlotStateChange(SlotStateChangeEvent newState)
        {
            // Any state not listed leaves the current speed unchanged.
            switch (newState.state)
            {
                case SlotState.IdleState:
					PlayDecoItem(speedIdle);
                    break;
                case SlotState.SpinState:
                case SlotState.ResultState:
					PlayDecoItem(speedSpin);
                    break;
            }
        }

        private void PlayDecoItem(float speed)
        {
			// Writes the "speed" float parameter on all three animators to the same value.
			aniDeco1.SetFloat("speed", speed);
			aniDeco2.SetFloat("speed", speed);
			aniDeco3.SetFloat("speed", speed);
        }
	}
}
