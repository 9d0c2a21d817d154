// Stand-in for the ootii Timing namespace (com.ootii.Timing): src only names it in a using line
// (BL/GachaCardInformation.cs), so this just makes the namespace exist.
namespace com.ootii.Timing
{
    internal static class TimingNamespace
    {
    }
}
