// Stand-in for the DarkTonic.MasterAudio namespace: src only imports it (no member is used), so it only has to exist.
namespace DarkTonic.MasterAudio
{
    public static class MasterAudio { }
}
