// Stand-in for the Microcharts.Forms package (not served here): the view that holds a chart.
using Xamarin.Forms;

namespace Microcharts.Forms
{
    public class ChartView : View
    {
        public Chart Chart { get; set; }
    }
}
