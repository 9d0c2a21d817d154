// Stand-in for the Firebase Analytics SDK (Firebase.Analytics): records nothing.
namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void SetUserProperty(string name, string property)
        {
        }
    }
}
