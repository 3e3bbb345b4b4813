/*
 * Contract for a view that owns a GameControllerArray and receives button, joystick and pad input.
 */
namespace BLM21.Control
{
    public interface IGameControllerArray
    {
        GameControllerArray GameControllerArray { get; set; }

        void ButtonA();
        void ButtonX();

        void LeftJoyStick(float x, float y);
        void Pad(int position);
    }
}
