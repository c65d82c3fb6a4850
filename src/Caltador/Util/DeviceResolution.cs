/*
 * At Start, sets the CanvasScaler on this object to scale with screen size. It picks a wider
 * reference resolution for screens at least twice as wide as tall.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Util
{
    public class DeviceResolution : MonoBehaviour
    {
        private void Awake()
        {
        }

        void Start()
        {
            PhoneXRevision();
        }

        void PhoneXRevision()
        {
            CanvasScaler scaler = GetComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            float phoneRatio = (float)Screen.width / (float)Screen.height;

            // For example, 2436x1125 gives about 2.17 and uses 1700x750, while 1920x1080 gives
            // about 1.78 and uses 1334x750.
            if (phoneRatio >= 2f)
            {
                //reference 1700, 750
                scaler.referenceResolution = new Vector2(1700, 750);
            }
            else
            {
                //reference 1334, 750
                scaler.referenceResolution = new Vector2(1334, 750);
            }
        }

        void Update()
        {

        }
    }
}
