/*
 * Pairs an object asset with a required count, and describes a summon with its effect, delay and
 * sound.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[CreateAssetMenu(fileName = "StatsEventAsset.", menuName = "Assets/StatsEventAsset")]
public class StatsEventAsset : ScriptableObject
{
    public ObjectAsset kill;
    public ObscuredInt required;
    public ObjectAsset summon;
    public Effect summonEffect;
    public float summonDelay;
    public Sfx summonSound;

    public int Required { get { return required; } }

}
