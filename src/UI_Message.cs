using UnityEngine;

/// <summary>
/// Short pop-up texts: each one is a pooled UI_MessageItem that fades and returns to its pool.
/// </summary>
public class UI_Message : MonoBehaviour {

    [SerializeField] Transform container;
    [SerializeField] GameObject messagePrefab;

    /// <summary>
    /// translate: text is a Translations key (the English text) to look up; false for text that is
    /// already translated or formatted.
    /// </summary>
    public void Show(string text, bool translate = true) {
        if (translate) {
            text = LanguageController.instance.Translate(text);
        }
        GameObject go = FastPoolManager.GetPool(Definitions.kUIMessagePoolId, messagePrefab, true).FastInstantiate(container);
        if (go == null) return;
        UI_MessageItem item = go.GetComponent<UI_MessageItem>();
        item.poolId = Definitions.kUIMessagePoolId;
        item.Show(text);
    }
}
