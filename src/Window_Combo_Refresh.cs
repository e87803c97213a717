/*
 * Shows a labelled bar for the Refresh combo through a static instance and starts hidden.
 * Show_Instance relabels it in the current language and fills it, and RefreshBar then scales the
 * inner bar's width.
 */
using UnityEngine;
using UnityEngine.UI;

public class Window_Combo_Refresh : MonoBehaviour {
    
    public static Window_Combo_Refresh instance;

    private Transform barIn;
    private Vector3 barScale;
    
    private void Awake() {
        instance = this;
        transform.localPosition = Vector3.zero;

        barIn = transform.Find("Bar").Find("Bar");
        barScale = new Vector3(1f, 1f);
        
        Hide_Instance();
    }

    public static void RefreshBar(float barRatio) {
        instance.RefreshBar_Instance(barRatio);
    }

    /// <summary>
    /// Only x scales: a ratio of 0.25 gives a quarter-width bar while y stays 1. The ratio is used
    /// exactly as given.
    /// </summary>
    private void RefreshBar_Instance(float barRatio) {
        barScale.x = barRatio;
        barIn.localScale = barScale;
    }

    public static void Hide() {
        instance.Hide_Instance();
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show() {
        instance.Show_Instance();
    }

    private void Show_Instance() {
        gameObject.SetActive(true);
        transform.Find("Bar").gameObject.SetActive(true);
        transform.Find("Bar").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Combo_Refresh).ToUpper();
        RefreshBar(1f);
    }

}
