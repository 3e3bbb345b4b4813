/*
 * Holds the display data for one row of a contract list and reacts to game-controller selection.
 * The constructor unpacks a positional object array into text fields, a ten-cell motivation bar
 * and a border colour. Setting GCSelected calls GCOnSelect or GCOnUnselect, which swap BorderColor
 * between theme colours on the main thread; selecting also scrolls ListView to centre this row.
 * Only MotivationColor and BorderColor raise PropertyChanged.
 */
using BLM21.Control;
using BLM21.Renderer;
using LegacyCore.Utils;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BLM21.View {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class ContractRowItem : INotifyPropertyChanged, IGameController {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public CustomListView ListView { get; set; }
        public Action OnClick { get; set; }
        public Action OnLongClick { get; set; }

        public bool _GCSelected { get; set; }
        /// <summary>
        /// Every assignment, even of the current value, reruns the select or unselect handler.
        /// </summary>
        public bool GCSelected {
            get {
                return _GCSelected;
            }
            set {
                _GCSelected = value;
                if (value)
                    GCOnSelect();
                else
                    GCOnUnselect();
            }
        }
        /// <summary>
        /// Always reports true, and assignments are ignored.
        /// </summary>
        public bool GCIsSelectable { get { return true; } set { } }

        public string Name { get; set; }
        public string Contract { get; set; }
        public string Color { get; set; }
        public string Description { get; set; }
        public string Signable { get; set; }
        public Color SignableColor { get; set; }

        public string[] _MotivationColor { get; set; }
        public string[] MotivationColor {
            get {
                return _MotivationColor;
            }
            set {
                _MotivationColor = value;
                OnPropertyChanged("MotivationColor");
            }
        }

        public string Salary { get; set; }
        public string Id { get; set; }

        string _BorderColor;
        public string BorderColor {
            get {
                return _BorderColor;
            }
            set {
                _BorderColor = value;
                OnPropertyChanged("BorderColor");
            }
        }

        /// <summary>
        /// Expects at least ten entries in a fixed order: name, contract, colour, description,
        /// Potential, Motivation, salary, id, signable text and signable Color. A wrong type at a
        /// cast index throws InvalidCastException.
        /// </summary>
        public ContractRowItem(params object[] data) {
            Name = (string)data[0];
            Contract = (string)data[1];
            Color = (string)data[2];
            Description = (string)data[3];
            Potential potential = (Potential)data[4];
            Motivation motivation = (Motivation)data[5];
            // Cells 0 through index take the motivation colour and the rest take the light text
            // colour. For example, a potential cast to 3 gives index 6, so cells 0 to 6 are
            // coloured and 7 to 9 are light. A potential of 0 gives index 9 and colours all ten.
            int index = 8 - (int)potential + 1;
            MotivationColor = new string[10];
            for (int i = 0; i < MotivationColor.Length; ++i) {
                if (i <= index)
                    MotivationColor[i] = Controller.GetHexString(Controller.GetColor(motivation));
                else
                    MotivationColor[i] = Controller.GetHexString(Controller.Theme.LightTextColor);
            }
            Salary = (string)data[6];
            // ToString accepts an id of any non-null type, unlike the direct casts around it.
            Id = data[7].ToString();
            Signable = (string)data[8];
            SignableColor = (Color)data[9];
            BorderColor = Controller.GetHexString(Controller.Theme.SeparatorColor);
        }

        public void GCButtonA() {
            OnClick?.Invoke();
        }

        public void GCOnSelect() {
            // The change runs on the main thread because it updates a bound colour and scrolls the
            // view. ListView must be assigned before selection, or the scroll call fails on null.
            Device.BeginInvokeOnMainThread(() => {
                BorderColor = Controller.GetHexString(Controller.Theme.MainTextColor);
                ListView.ScrollTo(this, ScrollToPosition.Center, false);
            });
        }

        public void GCOnUnselect() {
            Device.BeginInvokeOnMainThread(() => {
                BorderColor = Controller.GetHexString(Controller.Theme.SeparatorColor);
            });
        }

        /// <summary>
        /// Builds a new array with the same entries, so callers can change it without altering this
        /// row's bar.
        /// </summary>
        public string[] CopyMotivationColor() {
            string[] tmp = new string[MotivationColor.Length];
            for (int i = 0; i < tmp.Length; ++i)
                tmp[i] = MotivationColor[i];
            return tmp;
        }
    }
}
