/*
 * Shows a themed waiting page and runs an optional callback each time it appears, so callers can
 * start work once the spinner is on screen.
 */
using BLM21.Control;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.View
{
    public partial class Loading : ContentPage
    {
        Action ActionOnAppearing { get; set; }
        public Loading(Action onAppearing = null)
        {
            ActionOnAppearing = onAppearing;
            InitializeComponent();
            BackgroundColor = Controller.Theme.ContentColor;
            wait.Color = Controller.Theme.MainTextColor;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ActionOnAppearing?.Invoke();
        }
    }
}
