/*
 * Schedules a local notification, with text looked up by _MessageId, when the app pauses, and
 * cancels it on resume and at start. Notification number 1 is always used, so the same entry is
 * scheduled and cancelled. The component's object persists across scene loads.
 */
using UnityEngine;

namespace UnityGame.Utility
{
    public class LocalNotificationController : MonoBehaviour
    {
        private const int LocalNotificationNo = 1;

        [SerializeField]
        private string _MessageId = string.Empty;
        
        private void Awake()
        {
            DontDestroyOnLoad( this );
        }
        
        private void Start()
	    {
            Plugins.CancelLocalNotification( LocalNotificationNo );
	    }
        
        public void OnApplicationPause( bool pause )
        {
            if( pause )
            {
                string message = TextData.Get( _MessageId );
                Plugins.SendLocalNotification( 0, LocalNotificationNo, Application.productName, message, 1 );
            }
            else
            {
                Plugins.CancelLocalNotification( LocalNotificationNo );
            }
        }
    }
}
