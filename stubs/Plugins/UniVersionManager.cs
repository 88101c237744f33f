// Stand-in for the UniVersionManager plugin: the app's version string.
using UnityEngine;

public static class UniVersionManager
{
    public static string GetVersion()
    {
        return Application.version;
    }
}
