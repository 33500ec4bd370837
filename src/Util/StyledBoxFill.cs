/*
 * Three fill modes: bounding box, minimum edge, maximum edge.
 */
namespace Util
{
    enum StyledBoxFill
    {
        BoundingBox, MinimumEdge, MaximumEdge
    }
}
