// Stand-in for the PathologicalGames namespace: src only imports it (no member is used), so it only has to exist.
namespace PathologicalGames
{
    public class SpawnPool { }
}
