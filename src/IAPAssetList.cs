/*
 * Returns the full iapList in paid mode; otherwise it returns a cached copy with every
 * PaidModeOnly entry removed.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "IAPAssetList.", menuName = "Items/IAPAssetList")]
public class IAPAssetList : ScriptableObject
{
    public IAPAsset[] iapList;

    private IAPAsset[] filteredList;

    public IAPAsset[] IapList
    {
        get
        {
            // Outside paid mode, the filtered array is built on first access and reused
            // afterwards, so later changes to iapList do not reach it. The first pass lowers size
            // once for each paid-only entry and the second copies the rest in order: 5 entries
            // with 2 paid-only give an array of 3.
            if (!GameController.instance.PaidMode)
            {
                int size = iapList.Length; ;
                if (this.filteredList == null)
                {
                    for (int i = 0; i < iapList.Length; i++)
                    {
                        if (iapList[i].PaidModeOnly)
                        {
                            size--;
                        }
                    }
                    this.filteredList = new IAPAsset[size];

                    int count = 0;
                    for (int i = 0; i < iapList.Length; i++)
                    {
                        if (iapList[i].PaidModeOnly)
                        {
                            continue;
                        }
                        this.filteredList[count] = iapList[i];
                        count++;
                    }
                }
                return filteredList;
            }
            return iapList;
        }
    }

}
