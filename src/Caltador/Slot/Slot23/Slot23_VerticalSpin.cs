using JALNEDOR.Slot;

namespace Caltador.Slot.Slot23
{
	/// <summary>
	/// The slot's reel spin. A cloned reel (reels 1 to 3 in the clone bonus) skips its own ready
	/// bounce so the cloned reels start and move as one block.
	/// </summary>
	public class Slot23_VerticalSpin : Slot11_VerticalSpin
	{
		private float m_NormalReadySpinDuration = -1f;

		public void CloneSetting(bool isClone)
		{
			if (m_NormalReadySpinDuration < 0f) m_NormalReadySpinDuration = m_ReadySpinDuration;
			m_ReadySpinDuration = isClone ? 0f : m_NormalReadySpinDuration;
		}
	}
}
