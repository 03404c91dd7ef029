// The Android resource ids the app reads, as Xamarin.Android generates them from Resources/.
namespace MillTogether.Droid
{
    public partial class Resource
    {
        public partial class Layout
        {
            // aapt numbers resources 0x7fTTNNNN: type 03 is layout, entries in name order.
            public const int Tabbar = 2130903040;
            public const int Toolbar = 2130903041;
        }
    }
}
