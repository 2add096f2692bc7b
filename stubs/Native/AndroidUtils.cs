// Stand-in for the native Android plugin: window focus and version name come from fields the host sets.
public static class AndroidUtils
{
    public static bool hasFocus = true;
    public static string versionName = "1.0";

    public static bool HasFocus()
    {
        return hasFocus;
    }

    public static string GetVersionName()
    {
        return versionName;
    }
}
