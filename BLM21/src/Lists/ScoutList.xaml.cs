/*
 * Shows the free-agent scouts as a sortable table, highest asking salary first, with the user
 * team's scout salary and head count above it. The constructor builds the header labels and the
 * table, then attaches controller buttons to that table, so the table must exist first. A tap
 * checks whether the team may sign the scout and opens its card with OnOfferAccepted as a
 * callback, or shows an error popup. That callback rebuilds the header and table and then runs the
 * refresh action given to the constructor.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using LegacyCore.Model;
using LegacyCore.Utils;
using BLM21.Notifications;
using BLM21.Enumerable;
using BLM21.Renderer;
using BLM21.Control;
using BLM21.Visual;

namespace BLM21.Lists
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ScoutList : HLMPage
	{	
		private DataListView Listview { get; set; }
		private Action OnRefresh { get; set; }

		/// <summary>
		/// SetDataTable must run before SetGameController, because the latter reads Listview and
		/// registers it with the controller.
		/// </summary>
		public ScoutList(Action onRefresh) : base(false)
		{
            InitializeComponent();
            Render();
			SetHeaderText();

            lblSalary.FontSize = Controller.Theme.TextSize;
            lblRoster.FontSize = Controller.Theme.TextSize;

            OnRefresh = onRefresh;
			SetDataTable();
			SetGameController();
		}

		private void SetGameController()
		{
			GameControllerArray.ScrollView = Listview.ScrollView;
			GameControllerArray.AddListview(Listview, true);
			// The exact type is compared, so a subclass of RowItem under focus gets no long click.
			ButtonX = () => 
			{
				IGameController game = GameControllerArray.Get();
				if(game != null)
				{
					if(game.GetType() == typeof(RowItem))
					{
						((RowItem)game).OnLongClick();
					}
				}
			};

			// The left flag is ignored; only a CustomLabel in the secondary selection is clicked.
			Trigger = (left) => 
			{
				IGameController game = GameControllerArray.SecondaryGet();
				if(game != null)
				{
					if(game.GetType() == typeof(CustomLabel))
					{
						((CustomLabel)game).OnClick();
					}
				}
			};

			// Only the horizontal axis scrolls the list; y is unused.
			LeftThumbStick = (x, y) => 
			{
				LayoutFactory.ScrollViewScrollX(Listview,listContainer,x);
			};
		}

		private void SetDataTable()
        {
			List<string[]> list = new List<string[]>();
			List<int> players = new List<int>();
			List<string[]> pics = new List<string[]>();
			List<FontAttributes[]> attributes = new List<FontAttributes[]>();
			List<Xamarin.Forms.Color[]> colors = new List<Xamarin.Forms.Color[]>();

			// Seven columns: every per-row array below, plus Width, TextAlignment and
			// SetInformations, must keep this length and order.
			string[] header = {"","NAME","AGE","NAT","CONTRACT","USA","WRD"};
			
			var playerList = SportLeague.Instance.GetScoutFreeAgents().OrderByDescending(x => x.GetAskingSalary()).ToList();
			int i = 0;
            foreach (LegacyScout player in playerList)
            {
				// The first cell holds the row's position i, which tap handlers parse back to get
				// the scout id from GetId. The NAT cell is blank because the flag is added as an
				// image in column 3. A 3-year ask shows as "3x" followed by the formatted salary.
				list.Add(
					new string[]
					{
						i.ToString(),
						" " + player.ShortName,
                        player.Age.ToString(),
                        "",
                        player.GetAskingLenght().ToString()  + "x" + Conv.ToString(player.GetAskingSalary()),
                        player.GetRegionLetter(player.Region[0]),
				        player.GetRegionLetter(player.Region[1])
					}
				);
				// Ids are added in row order, so position i maps to players[i].
				players.Add(player.Id);

				FontAttributes[] attr = LayoutFactory.GenerateFontAttributeArray(header.Length, FontAttributes.None);
				Xamarin.Forms.Color[] color = LayoutFactory.GenerateTextColorArray(header.Length);

				// Region columns 5 and 6 are bold and coloured by the scout's two regions.
				attr[5] = FontAttributes.Bold;
				attr[6] = FontAttributes.Bold;

				color[5] = Controller.GetColor(player.GetRegionEnum(player.Region[0]));
				color[6] = Controller.GetColor(player.GetRegionEnum(player.Region[1]));
				
				attributes.Add(attr);
				colors.Add(color);

				pics.Add(
					new string[] 
					{
						"","","",
						Controller.GetFlag(player.Nationality,ImageSize.Small),
						"","",""
					}
				);
				i++;
            }

            // The index column gets a width of 0.
            Listview = new DataListView(list,header,Theme.RowColor, Theme.AlternateRowColor, ListViewCachingStrategy.RecycleElement);
            Listview.Width = new int[] { 0, Controller.GetListWidth(ListWidth.Name), Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.SingleStat), Controller.GetListWidth(ListWidth.Contract),Controller.GetListWidth(ListWidth.DoubleStat), Controller.GetListWidth(ListWidth.DoubleStat) };
            Listview.TextAlignment = new TextAlignment[] { TextAlignment.Center, TextAlignment.Start , TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center, TextAlignment.Center };
			Listview.TextColor = colors;
			Listview.FontAttributes = attributes;
            Listview.SetId(players);
			Listview.AddImages(pics);
            Listview.SetInformations(new List<string>() { "", "Name", "Age", "Nationality", "Contract", "United States","World"});
            Listview.LongPress = LongPress;
            Listview.Press = ListView_ItemTapped;
			Listview.Build();

			// Columns 0 and 3 get no header sort, and each click passes its own column index to
			// OrderBy.
			Listview.AddHeaderClick( () => {Listview.OrderBy(Order.ShortName, 1);}, 1);
			Listview.AddHeaderClick( () => {Listview.OrderBy(Order.Number, 2);}, 2);
			Listview.AddHeaderClick( () => {Listview.OrderBy(Order.SalaryYear, 4);},4);
			Listview.AddHeaderClick( () => {Listview.OrderBy(Order.Letter, 5);},5);
			Listview.AddHeaderClick( () => {Listview.OrderBy(Order.Letter, 6);},6);

			// Clearing first lets OnOfferAccepted rebuild the table without stacking a second
			// list.
			listContainer.Children.Clear ();
			listContainer.Children.Add (Listview);
        }

		private async void ListView_ItemTapped(object o)
		{
			// The clicked item's text is the row position written in column 0.
			int index = Convert.ToInt32((o as IOnClick).Text);
			var data = Listview.GetId(index);

            LegacyScout player = SportLeague.Instance.GetScout(data);
			// Only NoError opens the card with its flag set to true and the callback; any other
			// response shows its message in an error popup.
			Response r = SportLeague.Instance.Verification.CheckScout(player,UserTeam);
			
			if(r == Response.NoError)
				await Navigation.PushAsync(new BLM21.View.ScoutCard(player, true, OnOfferAccepted));
			else
				await PopupNavigation.Instance.PushAsync(new Notification(Controller.GetMessage(r,player.ShortName), NotificationType.Error),true);
		}

		/// <summary>
		/// An accepted offer changes salary and head count, so the header and table are rebuilt
		/// before the caller is told.
		/// </summary>
		private void OnOfferAccepted()
		{
			SetHeaderText();
			SetDataTable();
			OnRefresh();
		}

		private void SetHeaderText()
		{
			// Shows used/cap; when the staff cap is disabled the label is hidden, and nothing here
			// shows it again.
			lblSalary.Text = Conv.ToString(UserTeam.ScoutSalary()) + "/" + Conv.ToString(SportLeague.Instance.UserTeam.GetScoutSalaryCap());
			if(SportLeague.Instance.GameConfig.StaffCapDisabled)
				lblSalary.IsVisible = false;
			// Only scouts marked Employed are counted against the maximum.
			lblRoster.Text = UserTeam.ScoutList.Where(x => x.Employed).Count().ToString() + "/" +  SportLeague.Instance.MAX_SCOUT_TOTAL.ToString() + " scouts";
		}
		
		/// <summary>
		/// A long press opens the card with its flag set to false and no callback, through
		/// Controller.Push instead of Navigation.
		/// </summary>
		private void LongPress(object o)
		{
			int index = Convert.ToInt32((o as IOnClick).Text);
			LegacyScout player = SportLeague.Instance.GetScout(Listview.GetId(index));
			Controller.Push(new View.ScoutCard(player,false),true);
		}

		public override void SetColors()
        {
        }

		public override void SetText()
        {
            Title = "Free Agents";
            Controller.SetTitle(Title);
        }

		public override void SetImages()
        {
        }

		public override void SetGestures()
        {
        }

		public override void SetToolbar()
        {
        }
    }
}
