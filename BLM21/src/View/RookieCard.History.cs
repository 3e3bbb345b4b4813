/*
 * Builds the history section of the rookie card by adding one grid row per entry in
 * Rookie.History, in list order. Each row pairs a colored badge naming the transaction kind with a
 * gray label showing the entry's Print text. Both controls take their font size from
 * Controller.Theme.TextSize, and rows are placed into stkHistory.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LegacyCore;
using LegacyCore.Model;
using Rg.Plugins.Popup.Services;
using PCLStorage;
using FFImageLoading.Forms;
using BLM21.Visual;
using BLM21.Control;
using BLM21.Renderer;

namespace BLM21.View
{
    public partial class RookieCard : HLMPage
    {
        private void SetHistory()
        {
            // x is the grid row index and goes up once per entry, so each history entry gets its
            // own row.
            int x = 0;
            foreach (History history in Rookie.History)
            {
                var color = Color.Black;
                // Each transaction kind maps to a fixed badge color, and any kind not listed here
                // falls through to IndianRed; the initial Black is always overwritten.
                if(history.Transaction == LegacyCore.Utils.HistoryTransaction.Option)
                {
                    color = Color.FromHex("#2bbbad");
                }
                else if (history.Transaction == LegacyCore.Utils.HistoryTransaction.Preseason)
                {
                    color = Color.Orange;
                }
                else if (history.Transaction == LegacyCore.Utils.HistoryTransaction.Team)
                {
                    color = Color.FromHex("#4285f4");
                }
                else if (history.Transaction == LegacyCore.Utils.HistoryTransaction.Playoff)
                {
                    color = Color.FromHex("#212121");
                }
                else if (history.Transaction == LegacyCore.Utils.HistoryTransaction.AwardSeason)
                {
                    color = Color.FromHex("#00c851");
                }
                else if (history.Transaction == LegacyCore.Utils.HistoryTransaction.AwardCareer)
                {
                    color = Color.FromHex("#ff3547");
                }
                else
                    color = Color.IndianRed;


                // The badge text is the enum name of the transaction, shown in white on the chosen
                // color.
                var lblType = new Badge()
                {
                    Text = history.Transaction.ToString(),
                    BackgroundColor = color,
                    TextColor = Color.White,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    FontSize = Controller.Theme.TextSize
                };

                var lblContent = new Label()
                {
                    TextColor = Color.Gray,
                    FontSize = Controller.Theme.TextSize,
                    Text = history.Print,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center
                };

                // Add(view, column, row) puts the badge in column 0 and the text in column 1 of
                // the same row; an empty history adds no rows.
                stkHistory.Children.Add(lblType, 0, x);
                stkHistory.Children.Add(lblContent, 1, x);
                x++;
            }
        }
    }
}
