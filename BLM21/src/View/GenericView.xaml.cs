/*
 * Hosts one caller-supplied view inside the page's root layout, sets the page title and lets
 * callers hook the appearing and disappearing events. When the hosted view is exactly a
 * DataListView, the constructor wires gamepad input: X long-clicks the selected row, a trigger
 * clicks the secondary selection's label, and the left stick scrolls sideways. UpdateView swaps
 * the content and re-renders through Build.
 */
using BLM21.Control;
using BLM21.Renderer;
using Firebase.Storage;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GenericView : Visual.HLMPage
    {
		private Xamarin.Forms.View View { get; set; }
		private bool IsRoot { get; set; }

		public Action OnAppearingAction { get; set; }
		public Action OnDisapearingAction { get; set; }

		public GenericView(string title, Xamarin.Forms.View view, bool isRoot = false) : base(true)
		{
			InitializeComponent();

			SetColors();

			View = view;
			Title = title;
			IsRoot = isRoot;

			stk.BackgroundColor = Controller.Theme.ContentColor;
			root.Children.Clear();
			if (view != null)
				root.Children.Add(view);
			InitToolbar();

			SetGameController();
		}

		private void SetGameController()
		{
			// The exact type comparison means a subclass of DataListView gets no gamepad handlers.
			if (View != null && View.GetType() == typeof(DataListView))
			{
				var dlv = View as DataListView;
				GameControllerArray.ScrollView = dlv.ScrollView;
				GameControllerArray.AddListview(View as DataListView, true);

				// Only a selected RowItem reacts; any other selected element is ignored.
				ButtonX = () =>
				{
					var item = GameControllerArray.Get();
					if (item != null && item.GetType() == typeof(RowItem))
					{
						((RowItem)item).OnLongClick.Invoke();
					}
				};

				// The left flag is not read, so both triggers act the same.
				Trigger = (bool left) =>
				{
					var item = GameControllerArray.SecondaryGet();
					if (item != null && item.GetType() == typeof(CustomLabel))
					{
						((CustomLabel)item).OnClick?.Invoke();
					}
				};

				LeftThumbStick = (float x, float y) =>
				{
					LayoutFactory.ScrollViewScrollX(dlv, root, x);
				};
			}
		}

		public void SetGameController(GameControllerArray gca)
		{
			GameControllerArray = gca;
			GameControllerArray.SetActive(0, 0);
		}

		public void Build()
		{
			Render();
		}

        public override void SetColors()
        {
			stk.BackgroundColor = Theme.ContentColor;
		}

        public override void SetText()
        {
			Controller.SetTitle(Title);
        }

        public override void SetImages()
        {
        }

        public override void SetToolbar()
        {
        }

        public override void SetGestures()
        {
        }

		public void UpdateView(Xamarin.Forms.View view)
		{
			View = view;
			root.Children.Clear();
			// Unlike the constructor, this adds the view even when it is null and does not rewire
			// the gamepad handlers.
			root.Children.Add(View);
			Build();
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();
			OnAppearingAction?.Invoke();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
			OnDisapearingAction?.Invoke();
        }

        /// <summary>
        /// Hides the base method with a public one.
        /// </summary>
        public new void AddToolbarItem(string name, string icon, Action onClick)
        {
            base.AddToolbarItem(name, icon, onClick);
        }
    }
}
