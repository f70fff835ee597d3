/*
 * Input source that adds the main game window's on-screen joystick to the keyboard axes and reads
 * jump from a key.
 */
using UnityEngine;

namespace Zensator.DinoFireFighter
{
	public class DfPlayerKeyboardInput : DfPlayerInput
	{
		public string HorizontalInputAxis = "Horizontal";

		public string VerticalInputAxis = "Vertical";

		public KeyCode JumpKey = KeyCode.Space;

		public bool UseRawInput = true;

		protected Joystick VirtualJoystick;

		public void Start()
		{
		}

		public override float GetHorizontalMovementInput()
		{
			var virtualJoystickInput = DfWindow_MainGame.Instance.VirtualJoystick.Horizontal;

			if (UseRawInput)
			{
				// The raw axis skips Unity's smoothing. The sum is not clamped, so full keyboard
				// plus full joystick input gives 2.
				return Input.GetAxisRaw(HorizontalInputAxis) + virtualJoystickInput;
			}
			return Input.GetAxis(HorizontalInputAxis) + virtualJoystickInput;
		}

		public override float GetVerticalMovementInput()
		{
			var virtualJoystickInput = DfWindow_MainGame.Instance.VirtualJoystick.Vertical;

			if (UseRawInput)
			{
				return Input.GetAxisRaw(VerticalInputAxis) + virtualJoystickInput;
			}
			return Input.GetAxis(VerticalInputAxis) + virtualJoystickInput;
		}

		public override bool IsJumpKeyPressed()
		{
			// True on every frame the key is held, not only on the frame it is first pressed.
			return Input.GetKey(JumpKey);
		}
	}
}
