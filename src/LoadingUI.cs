/*
 * Sets the Loading_Label child text to the localized loading string, uppercased, plus an ellipsis.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingUI : MonoBehaviour {

    private void Awake() {
        transform.Find("Loading_Label").GetComponent<Text>().text = Localization.GetString(Localization.Key.Loading).ToUpper() + "...";
    }

}
