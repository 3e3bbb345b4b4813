/*
 * Builds a Xamarin.Forms DataTemplate for list rows whose columns are set up through parallel
 * per-column flag arrays. The constructor fixes the column count and centres every column's text.
 * Callers then assign IsImage, IsText, IsPotential and IsBadge, each at least Count long, along
 * with PercentBar and the optional press handlers, before any cell is created. Each cell is a
 * horizontal StackLayout with one child chosen per column. Each child is bound by index to
 * list-valued properties of the row's binding context, such as Text[i] and Width[i].
 */
using BLM21.Control;
using BLM21.View;
using LegacyCore;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.Renderer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class ResponsiveDataTemplate
    {
        /// <summary>
        /// Column count, fixed by the constructor; it sizes TextAlignments and bounds the loop in
        /// Build.
        /// </summary>
        int Count { get; set; }

        public bool[] IsImage { get; set; }

        /// <summary>
        /// Index of the column drawn as a progress bar. It is tested only after IsImage, so an
        /// image column at this index stays an image. The default 0 turns column 0 into the bar
        /// unless that column is flagged as an image, and any value outside 0..Count-1 matches no
        /// column.
        /// </summary>
        public int PercentBar { get; set; }

        public bool[] IsText { get; set; }

        public bool[] IsBadge { get; set; }

        public bool[] IsPotential { get; set; }

        /// <summary>
        /// When true, every potential widget gets SetShort called after SetSmall.
        /// </summary>
        public bool IsShortPotential { get; set; } = false;

        public int RowHeight { get; set; }

        public TextAlignment[] TextAlignments { get; set; }

        /// <summary>
        /// Handlers are wired only through the first column's label; a null handler is skipped.
        /// </summary>
        public Action<object> LongPress { get; set; }

        public Action<object> Press { get; set; }

        /// <summary>
        /// Only TextAlignments is allocated here. The flag arrays stay null until assigned, and
        /// Build indexes them for every column, so they must be set before cells are created.
        /// </summary>
        public ResponsiveDataTemplate(int count)
        {
            Count = count;
            TextAlignments = new TextAlignment[count];
            for (int a = 0; a < count; a++)
            {
                // Centre is the default; callers overwrite individual entries afterwards.
                TextAlignments[a] = TextAlignment.Center;
            }
        }

        public DataTemplate Build()
        {
            // The factory closure reads this object's properties each time a cell is created, not
            // when Build returns, so changes made to the flags later affect cells created
            // afterwards.
            return new DataTemplate(() =>
            {
                StackLayout vr = new StackLayout() { Orientation = StackOrientation.Horizontal, Spacing = 0 };
                // The row background is bound to the item's BackgroundColor, so each row's colour
                // comes from its data.
                vr.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColor");
                // The branch order sets precedence for each column: image, then percent bar, then
                // potential, then badge, then plain text. A column flagged as several kinds gets
                // only the first matching one.
                for (int a = 0; a < Count; a++)
                {
                    if (IsImage[a])
                    {
                        StackLayout itsIcon = new StackLayout() { Orientation = StackOrientation.Horizontal, Spacing = 5, Margin = 0, Padding = 0 };
                        Image logosIcons = new Image();
                        // With text, the icon gets a right margin to separate it from the label
                        // added below it. Without text, the container centres the lone icon
                        // instead.
                        if (IsText[a])
                        {
                            itsIcon.SetBinding(VisualElement.WidthRequestProperty, "Width[" + a + "]");
                            logosIcons.Margin = new Thickness(0, 0, 5, 0);
                        }
                        else
                        {
                            itsIcon.SetBinding(VisualElement.WidthRequestProperty, "Width[" + a + "]");
                            itsIcon.HorizontalOptions = LayoutOptions.CenterAndExpand;
                        }
                        // The icon width is fixed at 15 whatever width the column is bound to.
                        logosIcons.WidthRequest = 15;
                        logosIcons.SetBinding(Image.SourceProperty, "Images[" + a + "]");
                        logosIcons.Aspect = Aspect.AspectFit;
                        logosIcons.VerticalOptions = LayoutOptions.CenterAndExpand;
                        itsIcon.Children.Add(logosIcons);
                        vr.Children.Add(itsIcon);
                        // The label goes into the icon's container, so the image and the text
                        // together share the width bound to Width[a].
                        if (IsImage[a] && IsText[a])
                        {
                            DataLabel DataLabel = new DataLabel();
                            DataLabel.SetBinding(Label.TextColorProperty, "TextColor[" + a + "]");
                            DataLabel.SetBinding(Label.TextProperty, "Text[" + a + "]");
                            DataLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                            DataLabel.FontSize = Controller.Theme.TextSize;
                            DataLabel.SetBinding(Label.FontAttributesProperty, "FontAttributesList[" + a + "]");
                            DataLabel.HorizontalTextAlignment = TextAlignments[a];
                            DataLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                            // Press handlers are attached only for column 0, and only when that
                            // column yields a label. Rows whose first column is a bar, potential
                            // or badge get none. Both handlers receive the whole row vr along with
                            // the label.
                            if (a == 0)
                            {
                                if (LongPress != null)
                                {
                                    LayoutFactory.SetLongPress(vr, LongPress, DataLabel);
                                }
                                if (Press != null)
                                {
                                    LayoutFactory.SetPress(vr, Press, DataLabel);
                                }
                            }
                            itsIcon.Children.Add(DataLabel);
                        }
                    }
                    else if (a == PercentBar)
                    {
                        StackLayout its = new StackLayout();
                        its.SetBinding(VisualElement.WidthRequestProperty, "Width[" + a + "]");
                        its.VerticalOptions = LayoutOptions.CenterAndExpand;
                        // A grey track 8 high whose width follows the column's Width binding.
                        Frame frame = new Frame
                        {
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            CornerRadius = 3,
                            Padding = 0,
                            Margin = 0,
                            HasShadow = false,
                            HeightRequest = 8,
                            BackgroundColor = Color.LightGray
                        };
                        frame.SetBinding(VisualElement.WidthRequestProperty, "Width[" + a + "]");
                        Grid grid = new Grid
                        {
                            Padding = 0,
                            Margin = 0,
                            VerticalOptions = LayoutOptions.EndAndExpand,
                            RowSpacing = 0,
                            ColumnSpacing = 0
                        };
                        grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                        Frame frame2 = new Frame() { Padding = 0, Margin = 0, HasShadow = false, HeightRequest = 8, CornerRadius = 3, HorizontalOptions = LayoutOptions.StartAndExpand };
                        // The fill width is bound to PercentBarValue as an absolute width, not a
                        // fraction. PercentBarValue and PercentBarColor are not indexed, so a
                        // template supports one bar per row.
                        frame2.SetBinding(VisualElement.WidthRequestProperty, "PercentBarValue");
                        frame2.SetBinding(VisualElement.BackgroundColorProperty, "PercentBarColor");
                        frame.Content = frame2;
                        its.Children.Add(frame);

                        vr.Children.Add(its);
                    }
                    else if (IsPotential[a])
                    {
                        StackLayout its = new StackLayout();
                        its.SetBinding(VisualElement.WidthRequestProperty, "Width[" + a + "]");
                        its.VerticalOptions = LayoutOptions.CenterAndExpand;
                        PotentialView pv = new PotentialView() { HorizontalOptions = LayoutOptions.CenterAndExpand };
                        pv.SetSmall();
                        // Ten colours per column, at indices a*10 through a*10+9. For a = 2, the
                        // bindings read MotivationColor[20] through MotivationColor[29], so the
                        // source list needs ten entries for each column up to the last potential
                        // column.
                        pv.SetBinding(PotentialView.ColorOneProperty, "MotivationColor[" + (a * 10) + "]");
                        pv.SetBinding(PotentialView.ColorTwoProperty, "MotivationColor[" + (a * 10 + 1) + "]");
                        pv.SetBinding(PotentialView.ColorThreeProperty, "MotivationColor[" + (a * 10 + 2) + "]");
                        pv.SetBinding(PotentialView.ColorFourProperty, "MotivationColor[" + (a * 10 + 3) + "]");
                        pv.SetBinding(PotentialView.ColorFiveProperty, "MotivationColor[" + (a * 10 + 4) + "]");
                        pv.SetBinding(PotentialView.ColorSixProperty, "MotivationColor[" + (a * 10 + 5) + "]");
                        pv.SetBinding(PotentialView.ColorSevenProperty, "MotivationColor[" + (a * 10 + 6) + "]");
                        pv.SetBinding(PotentialView.ColorEightProperty, "MotivationColor[" + (a * 10 + 7) + "]");
                        pv.SetBinding(PotentialView.ColorNineProperty, "MotivationColor[" + (a * 10 + 8) + "]");
                        pv.SetBinding(PotentialView.ColorTenProperty, "MotivationColor[" + (a * 10 + 9) + "]");
                        // Visibility is bound per column, so single rows can hide the widget while
                        // its wrapper keeps the column width.
                        pv.SetBinding(VisualElement.IsVisibleProperty, "PotentialsVisible[" + a + "]");
                        if (IsShortPotential)
                        {
                            pv.SetShort();
                        }
                        its.Children.Add(pv);
                        vr.Children.Add(its);
                    }
                    else if (IsBadge[a])
                    {
                        StackLayout its = new StackLayout();
                        its.SetBinding(VisualElement.WidthRequestProperty, "Width[" + a + "]");
                        its.VerticalOptions = LayoutOptions.CenterAndExpand;
                        // A rounded pill sized to its content and centred in the column. Its fill
                        // comes from Badges[a] and its text colour from BadgesText[a].
                        Frame frame = new Frame()
                        {
                            HasShadow = false,
                            CornerRadius = 8,
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Center,
                            IsClippedToBounds = true,
                            Padding = new Thickness(6, 3),
                            Margin = 0
                        };
                        frame.SetBinding(VisualElement.BackgroundColorProperty, "Badges[" + a + "]");
                        DataLabel DataLabel = new DataLabel();
                        DataLabel.SetBinding(Label.TextColorProperty, "BadgesText[" + a + "]");
                        DataLabel.SetBinding(Label.TextProperty, "Text[" + a + "]");
                        DataLabel.VerticalOptions = LayoutOptions.Center;
                        DataLabel.SetBinding(Label.FontAttributesProperty, "FontAttributesList[" + a + "]");
                        DataLabel.VerticalTextAlignment = TextAlignment.Center;
                        DataLabel.FontSize = Controller.Theme.TextSize;
                        DataLabel.HorizontalTextAlignment = TextAlignments[a];
                        frame.Content = DataLabel;
                        its.Children.Add(frame);
                        vr.Children.Add(its);
                    }
                    else if (!IsImage[a] || IsText[a])
                    {
                        DataLabel DataLabel = new DataLabel();
                        DataLabel.SetBinding(Label.TextColorProperty, "TextColor[" + a + "]");
                        DataLabel.SetBinding(Label.TextProperty, "Text[" + a + "]");
                        DataLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                        DataLabel.FontSize = Controller.Theme.TextSize;
                        // Here the width is bound on the label itself, whereas the other kinds
                        // bind it on a wrapping StackLayout.
                        DataLabel.SetBinding(VisualElement.WidthRequestProperty, "Width[" + a + "]");
                        DataLabel.SetBinding(Label.FontAttributesProperty, "FontAttributesList[" + a + "]");
                        DataLabel.HorizontalTextAlignment = TextAlignments[a];
                        vr.Children.Add(DataLabel);
                        if (a == 0)
                        {
                            if (LongPress != null)
                            {
                                LayoutFactory.SetLongPress(vr, LongPress, DataLabel);
                            }
                            if (Press != null)
                            {
                                LayoutFactory.SetPress(vr, Press, DataLabel);
                            }
                        }
                    }
                }
                // The finished row is wrapped in a CustomViewCell, which becomes the cell created
                // for each item.
                return new CustomViewCell() { View = vr };
            });
        }
    }
}
