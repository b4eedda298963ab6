using UnityEngine.InputSystem;

/// <summary>
/// The Player actions of the input actions asset, as Unity generates them.
/// </summary>
public class InputMaster
{
    public PlayerActions Player = new PlayerActions();

    public class PlayerActions
    {
        public InputAction Shoot = new InputAction(binding: "<Mouse>/leftButton");
        public InputAction Ultimate = new InputAction(binding: "<Mouse>/rightButton");
        public InputAction Dash = new InputAction(binding: "<Keyboard>/space");
        public InputAction Move = new InputAction(binding: "<Gamepad>/leftStick");

        public void Enable()
        {
            Shoot.Enable();
            Ultimate.Enable();
            Dash.Enable();
            Move.Enable();
        }

        public void Disable()
        {
            Shoot.Disable();
            Ultimate.Disable();
            Dash.Disable();
            Move.Disable();
        }
    }
}
