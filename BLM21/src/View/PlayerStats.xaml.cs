using Xamarin.Forms.Xaml;

namespace BLM21.View
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class PlayerStats
	{
	}
}
