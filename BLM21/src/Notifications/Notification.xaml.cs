/*
 * Shows a short notification popup with an icon on a coloured badge and then removes itself.
 * Either constructor takes the label and container colours from Controller.Theme, stores the
 * message, makes a tap on the container remove the page, sets the page input transparent, and
 * fills in the icon and text through the matching Build overload. When the page appears, HidePopup
 * waits two seconds and removes the page from the popup stack. The parameterless constructor only
 * loads the XAML, so the message, icon and colours stay unset.
 */
using System;
using System.Threading.Tasks;
using BLM21.Control;
using BLM21.Enumerable;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;

namespace BLM21.Notifications
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Notification : PopupPage
    {
        /// <summary>
        /// Message of notification
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// Background color of notification
        /// </summary>
        public string BackgroundColor { get; set; }
        /// <summary>
        /// Picks the icon and badge colour in the parameterless Build; any value other than Done or
        /// Warning gets the error icon and the red badge.
        /// </summary>
        public NotificationType Type { get; set; }

        // Constructors
        public Notification()
        {
            InitializeComponent();
        }

        public Notification(string message, NotificationType type)
        {
            InitializeComponent();

            // Set colors
            label.TextColor = Controller.Theme.MainTextColor;
            layout.BackgroundColor = Controller.Theme.ItemColor;


            // Message and Type must be assigned before Build runs, because Build reads both.
            Message = message;
            Type = type;

            // Close popup when container is tapped
            var gesture = new TapGestureRecognizer();
            gesture.Tapped += async (s, e) =>
            {
                await PopupNavigation.RemovePageAsync(this);
            };

            layout.GestureRecognizers.Add(gesture);

            // HidePopup sets this back to false only when removing the page throws.
            InputTransparent = true;

            Build();
        }

        /// <summary>
        /// The caller passes the badge colour and icon source directly instead of a
        /// NotificationType, so Type keeps its default value.
        /// </summary>
        public Notification(string message, Color color, string source)
        {
            InitializeComponent();

            // Set colors
            label.TextColor = Controller.Theme.MainTextColor;
            layout.BackgroundColor = Controller.Theme.ItemColor;

            Message = message;

            // Close popup when container is tapped
            var gesture = new TapGestureRecognizer();
            gesture.Tapped += async (s, e) =>
            {
                await PopupNavigation.RemovePageAsync(this);
            };
            layout.GestureRecognizers.Add(gesture);

            InputTransparent = true;

            Build(color, source);
        }


        private async void Build(Color color, string source)
        {
            // Set image and color
            img.Source = source;
            imgBackground.BackgroundColor = color;

            // Set message
            label.Text = Message;

            await Task.Delay(500);
        }

        private async void Build()
        {
            // Here we can set a image for the notification.
            if (Type == NotificationType.Done)
            {
                img.Source = Controller.GetFile("iccheck2x.png");
                imgBackground.BackgroundColor = Color.FromRgb(92, 188, 110);
            }
            else if (Type == NotificationType.Warning)
            {
                img.Source = Controller.GetFile("icwarning2x.png");
                imgBackground.BackgroundColor = Controller.GetColor(LegacyCore.Utils.Motivation.Normal);
            }
            else
            {
                img.Source = Controller.GetFile("icerror2x.png");
                imgBackground.BackgroundColor = Color.FromRgb(209, 54, 54);
            }

            // Set message
            label.Text = Message;

            await Task.Delay(500);
        }

        /// <summary>
        /// Each appearance starts its own two-second dismissal timer.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Call async Task
            HidePopup();
        }

        private async void HidePopup()
        {
            // Delay 2 seconds
            await Task.Delay(2000);

            // Remove notifications and change status of InputTransparent
            // We change this status because, the popup don't call OnDisappearing() method
            try
            {
                // Any exception from the removal is caught here, so it does not escape this async
                // void method.
                await PopupNavigation.RemovePageAsync(this);
            }
            catch (Exception)
            {
                InputTransparent = false;
            }
        }
    }
}
