/*
 * Mount item data: an obscured speed read back as a float, sprites for each body part and a riding
 * sound.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[CreateAssetMenu(fileName = "MountAsset.", menuName = "Assets/MountAsset")]
public class MountAsset : ItemAsset
{
    [SerializeField] ObscuredFloat speed;
    public Sprite body;
    public Sprite head;
    public Sprite tail;
    public Sprite arm;
    public Sfx rideSound;

    public float Speed { get { return speed; } }

}
