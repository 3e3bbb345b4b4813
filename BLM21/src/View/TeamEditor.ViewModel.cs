/*
 * Edits a team. The page is built either with a CreateTeamViewModel as binding context or without
 * arguments (which sets the fonts). It steps through jersey models shown from embedded PNG
 * resources and keeps a list of retired numbers drawn as tappable chips. On Create it checks the
 * text fields, the three team colors and the logo, then copies every form value into the view
 * model's Team, awaits OnCreate and closes the modal. SelectedModelInx, JerseyModels and Retired
 * are shared by the handlers: JerseyModels and Retired must be assigned before the jersey buttons,
 * Create or the retired-number paths run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using BLM21.Renderer;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BLM21.Visual;

namespace BLM21.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeamEditor : HLMPage
    {
      //Properties to initialize view model with ViewProperties values
      public string CityText { get; set; }
        public string NameText { get; set; }
        public string AbreviationText { get; set; }
        public Color PrimaryColor { get; set; }
        public Color SecondaryColor { get; set; }
        public Color ComplementaryColor { get; set; }
        public Color JerseyColorOne { get; set; }
        public Color JerseyColorTwo { get; set; }
        public Color JerseyColorThree { get; set; }
        public Color JerseyNameColor { get; set; }
        public Color JerseyNameStrokeColor { get; set; }
        public Color JerseyNumberColor { get; set; }
        public Color JerseyNumberStrokeColor { get; set; }
        public List<string> JerseyModels { get; set; }
        public string JerseyModelSelected { get; set; }
        public int SelectedModelInx { get; set; }
        public string OrgName { get; }
        public string Image { get; set; }
        public List<string> Retired { get; set; }
        
        /// <summary>
        /// The binding context is set before InitializeComponent, so XAML bindings resolve against
        /// the given view model as soon as the page is built.
        /// </summary>
        public TeamEditor(CreateTeamViewModel viewModel)
        {
            BindingContext = viewModel;

            InitializeComponent();
            
        }
        /// <summary>
        /// Scrolled is subscribed only after the entry animation finishes. OnDisappearing removes
        /// the same handler, which keeps one subscription per appearance.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            await AnimationService.AllUp();
            sv.Scrolled += OnScrolled;
            lblAffiliation.TextColor = StaticColors.HColorRed;
            lblImagePlus.TextColor = StaticColors.HColorRed;
        }
        protected override void OnDisappearing()
        {
            sv.Scrolled -= OnScrolled;
            base.OnDisappearing();
        }
        private async void OnScrolled(object sender, ScrolledEventArgs e)
        {
        }
        /// <summary>
        /// Closes the modal with animation turned off.
        /// </summary>
        public async new void OnBackClicked(Xamarin.Forms.View v)
        {
            await Navigation.PopModalAsync(false);
        }
        

        public async void HandleClicked(object sender, EventArgs e)
        {
            // Copies the three team colors into the jersey pickers: complementary goes to jersey
            // one, number and name stroke; secondary to jersey two; primary to jersey three, name
            // and number stroke. This test stands apart from the else-if chain below, so the chain
            // is still checked for the same sender.
            if (sender.Equals(btnCopyTeam))
            {

                frameJerseyColorOne.SelectedColor = frameComplementaryColor.SelectedColor;
                frameJerseyColorTwo.SelectedColor = frameSecondaryColor.SelectedColor;
                frameJerseyColorThree.SelectedColor = framePrimaryColor.SelectedColor;
                frameJerseyColorName.SelectedColor = framePrimaryColor.SelectedColor;
                frameJerseyColorNumber.SelectedColor = frameComplementaryColor.SelectedColor;
                frameJerseyColorNameStroke.SelectedColor = frameComplementaryColor.SelectedColor;
                frameJerseyColorNumberStroke.SelectedColor = framePrimaryColor.SelectedColor;

            }
            if (sender.Equals(btnJerseyLeft))
            {

                // This can reach -1 or one past the end; SetJersey wraps the value before using
                // it.
                SelectedModelInx -= 1;
                SetJersey("SelectJersey");

            }else
            if (sender.Equals(btnJerseyRight))
            {

                SelectedModelInx += 1;
                SetJersey("SelectJersey");

            }else
            if (sender.Equals(btnAddRetired))
            {

                // The prompt allows at most two numeric characters. Cancel and blank input both
                // fail the check below, so nothing is added.
                string res = await DisplayPromptAsync("Add Retired Number", "", "ADD", "Cancel", keyboard: Keyboard.Numeric, maxLength: 2, placeholder: "Type Number Here");

                if (!string.IsNullOrWhiteSpace(res))
                {

                    Retired.Add(res);

                    // The chip row is rebuilt from the whole list, so the new number appears at
                    // the end.
                    SetRetiredNumbers();

                }
            }
            else if (sender.Equals(btnCreate))
            {

                // Checks run in a fixed order: text fields, then color #3, #2 and #1, then the
                // logo. The first failure stops Create, and only that failure is reported.
                if (!TextFieldValidation())
                {
                    return;
                }

                // DisplayAlert is not awaited, so the method returns at once while the alert is
                // still on screen.
                if (frameComplementaryColor== null || frameComplementaryColor.SelectedColor == null || frameComplementaryColor.SelectedColor == StaticColors.NONE)
                {
                    DisplayAlert(Settings.APP_ERROR, "Please select a color #3", "OK");
                    return;
                }

                if (frameSecondaryColor == null || frameSecondaryColor.SelectedColor == null || frameSecondaryColor.SelectedColor == StaticColors.NONE)
                {
                    DisplayAlert(Settings.APP_ERROR, "Please select a color #2", "OK");
                    return;
                }

                if (framePrimaryColor == null || framePrimaryColor.SelectedColor == null || framePrimaryColor.SelectedColor == StaticColors.NONE)
                {
                    DisplayAlert(Settings.APP_ERROR, "Please select a color #1", "OK");
                    return;
                }


                // The logo's source string has its "File:" prefix removed. An empty remainder
                // counts as no logo, and the same stripped path is stored as Image further down.
                if (teamLogo==null || teamLogo.Source == null || string.IsNullOrEmpty(teamLogo.Source.ToString().Replace("File:", "")))
                {
                    DisplayAlert(Settings.APP_ERROR, "Please select a team logo", "OK");
                    return;
                }


                ((HLMViewModel)BindingContext).Team.Retired = Retired;



                ((HLMViewModel)BindingContext).Team.Name = tfName.Text;
                ((HLMViewModel)BindingContext).Team.Location = tfCity.Text;
                ((HLMViewModel)BindingContext).Team.Abreviation = tfAbreviation.Text;
                ((HLMViewModel)BindingContext).Team.ColorPrimary = framePrimaryColor.SelectedColor;
                ((HLMViewModel)BindingContext).Team.ColorSecondary = frameSecondaryColor.SelectedColor;
                ((HLMViewModel)BindingContext).Team.ColorComplementary = frameComplementaryColor.SelectedColor;
                ((HLMViewModel)BindingContext).Team.JerseyColorOne = frameJerseyColorOne.SelectedColor;
                ((HLMViewModel)BindingContext).Team.JerseyColorTwo = frameJerseyColorTwo.SelectedColor;
                ((HLMViewModel)BindingContext).Team.JerseyColorThree = frameJerseyColorThree.SelectedColor;
                ((HLMViewModel)BindingContext).Team.JerseyColorName.PrimaryColor = frameJerseyColorName.SelectedColor;
                ((HLMViewModel)BindingContext).Team.JerseyColorName.SecondaryColor = frameJerseyColorNameStroke.SelectedColor;
                ((HLMViewModel)BindingContext).Team.JerseyColorNumber.PrimaryColor = frameJerseyColorNumber.SelectedColor;
                ((HLMViewModel)BindingContext).Team.JerseyColorNumber.SecondaryColor = frameJerseyColorNumberStroke.SelectedColor;
                ((HLMViewModel)BindingContext).Team.JerseyModel = JerseyModels[SelectedModelInx];
                ((HLMViewModel)BindingContext).Image = teamLogo.Source.ToString().Replace("File:", "");

                // The view model is published to ViewProperties before the accent color is set and
                // before OnCreate runs.
                ViewProperties.CreateTeamVM = (CreateTeamViewModel)BindingContext;

                (this.BindingContext as CreateTeamViewModel).Team.AccentColor = (this.BindingContext as CreateTeamViewModel).AccentColorCode;

                // OnCreate is awaited before the pop, so the page closes only after creation
                // finishes.
                await(this.BindingContext as CreateTeamViewModel).OnCreate();
                await Navigation.PopModalAsync();
            }
            // Runs after every handled click that did not return early, including a completed
            // Create.
            await Task.Delay(20);
        }
        /// <summary>
        /// All three checks must pass. &amp;&amp; stops at the first false, so ColorValidation, and
        /// its stroke highlighting, runs only when the text and image checks pass.
        /// </summary>
        public bool Validation()
        {
            return TextFieldValidation() && ImageValidation() && ColorValidation();
        }

        /// <summary>
        /// At most one field is checked per failure: a bad city stops the checks, so name and
        /// abbreviation are not validated on that call.
        /// </summary>
        public bool TextFieldValidation()
        {
            bool valid = true;
            if (!tfCity.Validate())
            {
                valid = false;
            }else
            if (!tfName.Validate())
            {
                valid = false;
            }else
            if (!tfAbreviation.Validate())
            {
                
            }
            
            return valid;
        }
        public bool ImageValidation()
        {
            // The result is simply whether the image-plus stack is visible.
            return stkImagePlus.IsVisible;
        }
        /// <summary>
        /// Each color is checked separately, so every missing color is outlined in the validation
        /// stroke in one pass. Null or white counts as missing; any other color resets the stroke
        /// to the modules color.
        /// </summary>
        public bool ColorValidation()
        {
            bool valid = true;
            if (framePrimaryColor.SelectedColor == null || framePrimaryColor.SelectedColor == Color.White)
            {
                framePrimaryColor.Surface.Stroke = StaticColors.Validation;
                valid = false;
            }
            else
            {
                framePrimaryColor.Surface.Stroke = StaticColors.Modules;
            }          
            
            if (frameSecondaryColor.SelectedColor == null || frameSecondaryColor.SelectedColor == Color.White)
            {
                frameSecondaryColor.Surface.Stroke = StaticColors.Validation;
                valid = false;
            }
            else
            {
                frameSecondaryColor.Surface.Stroke = StaticColors.Modules;
            }
            
            if (frameComplementaryColor.SelectedColor == null || frameComplementaryColor.SelectedColor == Color.White)
            {
                frameComplementaryColor.Surface.Stroke = StaticColors.Validation;
                valid = false;
            }
            else
            {
                frameComplementaryColor.Surface.Stroke = StaticColors.Modules;
            }

            return valid;
        }

        public void CheckForChanges()
        {            

            if (Validation())
            {
                
            }
        }
        public override void Select()
        {
            base.Select();
        }
        /// <summary>
        /// The parameterless path sets no binding context and only sets the head and body fonts
        /// after loading the XAML.
        /// </summary>
        public TeamEditor()
        {
            InitializeComponent();

            HeadFont = HLMApp.HEAD_FONT;
            BodyFont = HLMApp.BODY_FONT;
        }

        public async void SetJersey(string dir)
        {
            // Wraps the index at both ends. With 3 models, -1 becomes 2 and 3 becomes 0.
            SelectedModelInx = SelectedModelInx < 0 ? JerseyModels.Count - 1 : SelectedModelInx;
            SelectedModelInx = SelectedModelInx > JerseyModels.Count - 1 ? 0 : SelectedModelInx;
            string destJerseyPath = JerseyModels[SelectedModelInx];
            // A name ending in "pdf" is cut at its first dot, so "model.pdf" becomes
            // "BLMUtilities.iOssets.bundle/model". Any other name is used whole. Both get ".png"
            // appended below.
            string srcJerseyPath = System.IO.Path.Combine("BLMUtilities.iOssets.bundle/", (destJerseyPath.EndsWith("pdf")? destJerseyPath.Substring(0, destJerseyPath.IndexOf(".")): destJerseyPath));

            //source location
            System.Reflection.Assembly assembly;
            // The assembly holding the jersey resources comes from the platform's
            // IAssemblyService, not from this page's own assembly.
            assembly = Xamarin.Forms.DependencyService.Get<LegacyCore.Interfaces.IAssemblyService>().GetAssembly();
            // Every name gets the ".png" suffix, so the resource name always carries an extension.
            string fileName = System.String.Concat(srcJerseyPath, ".png");
            // Manifest resource names carry the bundle folder prefix built above.
            // GetManifestResourceStream returns null when no resource has that name.
            Stream stream = assembly.GetManifestResourceStream(fileName);

            //renderer and destination location
            Xamarin.Forms.ImageSource source = Xamarin.Forms.ImageSource.FromStream(() => stream);
            // Clearing the source first makes the image see a change and reload, even when the new
            // source comes from the same kind of stream.
            ImageBorderless.Source = null;
            ImageBorderless.Source = source;
        }
        /// <summary>
        /// Rebuilds the retired-number row from Retired each time. Each number becomes a 40 by 30
        /// chip with a 5 margin, holding a centered label padded 10 left and right.
        /// </summary>
        public void SetRetiredNumbers()
        {
            double padding = 10;
            double margin = 5;
            double height = 30;
            double width = 40;

            // Clearing first stops chips from being added twice on each rebuild.
            stkRetired.Children.Clear();
           
            
            foreach (string number in Retired)
            {

                StackLayout numStack = new StackLayout()
                {
                    HeightRequest = height,
                    WidthRequest = width,
                    Margin = margin,
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    BackgroundColor = StaticColors.PickerLine,
                };
                // Each chip's command captures its own loop value of number, so tapping a chip
                // acts on that chip's number.
                numStack.GestureRecognizers.Add(
                    new TapGestureRecognizer()
                    {
                        Command = new Command(async () =>
                        {

                                // "YES" is passed as the cancel button and "CANCEL" as the
                                // destruction button; only the text "YES" leads to removal.
                                var tap = await DisplayActionSheet("Retire team number " + number + " ?", "YES", "CANCEL");
                                if (tap.Equals("YES"))
                                {
                                    // List.Remove drops the first equal string, so if a number is
                                    // listed twice only one copy goes. The row is then redrawn
                                    // from the updated list.
                                    Retired.Remove(number);
                                    SetRetiredNumbers();
                                }
                            
                            
                        }),
                        NumberOfTapsRequired = 1
                    }
                    
                    );

                Label label = new Label()
                {
                    Text = number,
                    FontSize = 14,
                    TextColor = Color.Gray,
                    Padding = new Thickness(padding,0,padding,0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center
                };

                
                numStack.Children.Add(label);
                stkRetired.Children.Add(numStack);
                
            }
            

        }
    }
}
