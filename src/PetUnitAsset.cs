/*
 * Unit data for a pet, adding only the property it follows.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PetUnitAsset.", menuName = "Assets/PetUnitAsset")]
public class PetUnitAsset : UnitAsset
{
    public ItemProperty followProperty;
}
