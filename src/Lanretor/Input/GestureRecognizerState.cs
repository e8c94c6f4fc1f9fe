/*
 * Gesture recognizer states; Possible is zero, the default of an unset field.
 */
namespace Lanretor.Input
{
	public enum GestureRecognizerState
	{
		Possible = 0,
		Recognized
	}
}
