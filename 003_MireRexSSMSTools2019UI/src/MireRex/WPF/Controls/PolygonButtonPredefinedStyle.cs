/*
 * Byte-backed enum of predefined polygon button shapes, numbered 0 to 5 in declared order.
 */
namespace MireRex.WPF.Controls
{
    public enum PolygonButtonPredefinedStyle : byte
    {
        Cross,
        Custom,
        TriangleDown,
        TriangleLeft,
        TriangleRight,
        TriangleUp
    }
}
