// Stand-in for DOTween (DG.Tweening): the game only imports the namespace and calls nothing in it.
namespace DG.Tweening
{
    public static class DOTween
    {
    }
}
