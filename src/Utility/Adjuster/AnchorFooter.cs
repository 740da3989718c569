/*
 * Once at start, sets this element's anchored Y from OffsetY times screen density, scaled by 1136
 * over the default height, or on tall screens by 640 over the default width plus a scaled 68; the
 * iPhone 4 check skips the change entirely.
 */
using UnityEngine;
using UnityGame.Core;

namespace UnityGame.Utility.Adjuster
{
    public class AnchorFooter : MonoBehaviour
    {
        [SerializeField]
        private float OffsetY = 250.0f;

        private void Start()
        {
            if( !ScreenUtility.IsIphone4() )
            {
                float height = ScreenUtility.GetDensity() * OffsetY;
                float anchoredPositionY = 1136.0f / Resolution.DefaultHeight * height;
                if( ScreenUtility.IsVerticallyLong() )
                {
                    anchoredPositionY = 640.0f / Resolution.DefaultWidth * height;
                    anchoredPositionY += ScreenUtility.ScalingWidth( 68 );
                }
                gameObject.GetRectTransform().SetAnchoredPositionY( anchoredPositionY );
            }
        }
    }
}
