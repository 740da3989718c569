/*
 * On tall screens, makes the sibling CanvasScaler match width only (weight 0), then removes this
 * component so it acts just once.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityGame.Utility.Adjuster
{
    public class CanvasAspectSetter : MonoBehaviour
    {
        private void Awake()
        {
            if( ScreenUtility.IsVerticallyLong() ) {
                var scaler = GetComponent<CanvasScaler>();
                scaler.matchWidthOrHeight = 0.0f;
            }
            Destroy( this );
        }
    }
}
