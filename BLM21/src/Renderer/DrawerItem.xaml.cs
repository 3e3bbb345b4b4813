/*
 * A side-drawer entry that shows bindable text and an image, colours itself from Controller.Theme,
 * and runs its Tapped action on either a touch tap or a controller A press. It keeps two separate
 * highlight states. Select and Unselect mark the active entry through IsActive and the frame
 * background. GCSelected marks controller focus through the frame border. Update reapplies theme
 * colours and resets the background to ItemColor, so an active entry needs Select again
 * afterwards.
 */
using System;
using BLM21.Control;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace BLM21.Renderer
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DrawerItem : ContentView, IGameController
	{
		/// <summary>
		/// Defaults to "Item". The constructor binds it to the label, so setting Text updates what
		/// is displayed.
		/// </summary>
		public static readonly BindableProperty TextProperty =
			BindableProperty.Create(nameof(Text), typeof(string), typeof(DrawerItem), "Item");

        public string Text
		{
			get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
		}

		public static readonly BindableProperty SourceProperty =
			BindableProperty.Create(nameof(Source), typeof(string), typeof(DrawerItem), "");

        public string Source
        {
            get => (string)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

		/// <summary>
		/// Defaults to true. It is bound to the label's IsVisible, so false hides the text and
		/// leaves only the image.
		/// </summary>
		public static readonly BindableProperty LargeProperty =
            BindableProperty.Create(nameof(Large), typeof(bool), typeof(DrawerItem), true);

        public bool Large
        {
            get => (bool)GetValue(LargeProperty);
            set => SetValue(LargeProperty, value);
        }

        public bool _GCSelected { get; set; }

        /// <summary>
        /// The setter always runs the matching border change, even when the value has not changed.
        /// Setting true twice reapplies the border instead of skipping it.
        /// </summary>
        public bool GCSelected
        {
            get => _GCSelected;
            set
            {
                _GCSelected = value;

                if (value)
                {
                    GCOnSelect();
                }
                else
                {
                    GCOnUnselect();
                }
            }
        }

        public bool IsActive { get; set; }

        public Action Tapped { get; set; }

        public int GCIndex { get; set; }

        public bool GCIsSelectable { get; set; }

		public DrawerItem()
		{
			InitializeComponent();
            GCIsSelectable = true;

            // Each binding uses this view as its source, so it keeps working whatever
            // BindingContext the parent assigns.
            label.SetBinding(Label.TextProperty, new Binding("Text", source: this));
			image.SetBinding(Image.SourceProperty, new Binding("Source", source: this));
			label.SetBinding(IsVisibleProperty, new Binding("Large", source: this));

            label.TextColor = Controller.Theme.MainTextColor;
            frame.BackgroundColor = Controller.Theme.ItemColor;

            if(Controller.Theme.IsDarkTheme)
            {
                image.TintColor = Controller.Theme.MainTextColor;
            }

			var tapRecognizer = new TapGestureRecognizer();
            // Tapped is read when the tap happens, not when the handler is added, so assigning it
            // after construction still works. A null action makes the tap do nothing.
            tapRecognizer.Tapped += (s, e) => {
				Tapped?.Invoke();
			};

			GestureRecognizers.Add(tapRecognizer);
		}

        public void ClearColor()
		{
            image.TintColor = Color.Transparent;
		}

        public void Select()
        {
            IsActive = true;
            frame.BackgroundColor = Controller.Theme.DrawerSelectedColor;
        }

        public void Unselect()
        {
            IsActive = false;
            frame.BackgroundColor = Controller.Theme.ItemColor;
        }

        /// <summary>
        /// With forceClear false in a dark theme, the icon keeps the main text colour as its tint.
        /// With forceClear true or a light theme, the tint is cleared to transparent. The
        /// background reset does not change IsActive.
        /// </summary>
        public void Update(bool forceClear)
        {
            label.TextColor = Controller.Theme.MainTextColor;
            frame.BackgroundColor = Controller.Theme.ItemColor;

            if(!forceClear && Controller.Theme.IsDarkTheme)
            {
                image.TintColor = Controller.Theme.MainTextColor;
                return;
            }

            ClearColor();
        }

        public void GCOnSelect()
        {
            frame.BorderColor = Controller.Theme.MainTextColor;
        }

        public void GCOnUnselect()
        {
            frame.BorderColor = Color.Transparent;
        }

        public void GCButtonA()
        {
            Tapped?.Invoke();
        }

        public void GCThumbStick(bool left)
        {
            
        }
    }
}
