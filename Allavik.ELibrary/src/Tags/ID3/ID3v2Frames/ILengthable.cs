/*
 * Contract for objects that expose an integer Length through a read-only property.
 */
namespace Tags.ID3.ID3v2Frames
{
	public interface ILengthable
	{
		int Length { get; }
	}
}
