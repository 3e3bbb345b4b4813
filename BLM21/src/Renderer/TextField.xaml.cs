/*
 * A labelled text entry inside a themed frame that can show an error on its label and can be
 * driven by a game controller. Build sets the label text, and SetErrorText replaces it with an
 * error message after saving the label's first text in OriginalText. SetError(false) puts that
 * saved text back and turns the label gray again, while SetError(true) turns it red. Controller
 * selection redraws the frame border through GCSelected, and button A moves focus into the entry.
 * When the entry loses focus, the OnUnfocused callback runs if one is set.
 */
using BLM21.Control;
using System;
using Xamarin.Forms;

namespace BLM21.Renderer
{
    public partial class TextField : ContentView, IGameController
    {
        public Action OnUnfocused { get; set; }

        public string Text { get => entry.Text; set => entry.Text = value; }
        private string OriginalText { get; set; }

        public TextField()
        {
            InitializeComponent();
            Constructor();
            // OriginalText starts empty so that the first SetErrorText call records the label's
            // current text.
            OriginalText = "";
            entry.Unfocused += Entry_Unfocused;
        }
        private void Constructor()
        {
            frame.BackgroundColor = Controller.UserConfig.Theme.ChipBackgroundColor;
            this.entry.FontSize = 13;
            this.entry.Margin = 0;
        }
        private void Entry_Unfocused(object sender, FocusEventArgs e)
        {
            OnUnfocused?.Invoke();
        }
        public void Build(string title)
        {
            this.lblTitle.Text = title;
            lblTitle.IsVisible = true;
            // An empty title removes the label's padding and margin so it takes no space, although
            // it stays visible.
            if (title == "")
            {
                lblTitle.Padding = 0;
                lblTitle.Margin = 0;
            }
        }
        public void SetColors()
        {
            frame.BackgroundColor = Controller.UserConfig.Theme.ChipBackgroundColor;
            this.entry.BackgroundColor = Controller.UserConfig.Theme.ChipBackgroundColor;
        }
        public void SetError(bool error)
        {
            lblTitle.TextColor = error ? Color.Red : Color.Gray;
            // The label is restored only after SetErrorText has saved a text. OriginalText is kept
            // afterwards, so later error texts still return to that same first title.
            if (error == false && OriginalText != "")
            {
                lblTitle.Text = OriginalText;
            }
        }
        public void SetErrorText(string text)
        {
            if (OriginalText == "")
            {
                OriginalText = lblTitle.Text;
            }
            lblTitle.Text = text;
        }
        public bool IsEmpty()
        {
            // IsNullOrWhiteSpace also covers null and "", so a value such as "   " counts as
            // empty.
            return string.IsNullOrEmpty(Text) || string.IsNullOrWhiteSpace(Text);
        }
        public void SetMargin(Thickness thickness)
        {
            frame.Margin = thickness;
        }
        public Entry GetEntry()
        {
            return entry;
        }
        #region GameController
        public void GCButtonA()
        {
            this.entry.Focus();
        }
        public void GCOnSelect()
        {
            this.frame.BorderColor = Controller.Theme.MainTextColor;
        }
        public void GCOnUnselect()
        {
            this.frame.BorderColor = Color.Transparent;
        }
        /// <summary>
        /// Setting this stores the flag and redraws the border: true uses the theme's main text
        /// colour and false makes it transparent.
        /// </summary>
        public bool GCSelected { 
            get=>this._GCSelected; 
            set
            {
                this._GCSelected = value;
                if (value)
                {
                    this.GCOnSelect();
                }
                else
                {
                    this.GCOnUnselect();
                }
            }
        }
        public bool _GCSelected { get; set; }
        /// <summary>
        /// Whether the field can be selected follows its visibility, and the setter ignores any
        /// assigned value.
        /// </summary>
        public bool GCIsSelectable { 
            get=>this.IsVisible; 
            set { }
        }

        /// <summary>
        /// Masks the entry's input, and nothing in this class turns the masking off again.
        /// </summary>
        public void SetPassword()
        {
            entry.IsPassword = true;
        }
        #endregion
    }
}
