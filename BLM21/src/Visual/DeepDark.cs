/*
 * Reuses the whole dark palette and IsDarkTheme flag, changing only ContentColor from (1,1,1) to
 * pure black (0,0,0).
 */
using Xamarin.Forms;

namespace BLM21.Visual
{
    public class DeepDark : DarkTheme
    {
        public DeepDark(bool isSmall) : base(isSmall)
        {
            ContentColor = Color.FromRgb(0, 0, 0);
        }

        
    }
}
