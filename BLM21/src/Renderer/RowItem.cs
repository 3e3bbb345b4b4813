/*
 * Holds one table row's per-column data (text, widths, images, badges, potentials, colors, font
 * attributes) as a bindable model, and each public array property setter raises PropertyChanged
 * under its own name. The Update methods, Select and the GC handlers queue their assignments on
 * the UI thread. Selection and game-controller focus share BackgroundColor and TextColor. Select
 * swaps between the stored selected and unselected color sets, and GC focus paints a theme color
 * that GCOnUnselect then replaces according to Selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using BLM21.Control;
using Xamarin.Forms;

namespace BLM21.Renderer
{
	public class RowItem : INotifyPropertyChanged, IGameController
	{
		private string[] _Text;
		private int[] _Width;
		private string[] _Images;

		private Color[] _Badges;
		private PotentialView[] _Potentials;
		private bool[] _PotentialsVisible;
		public string[] _MotivationColor;
		private Color[] _BadgesText;
		private Color _BackgroundColor;
		private Color[] _TextColor;
		private FontAttributes[] _FontAttributes;

		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		public int Meta { get; set; }
		public string[] Text
		{
			get
			{
				return _Text;
			}
			set
			{
				_Text = value;
				OnPropertyChanged();
			}
		}
		public int[] Width
		{
			get
			{
				return _Width;
			}
			set
			{
				_Width = value;
				OnPropertyChanged();
			}
		}
		public string[] Images
		{
			get
			{
				return _Images;
			}
			set
			{
				_Images = value;
				OnPropertyChanged();
			}
		}
		public Color[] Badges
		{
			get
			{
				return _Badges;
			}
			set
			{
				_Badges = value;
				OnPropertyChanged();
			}
		}
		public PotentialView[] Potentials
		{
			get
			{
				return _Potentials;
			}
			set
			{
				_Potentials = value;
				OnPropertyChanged();
			}
		}
		public bool[] PotentialsVisible
		{
			get
			{
				return _PotentialsVisible;
			}
			set
			{
				_PotentialsVisible = value;
				OnPropertyChanged();
			}
		}
		public string[] MotivationColor
		{
			get
			{
				return _MotivationColor;
			}
			set
			{
				_MotivationColor = value;
				OnPropertyChanged();
			}
		}
		public Color[] BadgesText
		{
			get
			{
				return _BadgesText;
			}
			set
			{
				_BadgesText = value;
				OnPropertyChanged();
			}
		}
		public Color BackgroundColor
		{
			get
			{
				return _BackgroundColor;
			}
			set
			{
				_BackgroundColor = value;
				OnPropertyChanged();
			}
		}
		public Color[] TextColor
		{
			get
			{
				return _TextColor;
			}
			set
			{
				_TextColor = value;
				OnPropertyChanged();
			}
		}
		public FontAttributes[] FontAttributes
		{
			get
			{
				return _FontAttributes;
			}
			set
			{
				_FontAttributes = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// The getter builds a new list from FontAttributes on each read, and assignments to this
		/// property are discarded.
		/// </summary>
		public List<FontAttributes> FontAttributesList
		{
			get
			{
				return FontAttributes.ToList();
			}
			set
			{
			}
		}

		public Color SelectedBackgroundColor { get; set; }
		public Color[] SelectedTextColor { get; set; }
		public Color UnselectedBackgroundColor { get; set; }
		public Color[] UnselectedTextColor { get; set; }

		/// <summary>
		/// Read from the theme once in the constructor, so later theme changes do not reach an
		/// existing row.
		/// </summary>
		private Color GameControllerColor { get; set; }

		public int PercentBarValue { get; set; }
		public Color PercentBarColor { get; set; }

		public int Row { get; set; }
		public bool Selected { get; set; }
		public Action OnClick { get; set; }
		public Action OnLongClick { get; set; }

		public bool _GCSelected { get; set; }
		/// <summary>
		/// Setting this runs GCOnSelect or GCOnUnselect on every assignment, including repeats of
		/// the same value.
		/// </summary>
		public bool GCSelected
		{
			get
			{
				return _GCSelected;
			}
			set
			{
				_GCSelected = value;
				if (value)
					GCOnSelect();
				else
					GCOnUnselect();
			}
		}
		public bool GCIsSelectable { get => true; set { } }

		/// <summary>
		/// Writes the backing fields directly, so no change notification is raised for the initial
		/// text and widths.
		/// </summary>
		public RowItem(int row, string[] text, int[] width)
		{
			Selected = false;
			Row = row;
			_Text = text;
			_Width = width;

			GameControllerColor = Controller.Theme.LightTextColor;
		}

		/// <summary>
		/// Each column gets a block of ten MotivationColor slots, with column i's color j at i * 10
		/// + j. For example, column 2's fourth color goes to index 23. Potentials must have no more
		/// entries than Width, and each potential may have at most ten colors.
		/// </summary>
		public void SetPotential(PotentialView[] potentialViews, bool[] isPotential)
		{
			Potentials = potentialViews;
			MotivationColor = new string[Width.Length * 10];
			PotentialsVisible = new bool[Width.Length];
			for (int i = 0; i < Potentials.Length; i++)
			{
				if (Potentials[i] != null)
				{
					PotentialsVisible[i] = true;
					for (int j = 0; j < Potentials[i].Colors.Length; j++)
					{
						MotivationColor[i * 10 + j] = Controller.GetHexString(Potentials[i].Colors[j]);
					}
				}
				else
				{
					PotentialsVisible[i] = false;
				}
			}
		}
		public void UpdateText(string[] array)
		{
			// The assignment runs later on the main thread, not before this method returns.
			Device.BeginInvokeOnMainThread(() =>
			{
				Text = array;
			});
		}
		public void UpdateTextColor(Color[] c)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				TextColor = c;
			});
		}
		public void UpdateBadgeColor(Color[] c)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				Badges = c;
			});
		}
		public void UpdateBackgroundColor(Color c)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				// UnselectedBackgroundColor is updated as well, so a later deselect or
				// GCOnUnselect restores this color.
				UnselectedBackgroundColor = c;
				BackgroundColor = c;
			});
		}
		/// <summary>
		/// The current colors are written to the backing fields without notification, so a bound
		/// view shows them only after another property change. Selected decides whether the plain
		/// or the selected set applies now.
		/// </summary>
		public void SetColors(Color background, Color selectedBackground, Color[] text, Color[] selectedText)
		{
			// The stored unselected background is rebuilt from the color's hex string, not taken
			// from the argument directly.
			UnselectedBackgroundColor = Color.FromHex(background.ToHex());
			SelectedBackgroundColor = selectedBackground;
			UnselectedTextColor = text;
			SelectedTextColor = selectedText;
			if (!Selected)
			{
				_BackgroundColor = background;
				_TextColor = text;
			}
			else
			{
				_BackgroundColor = selectedBackground;
				_TextColor = selectedText;
			}
		}
		public void SetBadgeColor(Color[] background, Color[] text)
		{
			SetBadgeColor(background);
			BadgesText = text;
		}
		public void SetBadgeColor(Color[] background)
		{
			Badges = background;
		}
		/// <summary>
		/// Select() and Select(delay) toggle the current selection, and Select(delay, select) sets
		/// it explicitly.
		/// </summary>
		public void Select()
		{
			Select(false, !Selected);
		}
		public void Select(bool delay)
		{
			Select(delay, !Selected);
		}
		public void Select(bool delay, bool select)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				Selected = select;

				// With delay set, this sleeps 100 ms on the main thread before the colors change,
				// and the UI thread is blocked during that time.
				Thread.Sleep(delay ? 100 : 0);
				TextColor = Selected ? SelectedTextColor : UnselectedTextColor;
				BackgroundColor = Selected ? SelectedBackgroundColor : UnselectedBackgroundColor;
			});
		}

		public void GCButtonA() => OnClick?.Invoke();
		public void GCOnSelect()
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				BackgroundColor = GameControllerColor;
			});
		}
		public void GCOnUnselect()
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				// Unlike Select, this restores only the background, so text colors keep whatever
				// Select last set.
				BackgroundColor = Selected ? SelectedBackgroundColor : UnselectedBackgroundColor;
			});
		}
	}
}
