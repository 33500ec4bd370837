/*
 * Views of the ad viewer; Closed makes it remove itself.
 */
namespace FiskalClif
{
    public enum DisplayState { Main, Detail, Screenshots, Closed }
}
