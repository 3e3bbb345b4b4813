namespace BLM21.View {
    using System;
    using System.Linq;
    
    
    public partial class Awards : BLM21.Visual.HLMPage {
        
        private int MaxTrophyShown { get; set; }
        
        public Awards() : 
                base(true) {
            this.InitializeComponent();
            this.Render();
            MaxTrophyShown = 10;
            this.SetGameController();
            System.Collections.Generic.List<LegacyCore.Model.LegacyTrophy> trophyList = LegacyCore.Model.SportLeague.Instance.TrophyManager.Trophies;
            if ((LegacyCore.Model.SportLeague.Instance.GameConfig.MinorLeague == false)) {
                trophyList.RemoveAll( x => x.LeagueId == LegacyCore.Utils.LeagueId.Minor);
            }
            foreach (LegacyCore.Model.LegacyTrophy trophy in trophyList) {
                BLM21.Renderer.SimpleCardItem card = new BLM21.Renderer.SimpleCardItem();
                card.Build(trophy.Name, trophy.Description, (trophy.WinnerList.Count() > MaxTrophyShown));
                this.SetTrophyItems(trophy, card, MaxTrophyShown);
                card.GetButton().OnClick = delegate ()
                    {
                        SetTrophyItems(trophy, card, card.Items.Count() == trophy.History.Count()?MaxTrophyShown:-1);
                    };
                card.OnClick = delegate ()
                    {
                        SetTrophyItems(trophy, card, card.Items.Count() == trophy.History.Count()?MaxTrophyShown:-1);
                    };
                if ((trophy.AwardType == LegacyCore.Utils.AwardType.Team)) {
                    this.teamLayout.Children.Add(card);
                }
                else {
                    this.playerLayout.Children.Add(card);
                }
            }
            foreach (Xamarin.Forms.View view in this.teamLayout.Children) {
                this.GameControllerArray.AddRow(new System.Collections.Generic.List<BLM21.Control.IGameController>() {
                            ((BLM21.Renderer.SimpleCardItem)(view))});
            }
            foreach (Xamarin.Forms.View view in this.playerLayout.Children) {
                this.GameControllerArray.AddRow(new System.Collections.Generic.List<BLM21.Control.IGameController>() {
                            ((BLM21.Renderer.SimpleCardItem)(view))});
            }
            this.GameControllerArray.SetActive(0, 0);
        }
        
        private void SetGameController() {
            this.GameControllerArray.ScrollView = this.xLayout;
            this.LeftThumbStick = ((x, y) => {
                BLM21.Control.LayoutFactory.ScrollViewScroll(this.xLayout, this.svstk, y);
            });
        }
        
        private void SetTrophyItems(LegacyCore.Model.LegacyTrophy trophy, BLM21.Renderer.SimpleCardItem card, int max) {
            int count = 0;
            if ((max == -1)) {
                max = trophy.History.Count();
                card.GetButton().Text = "VIEW LESS";
            }
            else {
                card.GetButton().Text = "VIEW MORE";
            }
            
            card.ClearItems();
            System.Collections.Generic.List<string> reverseList = trophy.History.ToList<string>();
            reverseList.Reverse();
            foreach (string line in reverseList) {
                if ((count < max)) {
                    string[] data = line.Split(',');
                    int id = System.Convert.ToInt32(data[1]);
                    LegacyCore.Model.LegacyTeam team = LegacyCore.Model.SportLeague.Instance.GetTeam(id);
                    card.AddItem(data[0], BLM21.Control.Controller.GetTeamLogo(team, BLM21.Enumerable.ImageSize.Small, false), (data[2] + ((data[3] != "")? (" (" + (data[3] + ")")):"")));
                }
                
                count = (count + 1);
            }
        }
        
        public override void SetColors() {
            this.xLayout.BackgroundColor = this.Theme.ContentColor;
        }
        
        public override void SetText() {
            this.Title = "Awards";
            BLM21.Control.Controller.SetTitle(this.Title);
        }
        
        public override void SetImages() {
        }
        
        public override void SetGestures() {
        }
        
        public override void SetToolbar() {
        }
    }
}
