// Stand-in for the GREE UniVersionManager plug-in (app version helper): the version is the constant
// below. The game calls it from the global namespace and also imports the plug-in's namespace.
public static class UniVersionManager
{
    public static string GetVersion()
    {
        return GREE.Zeus.CrossPlatform.DeviceAndNetwork.UniVersionManager.AppVersion.Value;
    }
}

namespace GREE.Zeus.CrossPlatform.DeviceAndNetwork.UniVersionManager
{
    public static class AppVersion
    {
        public const string Value = "1.0.0";
    }
}
