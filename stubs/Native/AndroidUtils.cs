// Stand-in for the native Android plugin: window focus is a field, true unless a caller sets it; the version name is this build's.
public static class AndroidUtils
{
    public static bool hasFocus = true;

    public static bool HasFocus()
    {
        return hasFocus;
    }

    public static string GetVersionName()
    {
        return "1.0";
    }
}
