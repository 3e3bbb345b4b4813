/*
 * Holds one calendar row's per-column values as parallel string arrays (dates, logos,
 * descriptions, colors) plus the row's LegacyDay entries and week number. Logo, Description,
 * OutsideColor and DateColor raise PropertyChanged on assignment; Date and BackgroundColor do not.
 * The constructor snapshots the starting colors so that Update can later restore them column by
 * column.
 */
using LegacyCore.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;

namespace BLM21.View
{
    public class CalendarHolder : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public string[] Date { get; set; }
        private string[] _Logo;
        public string[] Logo { 
            get {
                 return _Logo;
            }
            set
            {
                _Logo = value;
                OnPropertyChanged("Logo");
            }
                 }
        private string[] _Description;
        public string[] Description { 
            get
            {
                return _Description;
            } 
            set
            {
                _Description = value;
                OnPropertyChanged("Description");
            }
        }
        public string[] BackgroundColor { get; set; }
        private string[] _OutsideColor;
        public string[] OutsideColor { 
            get
            {
                return _OutsideColor;
            }
            set
            {
                _OutsideColor = value;
                OnPropertyChanged("OutsideColor");
            }
        }
        private string[] _DateColor;
        public string[] DateColor
        {
            get
            {
                return _DateColor;
            }
            set
            {
                _DateColor = value;
                OnPropertyChanged("DateColor");
            }
        }
        /// <summary>
        /// Snapshots of the colors passed to the constructor, used by Update when an empty outside
        /// color is given.
        /// </summary>
        private string[] DefaultOutside { get; set; }
        private string[] DefaultText { get; set; }
        public LegacyDay[] Day { get; set; }
        public int Week { get; set; }
        public CalendarHolder(string[] date, string[] logo, string[] desc, string[] colors, string[] outsideColor, string[] textColor, LegacyDay[] day, int week)
        {
            
            Date = date;
            Logo = logo;
            Description = desc;
            BackgroundColor = colors;
            Day = day;
            Week = week;
            OutsideColor = outsideColor;
            DateColor = textColor;
            // Both copies are sized from outsideColor, so textColor must be no longer than
            // outsideColor or CopyTo throws; copying also keeps the defaults apart from the live
            // arrays that Update edits in place.
            DefaultOutside = new string[outsideColor.Length];
            DefaultText = new string[outsideColor.Length];
            _OutsideColor.CopyTo(DefaultOutside, 0);
            _DateColor.CopyTo(DefaultText, 0);
            DateColor = textColor;
        }
        /// <summary>
        /// Work is queued onto the UI thread, so callers may run on any thread and the change lands
        /// later; column must be a valid index into every array touched.
        /// </summary>
        public void Update(int column, string outside, string description, string logo = "null")
        {
            Device.BeginInvokeOnMainThread(()=> 
            {
                // The array is edited in place and then assigned back to the same reference,
                // because the setter raises PropertyChanged on assignment, not on element changes.
                string[] outsideColors = OutsideColor;
                outsideColors[column] = outside == "" ? DefaultOutside[column] : outside;
                OutsideColor = outsideColors;
                string[] dateColors = DateColor;
                // The date color takes the same outside value. For example, Update(2, "",
                // "Holiday") resets both colors of column 2 to their defaults and leaves its logo
                // alone.
                dateColors[column] = outside == "" ? DefaultText[column] : outside;
                DateColor = dateColors;
                if (description != "")
                {
                    string[] descriptions = Description;
                    descriptions[column] = description;
                    Description = descriptions;
                }
                // The text "null" is the sentinel for leaving the logo unchanged, while an empty
                // description likewise skips that column's description.
                if (logo != "null")
                {
                    string[] logos = Logo;
                    logos[column] = logo;
                    Logo = logos;
                }
                });
        }


    }
    
}
