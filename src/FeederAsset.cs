/*
 * Item asset with an alternate sprite, the object asset it accepts and an obscured maximum feed
 * count.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[CreateAssetMenu(fileName = "Feeder.", menuName = "Assets/FeederAsset")]
public class FeederAsset : ItemAsset
{
    public Sprite onSprite;
    public ObjectAsset accepts;
    public ObscuredInt maxFeed;
}
