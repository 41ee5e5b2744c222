/*
 * Shapes a drawing object can take: Circle (0) or Rectangle (1).
 */
namespace FControls
{
	public enum DrawingObjectType
	{
		Circle,
		Rectangle
	}
}
