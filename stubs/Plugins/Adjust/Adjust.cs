// Stand-in for the Adjust ad-tracking SDK (com.adjust.sdk): the Adjust component, its environment and
// events; records nothing.
using UnityEngine;

namespace com.adjust.sdk
{
    public enum AdjustEnvironment
    {
        Sandbox,
        Production,
    }

    public class AdjustEvent
    {
        public AdjustEvent(string eventToken)
        {
        }

        public void setRevenue(double amount, string currency)
        {
        }
    }

    public class Adjust : MonoBehaviour
    {
        public AdjustEnvironment environment = AdjustEnvironment.Sandbox;

        public void AdjustStart()
        {
        }

        public static void trackEvent(AdjustEvent adjustEvent)
        {
        }
    }
}
