using Xamarin.Forms;

namespace BLM21.Renderer
{
    /// <summary>
    /// ListView whose over-scroll bounce can be turned off by the platform renderer.
    /// </summary>
    public class CustomListView : ListView
    {
        public static readonly BindableProperty IsBounceEnabledProperty = BindableProperty.Create("IsBounceEnabled", typeof(bool), typeof(CustomListView), true);
        public bool IsBounceEnabled
        {
            get { return (bool)GetValue(IsBounceEnabledProperty); }
            set { SetValue(IsBounceEnabledProperty, value); }
        }

        public CustomListView(ListViewCachingStrategy strategy) : base(strategy)
        {
        }
    }
}
