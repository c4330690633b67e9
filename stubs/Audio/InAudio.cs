// Stand-in for InAudio's node types (InAudioNode, InMusicGroup): empty components, src only holds them as serialized fields.
public class InAudioNode : UnityEngine.MonoBehaviour { }

public class InMusicGroup : UnityEngine.MonoBehaviour { }
