/*
 * Static helpers that look up the scene's EventSystem to toggle it or change its drag threshold,
 * and that show or hide the handheld activity indicator.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityGame.Utility
{
    public class EventSystemController
    {

        public static bool IsEnable
        {
            set
            {
                EventSystem eventSystem = GameObject.FindObjectOfType<EventSystem>();
                eventSystem.enabled = value;
            }
        }

        private static int? _DefaultDragThreshold;

        public static void SetDragThreshold( int val = -1 )
        {
            EventSystem eventSystem = GameObject.FindObjectOfType<EventSystem>();
            // The first call records the EventSystem's threshold, so a later zero or negative
            // value restores it; for example, SetDragThreshold(20) followed by SetDragThreshold()
            // returns to the recorded default.
            if( _DefaultDragThreshold == null )
            {
                _DefaultDragThreshold = eventSystem.pixelDragThreshold;
            }

            if( val > 0 )
            {
                eventSystem.pixelDragThreshold = val;
            }
            else
            {
                eventSystem.pixelDragThreshold = _DefaultDragThreshold.Value;
            }
        }

        public static void SetLock( bool isLock )
        {
            if( isLock ) {
                Handheld.SetActivityIndicatorStyle( AndroidActivityIndicatorStyle.Large );
                Handheld.StartActivityIndicator();
            }else {
                Handheld.StopActivityIndicator();
            }
        }
    }
}
