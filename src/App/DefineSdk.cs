/*
 * Keeps three compile-time string constants used as SDK keys and app identifiers.
 */
using UnityEngine;

namespace UnityGame.App
{
    public class DefineSdk
    {
        public const string AppleId = "YOUR_APPLE_APP_ID";
        public const string AdIronSource = "YOUR_IRONSOURCE_APP_KEY";
        public const string TenjinApiKey = "YOUR_TENJIN_API_KEY";
    }
}
