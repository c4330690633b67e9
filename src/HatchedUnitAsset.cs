/*
 * Unit asset with farm-animal settings: an adult unit and hours until adulthood, feeding and egg
 * laying, the feeder and its layer mask, a find-food range defaulting to 5, and the items that
 * make it a pet.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using GalneVan;
using UnityEngine;

[CreateAssetMenu(fileName = "HatchedUnit.", menuName = "Assets/HatchedUnitAsset")]
public class HatchedUnitAsset : UnitAsset
{
    [Header("Farm animal")]
    public UnitAsset adultHood;
    public ObscuredInt hourToAdult;
    public ObscuredInt hourToFeed;
    public ObjectAsset feeder;
    public LayerMask feederLayerMask;
    public ObscuredInt hourToLayEgg;
    public ObjectAsset eggObject;
    public ItemProperty followProperty;
    public ObscuredFloat findFoodRange = 5f;
    [Header("Give these to make it pet")]
    public ObjectAsset itemToMakePet;
    public ObjectAsset petItem;
}
