/*
 * Aims a wild particle effect at one of four fixed target points and scales particle lifetime to
 * the distance. SetCurrentCount picks the point from the blue or red table, turns a master
 * instance toward it, starts the ParticleSystem and sets startLifetime to the distance divided by
 * lifeConstant. GetParticleLifetime reads that value back, and it needs SetCurrentCount to have
 * run first, because ps is fetched only there.
 */
using UnityEngine;

namespace Caltador.Slot.Slot15
{
    public class Slot15_FX_WildEffect : MonoBehaviour
    {
        private ParticleSystem ps;
        [SerializeField]private bool isMaster;

        int curCount = 3;
        
        [SerializeField]private bool isBlueWild = true;
        

        /// <summary>
        /// Each table holds four points, so curCount must be 0 to 3.
        /// </summary>
        Vector3[] posArray_Blue = new Vector3[]{
            new Vector3(5.37f,-1.44f,  0f),
            new Vector3(4.569f,-0.687f, 0f),
            new Vector3(5.262f,0.3f, 0f),
            new Vector3(4.523f, 1.258f, 0f)

        };
        Vector3[] posArray_Red = new Vector3[]{
            new Vector3(-4.596f,-1.57f,  0f),
            new Vector3(-5.276f,-0.752f, 0f),
            new Vector3(-4.49f,0.376f, 0f),
            new Vector3(-5.21f, 1.229f, 0f)
        };


        public float lifeConstant = 6.5f;
        void StopEmtting()
        {
            if (ps != null)
            {
                var emmision = ps.emission;
                emmision.enabled = false;
            }

        }

        /// <summary>
        /// Only master instances rotate toward the point; other instances keep their orientation
        /// but still get the distance-based lifetime.
        /// </summary>
        public void SetCurrentCount(int curCount)
        {
            this.curCount = curCount;
            Vector3 endPos;
            if (isBlueWild)
            {
                endPos = posArray_Blue[curCount];
            }
            else
            {
                endPos = posArray_Red[curCount];
            }

            ps = this.gameObject.GetComponent<ParticleSystem>();
            if (isMaster)
            {
                this.transform.LookAt(endPos);

            }
            if (ps != null)
            {
                ps.Play();
                var main = ps.main;
                float curve = 1f;
                var temp =  Vector3.Distance(endPos, this.transform.position);
                // Lifetime is the distance divided by lifeConstant: a distance of 13 with 6.5
                // gives 2 seconds.
                main.startLifetime =  curve * temp/lifeConstant; 

            }
        }

        /// <summary>
        /// Reads the constant part of startLifetime, which SetCurrentCount set.
        /// </summary>
        public float GetParticleLifetime()
        {
            return ps.main.startLifetime.constant;
        }
    }
}
