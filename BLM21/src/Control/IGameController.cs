/*
 * Contract for an element that a game controller can select and unselect and that reacts to the A
 * button.
 */
namespace BLM21.Control
{
    public interface IGameController
    {
        bool _GCSelected { get; set; }
        bool GCSelected { get; set; }
        bool GCIsSelectable { get; set; }

        void GCOnSelect();
        void GCOnUnselect();

        void GCButtonA();
    }
}
