// Stand-in for the native device check: a field says whether the device counts as jailbroken: no, unless a caller sets it.
public static class PluginsUtils
{
    public static bool IsJailbroken = false;
}
