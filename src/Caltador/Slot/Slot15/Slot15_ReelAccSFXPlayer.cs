/*
 * Plays configured sound effects when a reel's acceleration starts. Awake gives each item an id
 * built from its reel index and replaces a zero repeat or volume with 1. Play then plays every
 * item whose reelIndex equals the given index, using that item's clip, volume, repeat, delay and
 * time range.
 */
using UnityEngine;

using Caltador.Slot;
using JALNEDOR.Sound;

namespace Caltador.Slot.Slot15 {
	[RequireComponent(typeof(Slot15_ReelAccEffect))]
	public class Slot15_ReelAccSFXPlayer : MonoBehaviour {

		[SerializeField]
		private ReelAccSFXPlayerItem[] m_Items;

		void Awake() {
			for (int i = 0; i < m_Items.Length; i++) {
				ReelAccSFXPlayerItem item = m_Items[i];
				// Items for the same reel share an id.
				item.id = "ReelAccSFXPlayerItem_" + item.reelIndex;
				if (item.repeat == 0) {
					item.repeat = 1;
				}
				if (item.volume == 0f) {
					item.volume = 1f;
				}
			}
		}

		public void Play(int targetReelIndex) {
			for (int i = 0; i < m_Items.Length; i++) {
				ReelAccSFXPlayerItem item = m_Items[i];
				if (targetReelIndex == item.reelIndex) {
					GameObjectSingleton<SoundManager>.Instance.PlayFX(item.id, item.audioClip, item.volume, item.repeat, item.delay, item.startTime, item.endTime, false, 0.3f);
				}
			}
		}

		[System.Serializable]
		public class ReelAccSFXPlayerItem {
			public int reelIndex;
			public AudioClip audioClip;
			public int repeat = 1;
			public float volume = 1f;
			public float delay;
			public float startTime;
			public float endTime;

			[System.NonSerialized]
			public string id;
		}
	}
}
