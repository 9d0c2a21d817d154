// Stand-in for the DeviceKit analytics helper (DeviceKit.DMP): spending reports are recorded nowhere.
namespace DeviceKit
{
    public static class DMP
    {
        public static void Spend(int price)
        {
        }
    }
}
