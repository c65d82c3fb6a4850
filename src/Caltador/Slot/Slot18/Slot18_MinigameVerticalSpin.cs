/*
 * Drives one reel column of the Slot18 minigame through the base class's idle, ready, start,
 * slowdown, end and nudge states, and scrolls its symbols vertically. MoveSymbols and
 * MoveSymbolsRelativeCoroutine move every symbol along y. SwapSymbols then recycles any symbol
 * that has crossed a swap line: it destroys it and creates the next reel-strip symbol one symbol
 * height past the opposite end. All positions go through CalcDist and SetPos, so y and a derived z
 * stay in step. During the stop, symbols with IDs of 2048 or more can spawn a sticky symbol from
 * the spin result and register it with the minigame.
 */
namespace Caltador.Slot.Slot18
{
	using JALNEDOR.Slot;
	using DG.Tweening;
	using LitJson;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	public class Slot18_MinigameVerticalSpin : BaseReelSpin {
		/// <summary>
		/// Per-reel depth offset subtracted in GetZ; with reel index 2 it is 0.05.
		/// </summary>
		protected float m_ReelIndexZ;
		protected float m_BottomSwapLineY;
		protected float m_BottomBaseLineY;
		protected float m_TopSwapLineY;
		protected float m_TopBaseLineY;
		protected int m_GlobalDir;

		[SerializeField]
		private Slot18 m_Slot;
		[SerializeField]
		private Slot18_Minigame m_Minigame;

		/// <summary>
		/// Index into the spin result's "syms" and extras lists that SpawnStickySymbol reads for
		/// this reel.
		/// </summary>
		public int checkIndex;

		/// <summary>
		/// Derives the swap and base lines from the reel height. Example: 5 symbols of height 1
		/// give swap lines at ±2.5 and base lines at ±2.0, so the outermost symbols rest half a
		/// symbol inside the swap lines.
		/// </summary>
		public override void Init()
		{
			base.Init();

			m_TopSwapLineY = m_SymbolSize.y * m_Reel.symbolCount * 0.5f;
			m_BottomSwapLineY = -m_TopSwapLineY;

			m_TopBaseLineY = m_TopSwapLineY - m_SymbolSizeHalf.y;
			m_BottomBaseLineY = m_BottomSwapLineY + m_SymbolSizeHalf.y;
			m_ReelIndexZ = m_Reel.index * 0.025f;

			CreateDefaultSymbols();
		}

		/// <summary>
		/// Fills the column upward from the bottom base line, one strip step per symbol: with the
		/// numbers above, symbols sit at y -2, -1, 0, 1, 2.
		/// </summary>
		protected void CreateDefaultSymbols()
		{
			for (int i = 0; i < m_Reel.symbolCount; i++)
			{
				Symbol symbol = null;
				symbol = m_Reel.CreateSymbol(m_Reel.GetReelStripsCurrentIndex(), false);
				m_Reel.NextReelStrips();

				symbol.transform.SetParent(transform, false);
				symbol.transform.SetAsFirstSibling();
				SetPos(symbol, m_BottomBaseLineY + i * m_SymbolSize.y);

				symbol.SendMessage("SetSortingOrder", m_Reel.index, SendMessageOptions.DontRequireReceiver);
			}
		}
		#region State
		protected override IEnumerator IdleState() {
			if (onIdle != null) {
				onIdle.Invoke();
			}

			m_IsStop = false;
			while (m_SpinState == SpinState.IdleState) {
				yield return null;
			}

			// The direction is fixed once the state leaves idle: 1 scrolls upward and -1 downward,
			// and every later state reads it.
			m_GlobalDir = reverse ? 1 : -1;
		}

		protected override IEnumerator ReadyState() {
			if (onReady != null) {
				onReady.Invoke();
			}

			// The ready offset is used as given for downward spin and negated for upward spin.
			yield return StartCoroutine(
				MoveSymbolsRelativeCoroutine(
					(m_GlobalDir == -1) ? m_ReadySpinRelativePosY : -m_ReadySpinRelativePosY,
					m_ReadySpinDuration,
					m_ReadySpinCurve
				)
			);
			m_SpinState = SpinState.StartState;
		}

		protected override IEnumerator StartState() {
			if (onSpin != null) {
				onSpin.Invoke();
			}

			int spinSubIndex = GetSubIndex(SymbolState.SPIN);
			// Speed is in units per second; it is scaled by the frame time below.
			float spinSpeed = CalcSpinSpeed(m_GlobalDir);

			while (m_SpinState == SpinState.StartState) {
				// Stopping needs both the stop request and a spin result, so SlowdownState can
				// rely on the result being present.
				if (m_IsStop && m_Slot.model.spinResult != null) {
					m_SpinState = SpinState.SlowdownState;
					continue;
				}
				float speed = spinSpeed * Time.smoothDeltaTime;
				MoveSymbols(speed);
				SwapSymbols(m_GlobalDir, SymbolState.SPIN, spinSubIndex);
				yield return null;
			}
		}

		/// <summary>
		/// Runs in two phases. It keeps spinning until the first swap frees an entering slot, fills
		/// that slot with the stop symbol and records its y. It then glides that symbol to the far
		/// base line plus an overshoot, which EndState removes.
		/// </summary>
		protected override IEnumerator SlowdownState() {
			int normalSubIndex = GetSubIndex(SymbolState.NORMAL);
			m_Reel.SetAllSymbolsState(SymbolState.NORMAL, true, normalSubIndex);

			Symbol targetSymbol = null;
			float targetSymbolOriginDist = 0;

			float findTargetSymbolTime = 0;

			int dir = m_GlobalDir;
			float spinSpeed = CalcSpinSpeed(dir);
			int spinSubIndex = GetSubIndex(SymbolState.SPIN);
			while (m_SpinState == SpinState.SlowdownState) {
				float dt = Time.smoothDeltaTime;

				if (targetSymbol == null) {
					float speed = spinSpeed * Time.smoothDeltaTime;
					MoveSymbols(speed);
					int swapCount = SwapSymbols(dir, SymbolState.SPIN, spinSubIndex);
					if (swapCount > 0) {
						int symbolsIndex = 0;

						int reelStripsStopSymIndex = 0;
						// Example with stop index 20, 1 extra symbol and 3 active: upward spin
						// jumps to strip index 23 and fills list index 0; downward spin jumps to
						// 19 and fills the last list index.
						if (dir == 1) {
							reelStripsStopSymIndex =
								m_Reel.GetReelStripsStopSymbolIndex()
								+ m_Reel.extraSymbolCount
								- 1
								+ m_Reel.activeSymbolCount;
							symbolsIndex = 0;
						}
						else
						{
							reelStripsStopSymIndex = m_Reel.GetReelStripsStopSymbolIndex() - m_Reel.extraSymbolCount;
							symbolsIndex = m_Reel.symbolCount - 1;
						}

						if (m_IsNudge) {
							reelStripsStopSymIndex += m_NudgeIndex;
						}

						m_Reel.JumpReelStrips(reelStripsStopSymIndex);

						Symbol symbol = m_Reel.SetSymbolIncludeExtraSymbolsWithReelStripsIndex(
							symbolsIndex,
							m_Reel.GetReelStripsCurrentIndex()
						);
						targetSymbol = symbol;
						// Starting y of the target, used below to compute how far the stop glide
						// must travel.
						targetSymbolOriginDist = CalcDist(symbol.transform.localPosition);

						if (symbol.ID >= 2048) {
							if (!m_Reel.ContainsStickySymbols()) {
								SpawnStickySymbol();
							}
						}
						else
						{
							symbol.SendMessage("SetToggle", SendMessageOptions.DontRequireReceiver);
						}

						symbol.SendMessage("SetSortingOrder", m_Reel.index, SendMessageOptions.DontRequireReceiver);

						if (onSlowdownStart != null)
							onSlowdownStart.Invoke();
					}

					findTargetSymbolTime += dt;
				}
				else
				{
					// Force stop divides the glide time by forceStopSpeed. Time already spent
					// waiting for the target and m_OverTime are then subtracted; a non-positive
					// result makes the glide finish in one frame.
					float duration = CalcDurationForForceStop(m_SlowdownSpinDuration);
					duration -= (m_OverTime + findTargetSymbolTime);

					float dist = 0.0f;
					if (dir == 1) {
						dist = m_TopBaseLineY - targetSymbolOriginDist + m_SlowdownSpinRelativePosY;
					}
					else
					{
						dist = m_BottomBaseLineY - targetSymbolOriginDist + m_SlowdownSpinRelativePosY;
					}

					// isStop is true here, so symbols entering during the glide take the sticky
					// path instead of a random bonus face.
					yield return StartCoroutine(
						MoveSymbolsRelativeCoroutine(
							dist,
							duration,
							m_SlowdownSpinCurve,
							true
						)
					);
					m_SpinState = SpinState.EndState;

					continue;
				}
				yield return null;
			}

			if (onSlowdownEnd != null)
				onSlowdownEnd.Invoke();
		}

		protected override IEnumerator EndState()
		{
			// The stop sound varies with whether the reel now holds a sticky symbol.
			m_Slot.PlayMinigameStopSFX(m_Reel.ContainsStickySymbols() ? true : false);

			// Undoes the slowdown overshoot so the target settles exactly on its base line.
			float dist = -m_SlowdownSpinRelativePosY;
			yield return StartCoroutine(MoveSymbolsRelativeCoroutine(
				dist,
				m_EndSpinDuration,
				m_EndSpinCurve
			));

			if (m_IsNudge)
			{
				m_SpinState = SpinState.NudgeState;
			}
			else
			{
				GetSubIndex(SymbolState.NORMAL);
				ForceUpdateSymbolsPos();
				m_SpinState = SpinState.IdleState;
			}

			if (onEnd != null)
				onEnd.Invoke();
		}

		protected override IEnumerator NudgeState()
		{
			// A negative nudge index moves the reel up. Example: index 2 gives dir -1 and moveDist
			// +1 symbol height, so step mode makes two one-symbol moves and non-step mode makes a
			// single two-symbol move.
			int dir = (m_NudgeIndex < 0) ? 1 : -1;

			float targetInterval = m_NudgeInterval;
			int nudgeCount = Mathf.Abs(m_NudgeIndex);

			float moveDist;
			if (m_NudgeStepMove)
			{
				moveDist = m_SymbolSize.y;
			}
			else
			{
				moveDist = m_SymbolSize.y * nudgeCount;
				nudgeCount = 1;
			}
			moveDist *= -dir;

			while (m_SpinState == SpinState.NudgeState)
			{
				// Nothing happens until m_NudgeImmediately is set; the loop just waits one frame
				// at a time.
				if (m_NudgeImmediately)
				{
					for (int i = 0; i < nudgeCount; i++)
					{
						float tempInterval = targetInterval;
						if (tempInterval > 0)
						{
							yield return new WaitForSeconds(targetInterval);
							tempInterval = 0;
						}
						yield return StartCoroutine(MoveSymbolsRelativeCoroutine(
							moveDist,
							m_NudgeDuration,
							m_NudgeCurve
						));
					}
					// Realigns the strip order and z values after the nudge moves before the reel
					// returns to idle.
					CorrectSymbols(SymbolState.NORMAL);
					ForceUpdateSymbolsPos();
					m_SpinState = SpinState.IdleState;
				}
				yield return null;
			}
		}
		#endregion

		/// <summary>
		/// Each frame applies only the change in curve(t)·dist since the previous frame, so the
		/// total move is curve(1)·dist − curve(0)·dist. Example: with dist 3, a linear curve, a
		/// duration of 0.5 and 0.1-second frames, each frame moves 0.6. The duration floor keeps
		/// the division finite.
		/// </summary>
		private IEnumerator MoveSymbolsRelativeCoroutine(float dist, float duration, AnimationCurve curve, bool isStop = false)
		{
			if (duration <= 0)
			{
				duration = 1e-05f;
			}

			float currentTime = 0.0f;

			int normalSubIndex = GetSubIndex(SymbolState.NORMAL);

			while (true)
			{
				float prevMoveDist = curve.Evaluate(currentTime / duration) * dist;

				currentTime += Time.smoothDeltaTime;
				currentTime = Mathf.Clamp(currentTime, 0, duration);
				float currentMoveDist = curve.Evaluate(currentTime / duration) * dist;

				currentMoveDist -= prevMoveDist;

				for (int i = 0; i < m_Reel.SymbolListCount; i++)
				{
					Symbol symbol = m_Reel.GetSymbolIncludeExtraSymbols(i);
					SetPos(symbol, CalcDist(symbol.transform.localPosition) + currentMoveDist);
				}
				// The swap direction follows each frame's movement sign, so an overshoot and its
				// return both recycle symbols at the correct edge.
				int dir = (currentMoveDist < 0) ? -1 : 1;
				SwapSymbols(dir, SymbolState.NORMAL, normalSubIndex, isStop);

				if (currentTime >= duration)
				{
					yield break;
				}

				yield return null;
			}
		}

		/// <summary>
		/// A symbol is still valid while it has not passed the swap line on the side it is moving
		/// toward.
		/// </summary>
		private bool ValidSymbolPos(Symbol symbol, int dir)
		{
			float dist = CalcDist(symbol.transform.localPosition);
			if (dir == 1)
			{
				return (m_TopSwapLineY >= dist);
			}

			return (m_BottomSwapLineY <= dist);
		}

		/// <summary>
		/// Repeatedly checks the symbol at the leading end, and stops at the first one still inside
		/// its line. It makes at most symbolCount swaps per call and returns the count, which
		/// SlowdownState uses as its trigger.
		/// </summary>
		private int SwapSymbols(int dir, SymbolState state = SymbolState.NORMAL, int subIndex = 0, bool isStop = false)
		{
			int swapCount = 0;
			for (int i = 0; i < m_Reel.symbolCount; i++)
			{
				Symbol symbol = m_Reel.GetSymbolIncludeExtraSymbols(i);
				if (dir == 1)
				{
					symbol = m_Reel.GetSymbolIncludeExtraSymbols(m_Reel.SymbolListCount - 1);
				}
				else
				{
					symbol = m_Reel.GetSymbolIncludeExtraSymbols(0);
				}

				if (!ValidSymbolPos(symbol, dir))
				{
					++swapCount;
					SwapSymbol(dir, state, subIndex, isStop);
				}
				else
				{
					break;
				}
			}

			return swapCount;
		}

		/// <summary>
		/// Spawns a sticky symbol only when the extras value at checkIndex is positive. It always
		/// adds the sticky with ID 2048, drops it from y 1.5 to 0 over 0.2 seconds, then sets state
		/// ETC_1. The result's symbol ID only chooses between bonus text showing the extras value
		/// and one of three bonus images.
		/// </summary>
		private void SpawnStickySymbol()
		{
			var desc = m_Slot.model.spinResult.Value.json["syms"];
			List<long> descExtras;
			if (m_Slot.model.spinResult != null) {
				descExtras = m_Slot.model.spinResult.Value.extras;
			} else {
				descExtras = m_Slot.model.enterExtras;
			}

			if (descExtras != null && descExtras[checkIndex] > 0) {
				int symId = (int)desc[checkIndex];
				var stickySymbol = m_Reel.AddStickySymbol(0, 2048, true);
				stickySymbol.transform.localPosition = new Vector3(0, 1.5f, -10);
				stickySymbol.transform.DOLocalMoveY(0, 0.2f).OnComplete(() => stickySymbol.SetState(SymbolState.ETC_1));

				switch (symId) {
					case 2048:
						stickySymbol.SendMessage("OnBonusText", descExtras[checkIndex], SendMessageOptions.DontRequireReceiver);
						break;

					case 4096:
						stickySymbol.SendMessage("OnBonusImage", 2, SendMessageOptions.DontRequireReceiver);
						break;

					case 8192:
						stickySymbol.SendMessage("OnBonusImage", 1, SendMessageOptions.DontRequireReceiver);
						break;

					case 16384:
						stickySymbol.SendMessage("OnBonusImage", 0, SendMessageOptions.DontRequireReceiver);
						break;
				}

				stickySymbol.SendMessage("SpinStopEffect", SendMessageOptions.DontRequireReceiver);
				stickySymbol.SendMessage("SetSortingOrder", m_Reel.index, SendMessageOptions.DontRequireReceiver);

				m_Minigame.AddNewStickySymbol(m_Reel.index, descExtras[checkIndex]);
			}
		}

		/// <summary>
		/// Destroys the leaving symbol. It then creates the strip neighbour of the symbol at the
		/// opposite end, one index lower when moving up and one higher when moving down, and places
		/// it one symbol height beyond that end.
		/// </summary>
		private void SwapSymbol(int dir, SymbolState state = SymbolState.NORMAL, int subIndex = 0, bool isStop = false)
		{
			Symbol oldSymbol = null;
			Symbol otherSymbol = null;
			if (dir == 1)
			{
				oldSymbol = m_Reel.GetSymbolIncludeExtraSymbols(m_Reel.SymbolListCount - 1);
				otherSymbol = m_Reel.GetSymbolIncludeExtraSymbols(0);

				m_Reel.JumpReelStrips(otherSymbol.reelStripsIndex - 1);
			}
			else
			{
				oldSymbol = m_Reel.GetSymbolIncludeExtraSymbols(0);
				otherSymbol = m_Reel.GetSymbolIncludeExtraSymbols(m_Reel.SymbolListCount - 1);

				m_Reel.JumpReelStrips(otherSymbol.reelStripsIndex + 1);
			}

			m_Reel.DestroySymbol(oldSymbol);

			Symbol symbol = null;
			symbol = m_Reel.CreateSymbol(m_Reel.GetReelStripsCurrentIndex(), dir == 1);

			symbol.transform.SetParent(transform, false);
			symbol.transform.SetAsFirstSibling();
			float dist = CalcDist(otherSymbol.transform.localPosition) + m_SymbolSize.y * -dir;
			SetPos(symbol, dist);

			symbol.SetState(state, subIndex);

			// While stopping, a high-ID symbol spawns a sticky from the result; while spinning, it
			// only gets a random face for show.
			if (isStop)
			{
				if (symbol.ID >= 2048)
				{
					if (!m_Reel.ContainsStickySymbols())
					{
						SpawnStickySymbol();
					}
				}
			}
			else
			{
				if (symbol.ID >= 2048) {
					switch (symbol.ID) {
						case 2048:
							// Random.Range with int bounds excludes the upper bound. Values 0–9
							// show the total bet times that multiplier entry: a bet of 100 with an
							// entry of 5 shows 500. The value 10 shows a random image.
							int bonusType = Random.Range(0, 11); //0 ~ 10
							if (bonusType < 10) { //0 ~ 9
								long bonusMultiply = ((long)m_Slot.model.totalBet.Value * m_Slot.BONUS_MULTIPLY_VALUES[bonusType]);
								symbol.SendMessage("OnBonusText", bonusMultiply, SendMessageOptions.DontRequireReceiver);
							} else { //10
								symbol.SendMessage("OnBonusImage", Random.Range(0, 3), SendMessageOptions.DontRequireReceiver); 
							}
							break;

						case 4096:
							symbol.SendMessage("OnBonusImage", 2, SendMessageOptions.DontRequireReceiver);
							break;

						case 8192:
							symbol.SendMessage("OnBonusImage", 1, SendMessageOptions.DontRequireReceiver);
							break;

						case 16384:
							symbol.SendMessage("OnBonusImage", 0, SendMessageOptions.DontRequireReceiver);
							break;
					}
				}
			}

			if (symbol.ID < 2048)
			{
				symbol.SendMessage("SetToggle", SendMessageOptions.DontRequireReceiver);
			}

			symbol.SendMessage("SetSortingOrder", m_Reel.index, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>
		/// Looks for the symbol whose strip index is the stop index minus the extra symbols. It
		/// then swaps downward once per position before it, so that symbol ends at list index 0: a
		/// match at index 2 gives two swaps, and no match gives none.
		/// </summary>
		private void CorrectSymbols(SymbolState state = SymbolState.NORMAL, int subIndex = 0)
		{
			int targetReelStripsIndex = m_Reel.CalcReelStripsIndex(m_Reel.GetReelStripsStopSymbolIndex() - m_Reel.extraSymbolCount);
			int targetSymbolIndex = 0;
			for (int i = 0; i < m_Reel.symbolCount; i++)
			{
				Symbol loopSym = m_Reel.GetSymbolIncludeExtraSymbols(i);
				if (loopSym.reelStripsIndex == targetReelStripsIndex)
				{
					targetSymbolIndex = i;
					break;
				}
			}

			for (int i = 0; i < targetSymbolIndex; i++) {
				SwapSymbol(-1, state, subIndex);
			}
		}

		private void MoveSymbols(float speed)
		{
			for (int i = 0; i < m_Reel.SymbolListCount; i++)
			{
				Symbol symbol = m_Reel.GetSymbolIncludeExtraSymbols(i);
				SetPos(symbol, CalcDist(symbol.transform.localPosition) + speed);
			}
		}

		/// <summary>
		/// Depth follows height: with reel index 2, y 1 gives 0.05 − 0.05 = 0.
		/// </summary>
		private float GetZ(float ty)
		{
			return ty * 0.05f - m_ReelIndexZ;
		}

		/// <summary>
		/// Speed is negative for downward spin and positive for upward spin, whatever the sign of
		/// m_SpinSpeed: both 10 and -10 give -10 for dir -1 and 10 for dir 1.
		/// </summary>
		protected virtual float CalcSpinSpeed(int dir)
		{
			float speed = (m_SpinSpeed < 0) ? m_SpinSpeed : -m_SpinSpeed;
			if (dir == 1)
			{
				speed *= -1f;
			}

			return speed;
		}

		private float CalcDurationForForceStop(float duration)
		{
			if (m_IsForceStop)
			{
				duration /= forceStopSpeed;
			}

			return duration;
		}

		protected virtual float CalcDist(Vector3 pos)
		{
			return pos.y;
		}

		protected virtual void SetPos(Symbol symbol, float dist)
		{
			symbol.transform.localPosition = new Vector3(0, dist, GetZ(dist));
		}

		/// <summary>
		/// Reapplies each symbol's current y so its z is recomputed; only the first symbolCount
		/// entries are visited.
		/// </summary>
		public override void ForceUpdateSymbolsPos()
		{
			for (int i = 0; i < m_Reel.symbolCount; i++)
			{
				Symbol symbol = m_Reel.GetSymbolIncludeExtraSymbols(i);
				SetPos(symbol, CalcDist(symbol.transform.localPosition));
			}
		}
	}
}
