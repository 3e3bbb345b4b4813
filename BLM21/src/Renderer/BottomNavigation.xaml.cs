/*
 * A bottom tab bar that makes one bold, centred CustomLabel per page name, keeps them in Labels in
 * the order given, and colours the active one with the theme's main text colour and the rest with
 * its light text colour. Call AddPages before any index-based method, because SetOnClick, Click,
 * SetActive, SetVisibility and GetLabel all index Labels by page position.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.Renderer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottomNavigation : ContentView
    {
        /// <summary>
        /// Page index N in every public method is Labels[N], the Nth name passed to AddPages.
        /// </summary>
        private List<CustomLabel> Labels { get; set; }
        public int Active { get; set; }

        public BottomNavigation()
        {
            InitializeComponent();
            Labels = new List<CustomLabel>();
            stk.BackgroundColor = Control.Controller.Theme.ItemColor;
            // Bottom padding comes from the app's BottomMargin so the labels sit above that
            // reserved space.
            stk.Padding = new Thickness(0, 0, 0, Control.Controller.App.BottomMargin);
        }

        public void AddPages(string pageOne, string pageTwo, string pageThree = null, string pageFour = null)
        {
            List<string> pages = new List<string>();
            pages.Add(pageOne);
            pages.Add(pageTwo);
            if (pageThree != null) pages.Add(pageThree);
            if (pageFour != null) pages.Add(pageFour);
            AddPages(pages);
        }

        public void AddPages(List<string> pages)
        {
            foreach (var item in pages)
            {
                var lbl = SetLabel(item);
                Labels.Add(lbl);
                stk.Children.Add(lbl);
            }
            // Highlights the first page. An empty list throws here, since Labels[0] does not
            // exist.
            SetLabelActive(Labels[0]);
        }

        CustomLabel SetLabel(string text)
        {
            return new CustomLabel()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 18,
                Padding = new Thickness(0, 10),
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = text
            };
        }

        /// <summary>
        /// The handler captures page, so Labels[page] must already exist. With highlight false, the
        /// action runs but the colours stay as they were.
        /// </summary>
        public void SetOnClick(int page, Action action, bool highlight = true)
        {
            Labels[page].OnClick = () =>
            {
                action?.Invoke();
                if (highlight) SetLabelActive(Labels[page]);
            };
        }

        public void Click(int page)
        {
            // Active is set only by Click and SetActive, not by the handler itself.
            Active = page;
            Labels[page].OnClick?.Invoke();
        }

        /// <summary>
        /// Matches by Text rather than by reference, so two pages with the same name are
        /// highlighted together.
        /// </summary>
        void SetLabelActive(Label lbl)
        {
            foreach (var item in Labels)
            {
                if (item.Text == lbl.Text)
                {
                    item.TextColor = Control.Controller.Theme.MainTextColor;
                }
                else
                {
                    item.TextColor = Control.Controller.Theme.LightTextColor;
                }
            }
        }

        /// <summary>
        /// Active keeps its value here; only the colours change.
        /// </summary>
        public void SetAllInactive()
        {
            foreach (var item in Labels)
            {
                item.TextColor = Control.Controller.Theme.LightTextColor;
            }
        }

        public void SetVisibility(int page, bool isVisible)
        {
            Labels[page].IsVisible = isVisible;
        }

        /// <summary>
        /// Moves the highlight without running the page's action.
        /// </summary>
        public void SetActive(int page)
        {
            Active = page;
            SetLabelActive(Labels[page]);
        }

        public CustomLabel GetLabel(int page)
        {
            return Labels[page];
        }
    }
}
