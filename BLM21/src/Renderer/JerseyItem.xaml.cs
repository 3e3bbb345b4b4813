/*
 * Builds a view that draws a sports jersey, with a name and a number, onto a SkiaSharp canvas, and
 * exposes press, long-press and controller-selection hooks. Each constructor stores the jersey,
 * and the athlete where one is given, then calls Constructor. Constructor loads three layer images
 * from embedded resources, gets a typeface from a dependency service, and attaches a paint
 * handler. That handler tints each layer with one jersey color and then draws the name and the
 * number, each with an optional stroke. Update runs Constructor again with a new number, and the
 * GCSelected setter switches the frame border color.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using BLM21.Control;
using LegacyCore.Model;
using SkiaSharp.Views.Forms;
using System.IO;
using System.Reflection;
using SkiaSharp;

namespace BLM21.Renderer
{
    /// <summary>
    /// Jersey
    /// </summary>
    public partial class JerseyItem : ContentView, IGameController
    {
        /// <summary>
        /// LegacyJersey
        /// </summary>
        private LegacyJersey Jersey { get; set; }

        /// <summary>
        /// Set only by the two Athlete constructors, so Update depends on one of those having been
        /// used.
        /// </summary>
        private Athlete Player { get; set; }

        public Action OnPress { get; set; }

        public Action OnLongPress { get; set; }

        public bool _GCSelected { get; set; }
        /// <summary>
        /// The setter stores the value before recoloring the border, so assigning the same value
        /// again simply reapplies that color.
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

        /// <summary>
        /// Selectability is read from IsVisible, so a hidden item reports false; assigning this
        /// property leaves the value unchanged.
        /// </summary>
        public bool GCIsSelectable
        {
            get
            {
                return IsVisible;
            }
            set
            {
            }
        }

        /// <summary>
        /// Конструктор типа LegacyJersey
        /// </summary>
        /// <param name="jersey"></param>
        /// <param name="name"></param>
        /// <param name="number"></param>
        public JerseyItem(LegacyJersey jersey, string name, int number) 
        {
            // Must run before Constructor, which uses the XAML elements frame and stk.
            InitializeComponent();
            Jersey = jersey;
            Constructor(jersey, name.ToUpper(), number.ToString());

        }

        public JerseyItem(LegacyJersey jersey, Athlete player)
        {
            InitializeComponent();
            Jersey = jersey;
            Player = player;
            // Both the name and the number come from the athlete.
            Constructor(jersey, Player.LastName.ToUpper(), Player.Number.ToString());
        }

        public JerseyItem(LegacyJersey jersey, Athlete player, int number)
        {
            InitializeComponent();
            Jersey = jersey;
            Player = player;
            // The given number is drawn instead of the athlete's own Number.
            Constructor(jersey, Player.LastName.ToUpper(), number.ToString());
        }
        public void Update(int number)
        {
            // Rebuilds the whole canvas and its press handlers, reusing the stored Jersey and
            // Player with only the number changed.
            Constructor(Jersey, Player.LastName.ToUpper(), number.ToString());
        }


        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="jersey"></param>
        /// <param name="name"></param>
        /// <param name="number"></param>
        private void Constructor(LegacyJersey jersey, string name, string number)
        {
            frame.BorderColor = Controller.Theme.SeparatorColor;
            frame.BackgroundColor = Controller.Theme.SeparatorColor;
            var canvasView = new SKCanvasView()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            // Runs after uppercasing, so only capital forms need matching; for example "café"
            // becomes "CAFÉ" and then "CAFE".
            name = name.Replace("È", "E").Replace("É", "E").Replace("Ä", "A").Replace("Ö", "O").Replace("Á", "A");

            var _assembly = typeof(JerseyItem).GetTypeInfo().Assembly;
            // The resource name joins the app name, the jersey model and a layer suffix t1 to t3.
            // The bitmaps are decoded once here, outside the paint handler, and reused on every
            // repaint.
            SKBitmap jerseyOne = GetJerseyElement(_assembly, LegacyCore.Model.SportLeague.Instance.APP_NAME + ".Assets.Jerseys.j" + jersey.Model + "t1.png");
            SKBitmap jerseyTwo = GetJerseyElement(_assembly, LegacyCore.Model.SportLeague.Instance.APP_NAME + ".Assets.Jerseys.j" + jersey.Model + "t2.png");
            SKBitmap jerseyThree = GetJerseyElement(_assembly, LegacyCore.Model.SportLeague.Instance.APP_NAME + ".Assets.Jerseys.j" + jersey.Model + "t3.png");

            SKTypeface typef = DependencyService.Get<BLM21.Control.IHLM>().GetJerseyTypeFace();


            // Runs on each repaint and captures jersey, name, number, the bitmaps and the typeface
            // from this call.
            canvasView.PaintSurface += (object s, SKPaintSurfaceEventArgs args) =>
            {
                SKImageInfo info = args.Info;
                SKSurface surface = args.Surface;
                SKCanvas canvas = surface.Canvas;

                canvas.Clear();
                // The density turns the base text sizes into device pixels, the unit of info.Rect.
                var scale = (float)DeviceDisplay.MainDisplayInfo.Density;
                var Size = (SKRect)info.Rect;
                // Every one of the 256 entries holds the same value, so the filter sets every
                // pixel's RGB to ColorOne. The null alpha table keeps each pixel's alpha, which
                // turns the layer into a flat-colored shape. For example, ColorOne {200,0,0} makes
                // every visible pixel (200,0,0).
                byte[] colorR = new byte[256];
                byte[] colorG = new byte[256];
                byte[] colorB = new byte[256];
                for (int k = 0; k < 256; k++)
                {
                    colorR[k] = (byte)(jersey.ColorOne[0]);
                    colorG[k] = (byte)(jersey.ColorOne[1]);
                    colorB[k] = (byte)(jersey.ColorOne[2]);
                }
                using (var paint = new SKPaint
                {
                    ColorFilter = SKColorFilter.CreateTable(null, colorR, colorG, colorB)
                })
                {
                    // Each layer is stretched to the full canvas rect, and the layers are drawn in
                    // order 1, 2, 3 so later ones cover earlier ones.
                    canvas.DrawBitmap(jerseyOne, Size, paint);
                }


                // Same flat tint for the second layer, using ColorTwo.
                byte[] colorR1 = new byte[256];
                byte[] colorG1 = new byte[256];
                byte[] colorB1 = new byte[256];
                for (int k = 0; k < 256; k++)
                {
                    colorR1[k] = (byte)(jersey.ColorTwo[0]);
                    colorG1[k] = (byte)(jersey.ColorTwo[1]);
                    colorB1[k] = (byte)(jersey.ColorTwo[2]);
                }
                using (var p = new SKPaint())
                {
                    p.ColorFilter = SKColorFilter.CreateTable(null, colorR1, colorG1, colorB1);
                    canvas.DrawBitmap(jerseyTwo, Size, p);
                }


                // Same flat tint for the third layer, using ColorThree.
                byte[] colorR2 = new byte[256];
                byte[] colorG2 = new byte[256];
                byte[] colorB2 = new byte[256];
                for (int k = 0; k < 256; k++)
                {
                    colorR2[k] = (byte)(jersey.ColorThree[0]);
                    colorG2[k] = (byte)(jersey.ColorThree[1]);
                    colorB2[k] = (byte)(jersey.ColorThree[2]);
                }
                using (var paint3 = new SKPaint
                {
                    ColorFilter = SKColorFilter.CreateTable(null, colorR2, colorG2, colorB2)
                })
                {
                    canvas.DrawBitmap(jerseyThree, Size, paint3);
                }

                SKRect textSize = new SKRect();
                // размер текста подстраивается под ширину
                float textSz = 20f * scale;

                using (var textPaint = new SKPaint() { TextSize = textSz })
                {
                    textPaint.Typeface = typef;
                    textPaint.TextAlign = SKTextAlign.Center;
                    textPaint.MeasureText(name, ref textSize);
                    // Shrinks by 10 pixels at most twice, for example 40, then 30, then 20. Text
                    // that is still wider than the canvas is drawn anyway.
                    if (textSize.Width >= Size.Width)
                    {
                        textSz -= 10f;
                        textPaint.TextSize = textSz;
                        textPaint.MeasureText(name, ref textSize);
                        if (textSize.Width >= Size.Width)
                        {
                            textSz -= 10f;
                            textPaint.TextSize = textSz;
                            textPaint.MeasureText(name, ref textSize);
                        }
                    }

                    textPaint.Color = new SKColor(
                        (byte)jersey.NameColor[0],
                        (byte)jersey.NameColor[1],
                        (byte)jersey.NameColor[2]);
                    // Centered at half the width. textSize.Top is negative above the baseline, so
                    // subtracting it moves the baseline down until the text top sits near 15% of
                    // the height.
                    canvas.DrawText(name, (Size.Width / 2), (Size.Height * 0.15f) - textSize.Top, textPaint);
                }

                // The outline reuses the shrunken size and the same position, and is drawn over
                // the fill with width 1.
                if (jersey.HasNameStroke)
                {
                    using (var textStrokePaint = new SKPaint() { TextSize = textSz })
                    {
                        textStrokePaint.Style = SKPaintStyle.Stroke;
                        textStrokePaint.Color = new SKColor(
                            (byte)jersey.NameStrokeColor[0],
                            (byte)jersey.NameStrokeColor[1],
                            (byte)jersey.NameStrokeColor[2]);
                        textStrokePaint.Typeface = typef;
                        textStrokePaint.TextAlign = SKTextAlign.Center;
                        textStrokePaint.StrokeWidth = 1.0f;
                        canvas.DrawText(name, (Size.Width / 2), (Size.Height * 0.15f) - textSize.Top, textStrokePaint);
                    }
                }

                SKRect textSizeJersey = new SKRect();
                // The number starts at 80 times the density and is not fitted to the width.
                float textSzJersey = 80f * scale;
                // Both branches yield 0.475, so the number sits at the same height on tablets and
                // phones.
                float multiplayerJersey = Device.Idiom == TargetIdiom.Tablet ? 0.475f : 0.475f;

                using (var myJerseyPaint = new SKPaint() { TextSize = textSzJersey })
                {
                    myJerseyPaint.Typeface = typef;
                    // Only the Top of these bounds is used, for vertical placement.
                    myJerseyPaint.MeasureText(number, ref textSizeJersey);
                    myJerseyPaint.TextAlign = SKTextAlign.Center;
                    myJerseyPaint.Color = new SKColor(
                        (byte)jersey.NumberColor[0],
                        (byte)jersey.NumberColor[1],
                        (byte)jersey.NumberColor[2]);
                    // The baseline is 47.5% of the height minus half of Top. For example, a height
                    // of 400 and a Top of -60 give 190 + 30 = 220.
                    canvas.DrawText(number, (Size.Width / 2), (Size.Height * multiplayerJersey) - textSizeJersey.Top / 2, myJerseyPaint);
                }
                if (jersey.HasNumberStroke)
                {
                    using (var myStrokePaint = new SKPaint() { TextSize = textSzJersey })
                    {
                        myStrokePaint.Style = SKPaintStyle.Stroke;
                        myStrokePaint.Color = new SKColor(
                            (byte)jersey.NumberStrokeColor[0],
                            (byte)jersey.NumberStrokeColor[1],
                            (byte)jersey.NumberStrokeColor[2]);
                        myStrokePaint.Typeface = typef;
                        myStrokePaint.TextAlign = SKTextAlign.Center;
                        // The outline is drawn after the fill, with a heavier width of 4.
                        myStrokePaint.StrokeWidth = 4.0f;
                        canvas.DrawText(number, (Size.Width / 2), (Size.Height * multiplayerJersey) - textSizeJersey.Top / 2, myStrokePaint);
                    }                   
                }
            };

            // Handlers are cleared before being set, because Constructor runs again on each Update
            // for the same stk. The lambdas read OnPress and OnLongPress only when a gesture
            // fires, so those actions can be assigned after construction.
            LayoutFactory.ClearPressAndLongPress(stk);
            LayoutFactory.SetLongPress(stk, () => OnLongPress?.Invoke());
            LayoutFactory.SetPress(stk, () => OnPress?.Invoke());


            // Replaces any canvas added by an earlier call.
            stk.Children.Clear();
            stk.Children.Add(canvasView);

        }
        /// <summary>
        /// пытается достать из размеченного в xamarin ресурсе картинку
        /// </summary>
        /// <param name="assembly"></param>
        /// <param name="path"> путь</param>
        /// <returns></returns>
        private SKBitmap GetJerseyElement(Assembly assembly, string path)
        {
            SKBitmap result;
            // The stream is disposed once decoding finishes. The resource name must match the
            // embedded name exactly.
            using (var stream = GetResourceFromAssembly(assembly, path))
            {
                result = SKBitmap.Decode(stream);
            }
            

            return result;
        }

        /// <summary>
        /// возвращает поток информации
        /// </summary>
        /// <param name="assembly"></param>
        /// <param name="path"> путь</param>
        /// <returns></returns>
        private Stream GetResourceFromAssembly(Assembly assembly, string path)
        {
            // GetManifestResourceStream returns null when no resource has that name.
            return assembly.GetManifestResourceStream(path);
        }
        #region events
        /// <summary>
        /// The controller's A button behaves like a tap.
        /// </summary>
        public void GCButtonA()
        {
            OnPress?.Invoke();
        }
        
        public void GCOnSelect()
        {
            // Highlights the selected item. Unselecting restores SeparatorColor, the border color
            // Constructor sets at the start.
            frame.BorderColor = Controller.Theme.MainTextColor;
        }

        public void GCOnUnselect()
        {
            frame.BorderColor = Controller.Theme.SeparatorColor;
        }

        #endregion
    }
}
