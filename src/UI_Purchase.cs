/*
 * Store panel for gem packages. Setup hides the canvas and every price row. InitIAP reveals a row
 * and fills in its localized price as each product is reported. Each BuyPackageN button asks PPPP
 * to buy one fixed product.
 */
using Mad2D;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;


public class UI_Purchase : UI_Panel
{
    [SerializeField] private TextMeshProUGUI[] titles;
    [SerializeField] private TextMeshProUGUI[] prices;

    protected override void Setup()
    {
        CanvasOn(false);

        for (int i = 0; i < prices.Length; i++)
        {
            prices[i].transform.parent.gameObject.SetActive(false);
        }
    }

    protected override void ShowPanel()
    {
        base.ShowPanel();
        CanvasOn(true);
    }

    protected override void HidePanel()
    {
        base.HidePanel();
        CanvasOn(false);
    }

    /// <summary>
    /// An index at or past prices.Length is ignored, so that product shows no row. The parent of
    /// each price text is the row that gets shown.
    /// </summary>
    public void InitIAP(Product product, string id, int index)
    {
        if (index < prices.Length)
        {
            prices[index].transform.parent.gameObject.SetActive(true);
            prices[index].text = product.metadata.localizedPriceString;
        }
        
    }

    public void BuyPackage1()
    {
        PPPP.Instance.BuyProductID(PPPP.kPackage10);
    }

    public void BuyPackage2()
    {
        PPPP.Instance.BuyProductID(PPPP.kPackage50);
    }

    public void BuyPackage3()
    {
        PPPP.Instance.BuyProductID(PPPP.kPackage200);
    }

    public void BuyPackage4()
    {
        PPPP.Instance.BuyProductID(PPPP.kPackage500);
    }

    public void BuyPackage5()
    {
        PPPP.Instance.BuyProductID(PPPP.kPackage2000);
    }

    public void BuyPackage6()
    {
        PPPP.Instance.BuyProductID(PPPP.kPackage10000);
    }


}
