using JALNEDOR.Slot;
using UnityEngine;

namespace Caltador.Slot.Slot17
{
	/// <summary>
	/// 슬롯17 의스킨 스파인에 특수기능을 더한 스크립트
	/// </summary>
	public class Slot17_Symbol : Symbol
	{
		/// <summary>
		/// One scale per size index; ResizeSymbol indexes this array, so it needs an entry for
		/// every index used, including 0 for the reset on disable.
		/// </summary>
		[SerializeField]
		float[] dynamicSymbolSize;

		/// <summary>
		/// dynamic symbol size setting
		/// </summary>
		public float[] DynamicSymbolSize => dynamicSymbolSize;

		//회전시킬 심벌 바디
		[SerializeField]
		GameObject m_goBody;

		/// <summary>
		/// 회전 대상이 되는 gameObject
		/// </summary>
		public GameObject GoBody => m_goBody;

		/// <summary>
		/// 심볼의 이전 심볼정보를 가지게됨.. 이렇게 함으로서... displayInfo를 뽑아낼 수 있음..
		/// </summary>
		int m_prevSymbolIndex = 0;

		//파티클 사용하는지 여부
		[SerializeField]
		bool useParticle = false;

		//파티클 사용한다면 컨트롤하는 컴포넌트
		[ConditionalField("useParticle", true)]
		[SerializeField]
		Slot17_ParticleResizer m_ParticleResizer = null;

		//사이즈인덱스에 따라 스프라이트를 바꿀 렌더러
		[SerializeField]
		SpriteRenderer[] m_SpriteRenderers = null;

		//사이즈인덱스에 따라 세팅할 스프라이트
		[SerializeField]
		Sprite[] m_Sprites = null;

		//사이즈인덱스에 따라 스프라이트에 적용할 스케일
		[SerializeField]
		float[] m_SpriteResizeRatios = null;

		//사이즈인덱스에 따라 데이터를 바꿀 스켈레톤
		[SerializeField]
		Spine.Unity.SkeletonAnimation[] m_Skels = null;

		//사이즈인덱스에 따라 세팅할 스켈레톤 데이터
		[SerializeField]
		Spine.Unity.SkeletonDataAsset[] m_SkelDataAssets = null;

		/// <summary>
		/// Pooled symbols are returned to a neutral state here so a reused symbol does not keep the
		/// last spin's offset, expansion or size.
		/// </summary>
		void OnDisable()
		{
			//심벌이 보이지 않는 위치로 원위치
			m_goBody.transform.localPosition = (Vector2)Vector2.zero;
			// Clearing the expanding type first lets state displays show again, since a SLAVE type
			// suppresses them.
			SetExpandingType(Slot17_SymbolExpDisplay.NONE);
			ResizeSymbol(0);
			m_prevSymbolIndex = 0;
			Reset();
		}

		//display 컴포넌트 사이즈 조정
		Slot17_SymbolStateDisplay[] symbolStateDisplays;

		/// <summary>
		/// The component lookup runs once and is cached; components added later are not picked up.
		/// </summary>
		public void SetExpandingType(int expandingType) 
		{
			if (symbolStateDisplays == null)
			{
				symbolStateDisplays = GetComponents<Slot17_SymbolStateDisplay>();
			}

			for (int i = 0; i < symbolStateDisplays.Length; i++)
			{
				symbolStateDisplays[i].ExpandingType = expandingType;
			}
		}

		public void SetNewPosition(Vector2 positon)
		{
			m_goBody.transform.localPosition = positon;
		}

		public void SetPrevSymbol(int symbolIndex)
		{
			m_prevSymbolIndex = symbolIndex;
		}

		public int GetPrevSymbol()
		{
			return m_prevSymbolIndex;
		}

		public bool HasPrevSymbol()
		{
			// Index 0 means no previous symbol, so only positive indices count.
			return m_prevSymbolIndex > 0;
		}

		/// <summary>
		/// ResizeInfo를 가져와서 사이즈를 조정함
		/// </summary>
		/// <param name="sizeIndex"></param>
		public void ResizeSymbol(int sizeIndex)
		{
			// sizeIndex must be valid for dynamicSymbolSize and, where used, for m_Sprites,
			// m_SpriteResizeRatios and m_SkelDataAssets, which are indexed in parallel.
			float resizeRatio = dynamicSymbolSize[sizeIndex];
			m_goBody.transform.localScale = new Vector3(resizeRatio, resizeRatio, 1);

			//파티클 리사이져가 있다면
			if (useParticle)
			{
				m_ParticleResizer.Resize(sizeIndex);
			}

			if (m_SpriteRenderers != null && m_SpriteRenderers.Length > 0)
			{
				for (int i = 0; i < m_SpriteRenderers.Length; ++i)
				{
					SpriteRenderer spr = m_SpriteRenderers[i];
					spr.sprite = m_Sprites[sizeIndex];
					spr.transform.localScale = new Vector2(m_SpriteResizeRatios[sizeIndex], m_SpriteResizeRatios[sizeIndex]);
				}
			}

			if (m_Skels != null && m_Skels.Length > 0)
			{
				foreach (var skel in m_Skels)
				{
					skel.skeletonDataAsset = m_SkelDataAssets[sizeIndex];
					// Initialize(true) rebuilds the skeleton so the new data asset takes effect at
					// once.
					skel.Initialize(true);
				}
			}
		}
	}
}
