/*
 * Key item listing the chest objects it opens; CanOpen compares by reference and returns false for
 * anything not listed.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "TreasureKeyAsset.", menuName = "Assets/TreasureKeyAsset")]
public class TreasureKeyAsset : ItemAsset
{
    [SerializeField] ObjectAsset[] opens;

    public bool CanOpen(ObjectAsset chest)
    {
        for (int i = 0; i < opens.Length; i++)
        {
            if (opens[i] == chest)
            {
                return true;
            }
        }
        return false;
    }
}
