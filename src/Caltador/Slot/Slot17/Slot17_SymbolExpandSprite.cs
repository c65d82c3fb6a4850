using UnityEngine;

namespace Caltador.Slot.Slot17
{
    /// <summary>
    /// Slot17 ResizeSprite 심벌용 스케일러
    /// </summary>
    public class Slot17_SymbolExpandSprite : Slot17_SymbolExpand
    {
        //사이즈인덱스에 따라 세팅할 스프라이트
        [SerializeField]
        Sprite[] m_Sprites = null;

        //해당 오브젝트들에 적용
        [SerializeField]
        SpriteRenderer[] m_Objects = null;

        //오브젝트에 적용할 스케일
        [SerializeField]
        float[] m_ObjScales = null;

        /// <summary>
        /// 설정된 스프라이트와 비율로 갱신.
        /// </summary>
        /// <param name="sizeIndex">코디네이터가 부여한 값</param>
        public override void Resize(int sizeIndex)
        {
            // m_Sprites and m_ObjScales are indexed in parallel, so both need an entry for each
            // size index.
            foreach(var spr in m_Objects)
            {
                spr.sprite = m_Sprites[sizeIndex];
                spr.transform.localScale = new Vector3(m_ObjScales[sizeIndex], m_ObjScales[sizeIndex], 1f);
            }
        }
    }
}
