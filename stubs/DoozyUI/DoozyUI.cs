// Stand-in for DoozyUI: the game only imports the namespace and calls nothing in it.
namespace DoozyUI
{
    public static class UIElement
    {
    }
}
