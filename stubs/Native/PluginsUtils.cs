// Stand-in for the native device check: the host says whether the device counts as jailbroken (no by default).
public static class PluginsUtils
{
    public static bool IsJailbroken = false;
}
