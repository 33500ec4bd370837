/*
 * Horizontal text alignment choices: left, right or centered.
 */
namespace FiskalClif
{
    public enum TextAlignments { Left, Right, Center }
}
