// Stand-in for the Microcharts package (not served here): the chart models, holding the entries
// and settings that a chart view draws.
using System.Collections.Generic;
using SkiaSharp;

namespace Microcharts
{
    /// <summary>
    /// One value of a chart, with its labels and colour.
    /// </summary>
    public class ChartEntry
    {
        public ChartEntry(float value)
        {
            Value = value;
        }

        public float Value { get; }

        public string Label { get; set; }

        public string ValueLabel { get; set; }

        public SKColor Color { get; set; } = SKColors.Black;
    }

    public abstract class Chart
    {
        public IEnumerable<ChartEntry> Entries { get; set; } = new List<ChartEntry>();

        public SKColor BackgroundColor { get; set; } = SKColors.White;

        public float MaxValue { get; set; }

        public float MinValue { get; set; }

        public float LabelTextSize { get; set; } = 16;
    }

    /// <summary>
    /// The entries joined by a line.
    /// </summary>
    public class LineChart : Chart
    {
        public LineMode LineMode { get; set; } = LineMode.Spline;

        public Orientation LabelOrientation { get; set; }

        public Orientation ValueLabelOrientation { get; set; }
    }

    public enum LineMode
    {
        Straight,
        Spline
    }

    public enum Orientation
    {
        Horizontal,
        Vertical
    }
}
