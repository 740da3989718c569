/*
 * On tall screens, either moves this element away from the top or bottom edge or shrinks it to fit
 * between both margins, then destroys itself so the work happens once at Awake. The margins are 88
 * and 68, scaled through ScreenUtility and rounded to whole units.
 */
using UnityEngine;
using UnityGame.Core;

namespace UnityGame.Utility.Adjuster
{
    public class SafeAreaSetter : MonoBehaviour
    {
        [SerializeField] private bool _IsScaling;
        
        private int SafeAreaMarginHeader
        {
            get { return ScreenUtility.ScalingWidthRounded(88); }
        }

        private int SafeAreaMarginFooter
        {
            get { return ScreenUtility.ScalingWidthRounded(68); }
        }

        protected virtual void Awake()
        {
            if( ScreenUtility.IsVerticallyLong() ) {
                if( _IsScaling )
                {
                    AdjustScaling( gameObject );
                }
                else
                {
                    AdjustPosition( gameObject );
                }
            }
            Destroy( this );
        }

        protected void AdjustPosition( GameObject go )
        {
            RectTransform rect = go.GetComponent<RectTransform>();
            // The side comes from the sign of this component's local Y: above the origin moves
            // down by the header margin, below moves up by the footer margin, and exactly zero
            // leaves the position unchanged.
            if( transform.localPosition.y > 0.0f )
            {
                rect.AddAnchoredPositionY( -SafeAreaMarginHeader );
            }
            else if( transform.localPosition.y < 0.0f )
            {
                rect.AddAnchoredPositionY( SafeAreaMarginFooter );
            }
        }

        protected void AdjustScaling( GameObject go )
        {
            RectTransform rect = go.GetComponent<RectTransform>();

            Vector2 size = rect.sizeDelta;
            size.y -= SafeAreaMarginHeader + SafeAreaMarginFooter;
            rect.sizeDelta = size;
            rect.AddAnchoredPositionY( -( SafeAreaMarginHeader - SafeAreaMarginFooter ) );
        }
    }
}
