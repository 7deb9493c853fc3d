/*
 * Declares an empty class that has no members, state or behavior.
 */
namespace DentedPixel
{
	public class LeanDummy
	{
	}
}
