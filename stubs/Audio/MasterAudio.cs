// Stand-in for DarkTonic.MasterAudio: src only imports the namespace; PlaySound records into the AudioController stand-in's played list.
namespace DarkTonic.MasterAudio
{
    public static class MasterAudio
    {
        public static void PlaySound(string sType) { global::AudioController.Play(sType); }
    }
}
