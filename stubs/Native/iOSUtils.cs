// Stand-in for the native app-info plugin: bundle id and version come from fields the host may set.
public static class iOSUtils
{
    public static string bundleIdentifier = "com.example.runner";
    public static string versionString = "1.0";

    public static string GetBundleIdentifier()
    {
        return bundleIdentifier;
    }

    public static string GetVersionString()
    {
        return versionString;
    }
}
