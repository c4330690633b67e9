/*
 * Equipment asset subtype with no members of its own.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Helmet.", menuName = "Assets/HelmetAsset")]
public class HelmetAsset : EquipmentAsset
{
}
