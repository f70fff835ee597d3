/*
 * Abstract input source for movement axes and jump, which concrete input components implement.
 */
namespace Zensator.DinoFireFighter
{
	public abstract class DfPlayerInput : DfBaseObject
	{
		public abstract float GetHorizontalMovementInput();

		public abstract float GetVerticalMovementInput();

		public abstract bool IsJumpKeyPressed();
	}
}
