/*
 * Reports the app language as English whatever the device setting is.
 */
namespace UnityGame.Utility
{
    public static class AppLanguage
    {
	    public static UnityEngine.SystemLanguage Language
        {
			get
            {
				return UnityEngine.SystemLanguage.English;
            }
		}
	}
}
