/*
 * Builds the main menu page's whole view tree in code instead of XAML. A hidden announcement image
 * sits above two alternative layouts, landscape (hidden at start) and portrait (shown at start),
 * all stacked inside one ScrollView. Each layout layers a content stack over a background image.
 * The content stack holds a tablet grid and a phone grid, both made of empty cells at even rows
 * and columns, split by 10-unit black separators at odd ones. The helpers set Grid row and column
 * values before each element is added, so adding a child to a grid places it.
 */
using Plugin.LatestVersion;
using Plugin.StoreReview;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.View
{
    public partial class MainMenu : ContentPage, Control.IGameControllerArray
    {
        /// <summary>
        /// The page content is sv, which wraps svstk; svstk stacks the announcement, the landscape
        /// grid and the portrait grid in that order.
        /// </summary>
        private ScrollView sv;
        private StackLayout svstk;
        private StackLayout anoucementStack;
        private Image imgAnnoucement;
        private Grid gridHorizontal;
        private Grid gridHorizontalTablet;
        private Grid rowOne;
        private StackLayout rowOneOne;
        private StackLayout rowOneTwo;
        private Grid rowTwo;
        private StackLayout rowTwoOne;
        private StackLayout rowTwoTwo;
        private Grid rowThree;
        private StackLayout rowThreeOne;
        private StackLayout rowThreeTwo;
        /// <summary>
        /// Landscape phone grid is 3 rows by 7 columns, with four cells per content row at columns
        /// 0, 2, 4 and 6.
        /// </summary>
        private Grid gridHorizontalPhone;
        private StackLayout rowOneOnePhone;
        private StackLayout rowOneTwoPhone;
        private StackLayout rowOneThreePhone;
        private StackLayout rowOneFourPhone;
        private StackLayout rowTwoOnePhone;
        private StackLayout rowTwoTwoPhone;
        private StackLayout rowTwoThreePhone;
        private StackLayout rowTwoFourPhone;
        private Grid gridVertical;
        private Grid gridVerticalTablet;
        private Grid rowOneVert;
        private StackLayout rowOneOneVert;
        private StackLayout rowOneTwoVert;
        private Grid rowTwoVert;
        private StackLayout rowTwoOneVert;
        private StackLayout rowTwoTwoVert;
        private Grid rowThreeVert;
        private StackLayout rowThreeOneVert;
        private StackLayout rowThreeTwoVert;
        private Grid rowFourVert;
        private StackLayout rowFourOneVert;
        private StackLayout rowFourTwoVert;
        /// <summary>
        /// Portrait phone grid is 7 rows by 3 columns, with two cells per content row at columns 0
        /// and 2.
        /// </summary>
        private Grid gridVerticalPhone;
        private StackLayout rowOneOnePhoneVert;
        private StackLayout rowOneTwoPhoneVert;
        private StackLayout rowTwoOnePhoneVert;
        private StackLayout rowTwoTwoPhoneVert;
        private StackLayout rowThreeOnePhoneVert;
        private StackLayout rowThreeTwoPhoneVert;
        private StackLayout rowFourOnePhoneVert;
        private StackLayout rowFourTwoPhoneVert;

        public void Dispose()
        {
            // The null-conditional call makes this a no-op when GameControllerArray is unset.
            GameControllerArray?.ClearRows();

        }

        /// <summary>
        /// gridVerticalPhone must be assigned before AddPhoneVerticalRow and
        /// AddPhoneVerticalSeparatorRow run, because both add to that field.
        /// </summary>
        private void InitializeComponent()
        {
            imgAnnoucement = new Image { Aspect = Aspect.AspectFit };
            anoucementStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false
            };
            anoucementStack.Children.Add(imgAnnoucement);

            // Landscape layout
            var horizontalBackground = CreateBackground("menu_tablet_horizontal.jpg");

            rowOneOne = CreateCell(0, 0);
            rowOneTwo = CreateCell(0, 2);
            rowOne = CreateSplitRow(0, rowOneOne, rowOneTwo);
            rowTwoOne = CreateCell(0, 0);
            rowTwoTwo = CreateCell(0, 2);
            rowTwo = CreateSplitRow(2, rowTwoOne, rowTwoTwo);
            rowThreeOne = CreateCell(0, 0);
            rowThreeTwo = CreateCell(0, 2);
            rowThree = CreateSplitRow(4, rowThreeOne, rowThreeTwo);

            gridHorizontalTablet = CreateMenuGrid();
            AddAlternatingRows(gridHorizontalTablet, 5);
            gridHorizontalTablet.Children.Add(rowOne);
            gridHorizontalTablet.Children.Add(CreateSeparator(1, 0));
            gridHorizontalTablet.Children.Add(rowTwo);
            gridHorizontalTablet.Children.Add(CreateSeparator(3, 0));
            gridHorizontalTablet.Children.Add(rowThree);

            gridHorizontalPhone = CreateMenuGrid();
            AddAlternatingRows(gridHorizontalPhone, 3);
            AddAlternatingColumns(gridHorizontalPhone, 7);
            rowOneOnePhone = CreateCell(0, 0);
            rowOneTwoPhone = CreateCell(0, 2);
            rowOneThreePhone = CreateCell(0, 4);
            rowOneFourPhone = CreateCell(0, 6);
            gridHorizontalPhone.Children.Add(rowOneOnePhone);
            gridHorizontalPhone.Children.Add(CreateSeparator(0, 1));
            gridHorizontalPhone.Children.Add(rowOneTwoPhone);
            gridHorizontalPhone.Children.Add(CreateSeparator(0, 3));
            gridHorizontalPhone.Children.Add(rowOneThreePhone);
            gridHorizontalPhone.Children.Add(CreateSeparator(0, 5));
            gridHorizontalPhone.Children.Add(rowOneFourPhone);
            for (int column = 0; column < 7; column++)
            {
                gridHorizontalPhone.Children.Add(CreateSeparator(1, column));
            }
            rowTwoOnePhone = CreateCell(2, 0);
            rowTwoTwoPhone = CreateCell(2, 2);
            rowTwoThreePhone = CreateCell(2, 4);
            rowTwoFourPhone = CreateCell(2, 6);
            gridHorizontalPhone.Children.Add(rowTwoOnePhone);
            gridHorizontalPhone.Children.Add(CreateSeparator(2, 1));
            gridHorizontalPhone.Children.Add(rowTwoTwoPhone);
            gridHorizontalPhone.Children.Add(CreateSeparator(2, 3));
            gridHorizontalPhone.Children.Add(rowTwoThreePhone);
            gridHorizontalPhone.Children.Add(CreateSeparator(2, 5));
            gridHorizontalPhone.Children.Add(rowTwoFourPhone);

            var horizontalContent = CreateContentStack();
            horizontalContent.Children.Add(gridHorizontalTablet);
            horizontalContent.Children.Add(gridHorizontalPhone);

            gridHorizontal = new Grid
            {
                IsVisible = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            gridHorizontal.Children.Add(horizontalBackground);
            gridHorizontal.Children.Add(horizontalContent);

            // Portrait layout
            var verticalBackground = CreateBackground("menu_tablet_vertical.jpg");

            rowOneOneVert = CreateCell(0, 0);
            rowOneTwoVert = CreateCell(0, 2);
            rowOneVert = CreateSplitRow(0, rowOneOneVert, rowOneTwoVert);
            rowTwoOneVert = CreateCell(0, 0);
            rowTwoTwoVert = CreateCell(0, 2);
            rowTwoVert = CreateSplitRow(2, rowTwoOneVert, rowTwoTwoVert);
            rowThreeOneVert = CreateCell(0, 0);
            rowThreeTwoVert = CreateCell(0, 2);
            rowThreeVert = CreateSplitRow(4, rowThreeOneVert, rowThreeTwoVert);
            rowFourOneVert = CreateCell(0, 0);
            rowFourTwoVert = CreateCell(0, 2);
            rowFourVert = CreateSplitRow(6, rowFourOneVert, rowFourTwoVert);

            gridVerticalTablet = CreateMenuGrid();
            AddAlternatingRows(gridVerticalTablet, 7);
            gridVerticalTablet.Children.Add(rowOneVert);
            gridVerticalTablet.Children.Add(CreateSeparator(1, 0));
            gridVerticalTablet.Children.Add(rowTwoVert);
            gridVerticalTablet.Children.Add(CreateSeparator(3, 0));
            gridVerticalTablet.Children.Add(rowThreeVert);
            gridVerticalTablet.Children.Add(CreateSeparator(5, 0));
            gridVerticalTablet.Children.Add(rowFourVert);

            gridVerticalPhone = CreateMenuGrid();
            AddAlternatingRows(gridVerticalPhone, 7);
            AddAlternatingColumns(gridVerticalPhone, 3);
            rowOneOnePhoneVert = CreateCell(0, 0);
            rowOneTwoPhoneVert = CreateCell(0, 2);
            rowTwoOnePhoneVert = CreateCell(2, 0);
            rowTwoTwoPhoneVert = CreateCell(2, 2);
            rowThreeOnePhoneVert = CreateCell(4, 0);
            rowThreeTwoPhoneVert = CreateCell(4, 2);
            rowFourOnePhoneVert = CreateCell(6, 0);
            rowFourTwoPhoneVert = CreateCell(6, 2);
            AddPhoneVerticalRow(rowOneOnePhoneVert, rowOneTwoPhoneVert, 0);
            AddPhoneVerticalSeparatorRow(1);
            AddPhoneVerticalRow(rowTwoOnePhoneVert, rowTwoTwoPhoneVert, 2);
            AddPhoneVerticalSeparatorRow(3);
            AddPhoneVerticalRow(rowThreeOnePhoneVert, rowThreeTwoPhoneVert, 4);
            AddPhoneVerticalSeparatorRow(5);
            AddPhoneVerticalRow(rowFourOnePhoneVert, rowFourTwoPhoneVert, 6);

            var verticalContent = CreateContentStack();
            verticalContent.Children.Add(gridVerticalTablet);
            verticalContent.Children.Add(gridVerticalPhone);

            gridVertical = new Grid
            {
                IsVisible = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            gridVertical.Children.Add(verticalBackground);
            gridVertical.Children.Add(verticalContent);

            svstk = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(0),
                Spacing = 0,
                Padding = new Thickness(0)
            };
            svstk.Children.Add(anoucementStack);
            svstk.Children.Add(gridHorizontal);
            svstk.Children.Add(gridVertical);

            sv = new ScrollView { Content = svstk };
            Content = sv;
        }

        /// <summary>
        /// The two cells already carry their own row and column from CreateCell, so row only
        /// positions the separator; for example, row 2 puts it at (2, 1) between the cells.
        /// </summary>
        private void AddPhoneVerticalRow(StackLayout left, StackLayout right, int row)
        {
            gridVerticalPhone.Children.Add(left);
            gridVerticalPhone.Children.Add(CreateSeparator(row, 1));
            gridVerticalPhone.Children.Add(right);
        }

        private void AddPhoneVerticalSeparatorRow(int row)
        {
            // Fills every column of the separator row so the black line runs the full width.
            for (int column = 0; column < 3; column++)
            {
                gridVerticalPhone.Children.Add(CreateSeparator(row, column));
            }
        }

        private static StackLayout CreateBackground(string imageFile)
        {
            var background = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // Background and content stack both go in cell (0, 0) of the outer grid, so the
            // content stack, added later, is drawn over the image.
            Grid.SetRow(background, 0);
            Grid.SetColumn(background, 0);
            background.Children.Add(new Image
            {
                Source = imageFile,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.AspectFill
            });
            return background;
        }

        private static StackLayout CreateContentStack()
        {
            var content = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };
            Grid.SetRow(content, 0);
            Grid.SetColumn(content, 0);
            return content;
        }

        private static Grid CreateMenuGrid()
        {
            return new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
        }

        private static Grid CreateSplitRow(int row, StackLayout left, StackLayout right)
        {
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 0
            };
            // The split row is itself placed in the tablet grid at the given row and column 0, and
            // its inner grid has star, 10, star columns.
            Grid.SetRow(grid, row);
            Grid.SetColumn(grid, 0);
            AddAlternatingColumns(grid, 3);
            grid.Children.Add(left);
            // The separator takes inner column 1, between the two cells.
            grid.Children.Add(CreateSeparator(0, 1));
            grid.Children.Add(right);
            return grid;
        }

        /// <summary>
        /// The row and column are attached properties; they take effect only once the cell is added
        /// to a Grid.
        /// </summary>
        private static StackLayout CreateCell(int row, int column)
        {
            var cell = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            Grid.SetRow(cell, row);
            Grid.SetColumn(cell, column);
            return cell;
        }

        private static StackLayout CreateSeparator(int row, int column)
        {
            var separator = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Black
            };
            Grid.SetRow(separator, row);
            Grid.SetColumn(separator, column);
            return separator;
        }

        private static void AddAlternatingRows(Grid grid, int count)
        {
            for (int index = 0; index < count; index++)
            {
                // Even indexes get star height and odd ones 10 units; with count 5 this gives
                // star, 10, star, 10, star, so content rows are 0, 2 and 4 and separators 1 and 3.
                grid.RowDefinitions.Add(new RowDefinition { Height = index % 2 == 0 ? GridLength.Star : new GridLength(10) });
            }
        }

        private static void AddAlternatingColumns(Grid grid, int count)
        {
            for (int index = 0; index < count; index++)
            {
                // Same pattern for widths; count 7 gives content columns 0, 2, 4 and 6 with
                // 10-unit separators at 1, 3 and 5.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = index % 2 == 0 ? GridLength.Star : new GridLength(10) });
            }
        }
    }
}
