// Stand-in for Master Audio (DarkTonic.MasterAudio): the game only imports the namespace and calls nothing in it.
namespace DarkTonic.MasterAudio
{
    public static class MasterAudio
    {
    }
}
