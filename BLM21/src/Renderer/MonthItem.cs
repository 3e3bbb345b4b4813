using BLM21.Control;
using LegacyCore.Model;
using System.Globalization;
using Xamarin.Forms;

namespace BLM21.Renderer
{
    /// <summary>
    /// One month of the calendar's month strip, 120 wide, written in the text colour of the active
    /// team's primary colour; the shown month is bold and the others dimmed.
    /// </summary>
    public class MonthItem : ContentView
    {
        public int Month { get; private set; }

        private Label label;

        public MonthItem(int month, bool active)
        {
            Month = month;
            label = new Label
            {
                Text = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(month).ToUpper(),
                FontSize = 14,
                TextColor = Controller.GetTextColor(Controller.GetPrimaryColor(SportLeague.Instance.ActiveTeam)),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            Content = label;
            WidthRequest = 120;
            Padding = new Thickness(0, 10);
            if (active)
                SetActive();
            else
                SetInactive();
        }

        public void SetActive()
        {
            label.FontAttributes = FontAttributes.Bold;
            label.Opacity = 1;
        }

        public void SetInactive()
        {
            label.FontAttributes = FontAttributes.None;
            label.Opacity = 0.6;
        }
    }
}
