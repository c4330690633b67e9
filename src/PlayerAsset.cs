/*
 * Appearance choices for the player: hair sprites, each with its own size and position, and face
 * sprites.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PlayerAsset", menuName = "Assets/PlayerAsset")]
public class PlayerAsset : ScriptableObject
{
    [System.Serializable]
    public struct CharacterHair
    {
        public Sprite sprite;

        public Vector2 spriteSize;
        public Vector2 spritePos;
    }

    public CharacterHair[] hair;
    public Sprite[] face;
}
