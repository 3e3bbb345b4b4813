/*
 * A Label that also implements IOnClick, exposing its own Text through that interface's Text
 * member.
 */
using BLM21.Control;
using BLM21.View;
using Xamarin.Forms;

namespace BLM21.Renderer
{
    public class DataLabel : Label, IOnClick
    {
        public DataLabel() : base()
        {
        }

        string IOnClick.Text { get { return Text; } set { Text = value; } }
    }
}
