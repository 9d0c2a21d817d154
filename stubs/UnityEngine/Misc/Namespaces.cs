// Stand-in for small parts of the Unity engine namespaces the game imports: UnityEngine.Rendering
// (SplashScreen, shown as already finished). The game only imports UnityEngine.Networking, .Playables,
// .Assertions and .SocialPlatforms, so each holds one plain declared type to make the namespace exist.
namespace UnityEngine.Networking
{
    public class UnityWebRequest { }
}

namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour { }
}

namespace UnityEngine.Rendering
{
    public static class SplashScreen
    {
        public static bool isFinished => true;
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition) { if (!condition) Debug.LogError("Assertion failed");  }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser { bool authenticated { get; } }
}
