using BLM21.Control;
using System;
using System.ComponentModel;

namespace BLM21.View {
    /// <summary>
    /// A list row the game controller can select, as ContractRowItem is: it notifies its bound
    /// cell of changes, is always selectable and runs OnClick on button A. Each row shows its
    /// selection in GCOnSelect and GCOnUnselect.
    /// </summary>
    public abstract class RowHolder : INotifyPropertyChanged, IGameController {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public Action OnClick { get; set; }

        public bool _GCSelected { get; set; }
        public bool GCSelected {
            get {
                return _GCSelected;
            }
            set {
                // Re-applies the selection even when the value is unchanged.
                _GCSelected = value;
                if (value)
                    GCOnSelect();
                else
                    GCOnUnselect();
            }
        }
        /// <summary>
        /// Always selectable; assignments are ignored.
        /// </summary>
        public bool GCIsSelectable { get { return true; } set { } }

        public void GCButtonA() {
            OnClick?.Invoke();
        }

        public abstract void GCOnSelect();
        public abstract void GCOnUnselect();
    }
}
