/*
 * Builds a cell template whose views bind by index into each row item, so the bound item must
 * support an indexer, such as a list of values. Each of the Count columns becomes a fixed-width
 * horizontal stack. The stack holds an optional image followed by one badge, percent bar or label.
 * Each *RowIndex list holds pairs: the first element is a column and the second is the item index
 * to bind. Properties are read each time a cell is created, not when Build is called, so later
 * changes affect cells created afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace BLM21.Renderer
{
    public class CustomDataTemplate
    {
        /// <summary>
        /// Number of columns; Width and TextAlignment need at least this many entries.
        /// </summary>
        private int Count { get; set; }

        public TextAlignment[] TextAlignment { get; set; }
        public int[] Width { get; set; }
        public int TextSize { get; set; }
        public int RowHeight { get; set; }

        private bool IsRowEven { get; set; }

        public List<List<string>> Images { get; set; }
        public List<int[]> ImagesRowIndex { get; set; }

        public List<List<string>> Badges { get; set; }
        public List<int[]> BadgesRowIndex { get; set; }
        public List<List<string>> BadgesColor { get; set; }
        public List<int[]> BadgesColorRowIndex { get; set; }
        public int FontAttributesRowIndex { get; set; }
        public int BackgroundColorIndex { get; set; }
        public List<int> PercentRowIndex { get; set; }
        public Color TextColor { get; set; }

        public CustomDataTemplate(int count)
        {
            Count = count;
        }

        public DataTemplate Build()
        {
            return new DataTemplate(() =>
            {
                StackLayout global = new StackLayout();

                global.Orientation = StackOrientation.Horizontal;
                global.Spacing = 0;

                // A negative index turns off the bound background. The default of 0 binds item
                // [0].
                if (BackgroundColorIndex >= 0)
                {
                    global.SetBinding(VisualElement.BackgroundColorProperty, new Binding($"[{BackgroundColorIndex}]"));
                }

                for (int i = 0; i < Count; i++)
                {
                    StackLayout copy = new StackLayout();
                    copy.Orientation = StackOrientation.Horizontal;
                    copy.WidthRequest = Width[i];
                    copy.VerticalOptions = LayoutOptions.Center;


                    // The image comes before whatever else the column shows. A column named by no
                    // pair, or by two or more pairs, gets no image.
                    if(ImagesRowIndex.Count(x => x[0] == i) == 1)
                    {
                        var index = ImagesRowIndex.IndexOf(ImagesRowIndex.First(x => x[0] == i));
                        var imgRow = ImagesRowIndex[index][1];

                        StackLayout imgStack = new StackLayout();
                        // The image takes a quarter of the column width and half the row height.
                        // For example, Width 200 and RowHeight 40 give 50 and 20.
                        imgStack.WidthRequest = Convert.ToInt32(Width[i] * 0.25f);

                        Image img = new Image();
                        img.HeightRequest = Convert.ToInt32(RowHeight * 0.5f);

                        img.SetBinding(Image.SourceProperty, new Binding("[" + imgRow + "]"));

                        img.Aspect = Aspect.AspectFit;
                        img.HorizontalOptions = LayoutOptions.CenterAndExpand;
                        imgStack.Children.Add(img);

                        copy.Children.Add(imgStack);
                    }

                    // As with images, a badge needs exactly one matching pair. Badges take
                    // priority over the percent bar and the label for that column.
                    if (BadgesRowIndex.Count(x => x[0] == i) == 1)
                    {
                        var index = BadgesRowIndex.IndexOf(BadgesRowIndex.First(x => x[0] == i));
                        var indexy = BadgesRowIndex[index][1];

                        Badge badge = new Badge();
                        // The badge text is bound to the column's own index, not to the pair's
                        // second element.
                        badge.SetBinding(Badge.TextProperty, new Binding($"[{i}]"));
                        // The font size is set only when a color pair exists. Otherwise the badge
                        // keeps its default size and gets white text.
                        if(BadgesColorRowIndex.Count(x=>x[0] == i) == 1)
                        {
                            var index_bis = BadgesColorRowIndex.IndexOf(BadgesColorRowIndex.First(x => x[0] == i));
                            var indexy_bis = BadgesColorRowIndex[index_bis][1];

                            badge.SetBinding(Badge.TextColorProperty, new Binding($"[{indexy_bis}]"));
                            badge.FontSize = TextSize;
                        }
                        else
                        {
                            badge.TextColor = Color.White;
                        }
                        badge.VerticalOptions = LayoutOptions.Center;
                        // Background and border are bound to the same item value, so the outline
                        // matches the fill.
                        badge.SetBinding(Badge.BackgroundColorProperty, new Binding($"[{indexy}]"));
                        badge.SetBinding(Badge.BorderColorProperty, new Binding($"[{indexy}]"));
                        badge.HorizontalOptions = LayoutOptions.CenterAndExpand;
                        copy.Children.Add(badge);
                    }
                    else if(PercentRowIndex.Count(x => x == i) == 1)
                    {
                        // Used only for columns listed exactly once in PercentRowIndex that do not
                        // already hold a badge.
                        StackLayout pb = new StackLayout();

                        pb.Orientation = StackOrientation.Horizontal;
                        pb.VerticalOptions = LayoutOptions.FillAndExpand;
                        pb.HorizontalOptions = LayoutOptions.FillAndExpand;

                        var p = new PercentBar();
                        p.HorizontalOptions = LayoutOptions.Center;
                        p.VerticalOptions = LayoutOptions.Center;

                        p.SetBinding(PercentBar.ProgressProperty, new Binding("60"));

                        p.EndText = "";
                        p.StartText = "";
                        p.SetProgress();

                        pb.Children.Add(p);

                        copy.Children.Add(pb);
                    }
                    else
                    {
                        // Fallback label, bound to the column index and aligned by
                        // TextAlignment[i].
                        Label label = new Label();
                        label.HorizontalTextAlignment = TextAlignment[i];
                        label.VerticalOptions = LayoutOptions.CenterAndExpand;
                        label.HorizontalOptions = LayoutOptions.FillAndExpand;
                        label.Margin = new Thickness(5, 0, 5, 0);
                        label.VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center;
                        label.FontSize = TextSize;
                        label.TextColor = TextColor;

                        label.SetBinding(Label.TextProperty, new Binding($"[{i}]"));

                        // As with the background, a negative index leaves the font attributes
                        // unbound. The default of 0 binds item [0].
                        if (FontAttributesRowIndex >= 0)
                        {
                            label.SetBinding(Label.FontAttributesProperty, new Binding($"[{FontAttributesRowIndex}]"));
                        }

                        copy.Children.Add(label);
                    }

                    global.Children.Add(copy);
                }

                // Each invocation builds a fresh cell, so no views are shared between rows.
                return new ViewCell
                {
                    View = global
                };
            });
        }
    }
}
