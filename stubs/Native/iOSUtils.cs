// Stand-in for the native app-info plugin: this build's bundle id and version.
public static class iOSUtils
{
    public static string GetBundleIdentifier()
    {
        return "com.example.runner";
    }

    public static string GetVersionString()
    {
        return "1.0";
    }
}
