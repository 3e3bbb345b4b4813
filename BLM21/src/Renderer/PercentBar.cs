/*
 * Draws a labelled horizontal percentage bar as a Xamarin.Forms view. Bindable properties hold two
 * label texts, two bar colours, a percent caption and an integer Progress, and the constructor
 * binds most of them to child controls. The split comes from two star-sized columns of xGrid
 * weighted Progress and 100 minus Progress. Those columns are rebuilt only when a SetProgress
 * overload runs, so assigning Progress alone leaves the layout unchanged.
 */
using System;
using System.Linq;
using Xamarin.Forms;

using BLM21.Control;

using LegacyCore.Model;

namespace BLM21.Renderer
{
    public partial class PercentBar : ContentView
        {
        public static readonly BindableProperty StartTextProperty = BindableProperty.Create("StartText", typeof(string), typeof(PercentBar), "Start", BindingMode.TwoWay, null, null, null, null,null);
        public string StartText
        {
            get { return (string)GetValue(StartTextProperty); }
            set { SetValue(StartTextProperty, value); }
        }

        public static readonly BindableProperty EndTextProperty = BindableProperty.Create("EndText", typeof(string), typeof(PercentBar), "End", BindingMode.TwoWay, null, null, null, null,null);
        public string EndText
        {
            get { return (string)GetValue(EndTextProperty); }
            set { SetValue(EndTextProperty, value); }
        }

        public static readonly BindableProperty OutsideColorProperty = BindableProperty.Create("OutsideColor", typeof(Color), typeof(PercentBar), Controller.Theme.PercentBarColor, BindingMode.TwoWay, null, null, null, null,null);
        public Color OutsideColor
        {
            get { return (Color)GetValue(OutsideColorProperty); }
            set { SetValue(OutsideColorProperty, value); }
        }

        /// <summary>
        /// This default is computed once, when the type's static fields are initialised, from the
        /// team active then; later team changes do not alter it.
        /// </summary>
        public static readonly BindableProperty InsideColorProperty = BindableProperty.Create("InsideColor", typeof(Color), typeof(PercentBar), Controller.GetPrimaryColor(SportLeague.Instance.ActiveTeam), BindingMode.TwoWay, null, null, null, null,null);
        public Color InsideColor
        {
            get { return (Color)GetValue(InsideColorProperty); }
            set { SetValue(InsideColorProperty, value); }
        }

        /// <summary>
        /// Percent is a separate caption defaulting to "50", not derived from Progress (default 0),
        /// so callers keep the two in step themselves.
        /// </summary>
        public static readonly BindableProperty PercentProperty = BindableProperty.Create("Percent", typeof(string), typeof(PercentBar), "50", BindingMode.TwoWay, null, null, null, null,null);
        public string Percent
        {
            get { return (string)GetValue(PercentProperty); }
            set { SetValue(PercentProperty, value); }
        }

        public static readonly BindableProperty ProgressProperty = BindableProperty.Create("Progress", typeof(int), typeof(PercentBar), 0, BindingMode.TwoWay, null, null, null, null,null);
        public int Progress
        {
            get { return (int)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }

        public PercentBar()
            {
            InitializeComponent();

            // Each binding uses this view as source, so setting StartText, EndText, the colours or
            // Percent updates the matching child control.
            lblStart.SetBinding(Label.TextProperty, new Binding("StartText", source: this));
            lblEnd.SetBinding(Label.TextProperty, new Binding("EndText", source: this));
            OutsideBar.SetBinding(Frame.BackgroundColorProperty, new Binding("OutsideColor", source: this));
            InsideBar.SetBinding(Frame.BackgroundColorProperty, new Binding("InsideColor", source: this));
            InsideLabel.SetBinding(Label.TextProperty, new Binding("Percent", source: this));

            // Progress still holds its default 0 here, so the columns start as 0* and 100*.
            xGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(Progress, GridUnitType.Star) });
            xGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100 - Progress, GridUnitType.Star) });

            // These are one-time assignments from the theme, not bindings, so later theme changes
            // do not reach the labels.
            lblEnd.TextColor = Controller.UserConfig.Theme.TextColor;
            lblStart.TextColor = Controller.UserConfig.Theme.TextColor;
            lblEnd.FontSize = Controller.Theme.SmallTextSize;
            lblStart.FontSize = Controller.Theme.SmallTextSize;
            // Set through OutsideColor so the binding stays in place; this theme colour shows
            // until OutsideColor changes again.
            OutsideColor = Controller.Theme.PercentBarColor;


            }

        /// <summary>
        /// Call to change bar between 0 and 100 percent
        /// </summary>
        /// <param name="value"></param>
        public void SetProgress(int value)
            {
            // Clamps into 0..100, so SetProgress(130) stores 100 and gives columns 100* and 0*,
            // while SetProgress(-5) stores 0.
            Progress = Math.Max(0,Math.Min(100,value));
            
            //dump the old data out
            xGrid.ColumnDefinitions.Clear();
            //add in the new breakdown
            xGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(Progress, GridUnitType.Star) });
            // The two star weights always sum to 100, so Progress reads directly as a share of
            // width: 30 gives 30* and 70*.
            xGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100 - Progress, GridUnitType.Star) });
            }

        /// <summary>
        /// Call to change the current bar
        /// </summary>
        public void SetProgress(  )
            {
            // Re-clamps the current value, letting this overload apply a Progress set by binding
            // or assignment, which does not resize the columns by itself.
            Progress = Math.Max(0, Math.Min(100, Progress));

            //dump the old data out
            xGrid.ColumnDefinitions.Clear();
            //add in the new breakdown
            xGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(Progress, GridUnitType.Star) });
            xGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100 - Progress, GridUnitType.Star) });
            }

        }
    }
