// Stand-in for the engine's AndroidJavaObject: answers the game activity's two static calls on this machine.
using System;
using System.Globalization;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        // getLocaleLanguage: the machine's language (GAME_LANGUAGE overrides it);
        // unityBackPressed: true, the activity leaves the back key to the game.
        public T CallStatic<T>(string methodName, params object[] args)
        {
            if (methodName == "getLocaleLanguage")
            {
                return (T)(object)(Environment.GetEnvironmentVariable("GAME_LANGUAGE") ?? CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
            }
            if (methodName == "unityBackPressed")
            {
                return (T)(object)true;
            }
            throw new InvalidOperationException("java.lang.NoSuchMethodError: no static method " + methodName);
        }

        // No Java VM runs here, so there is no reference to release.
        public void Dispose()
        {
        }
    }
}
