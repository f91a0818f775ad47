// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms (Unity's social API, not rebuilt
// here): Social hands every call on to the active platform (set by PlayGamesPlatform.Activate).
// Also declarations of the Unity namespaces the scripts import but do not use.
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(System.Action<bool> callback);
        bool authenticated { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, System.Action<bool> callback);
        void ReportProgress(string achievementID, double progress, System.Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active { get; set; }

        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportScore(long score, string board, System.Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        public static void ReportProgress(string achievementID, double progress, System.Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }
    }
}

namespace UnityEngine.Networking
{
    // A namespace only reaches other assemblies through a type in it.
    class NamespaceMarker { }
}

namespace UnityEngine.SceneManagement
{
    class NamespaceMarker { }
}
