/*
 * Runs the credits menu. Awake sets the localised labels and builds a CursorMenu of five link
 * entries. Update feeds that menu each frame and returns to the main menu on the back button. Each
 * entry's click opens a fixed web page in the Steam overlay, and its two delegates from
 * SetBackgroundVisibility tween the entry and turn its Background child on or off.
 */
using Steamworks;
using UnityEngine;
using UnityEngine.UI;

public class Window_Credits : MonoBehaviour, IMainMenuWindow {

    CursorMenu cursorMenu;
    MyUtils.DelVoid onChangeLanguage;
    
    private void Awake() {
        transform.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
        onChangeLanguage = delegate {
            transform.Find("Label_Developer").GetComponent<Text>().text = Localization.GetString(Localization.Key.Developer);
            transform.Find("Label_CheckOut").GetComponent<Text>().text = Localization.GetString(Localization.Key.CheckOutSteamDiscussions);
            transform.Find("Label_ThankYou").GetComponent<Text>().text = Localization.GetString(Localization.Key.ThankYouForSupport);
        };
        onChangeLanguage();
        // Kept in a field so OnDestroy can unsubscribe the same delegate.
        Localization.onChangeLanguage += onChangeLanguage;
        
        cursorMenu = new CursorMenu();
        // The second and third numbers link the entries in a ring: entry 0 points to 4 and 1, and
        // entry 4 points to 3 and 0.
        cursorMenu.AddCursorAction(0, 4, 1, -1, -1, SetBackgroundVisibility("Twitter", false), SetBackgroundVisibility("Twitter", true), Click_Twitter);
        cursorMenu.AddCursorAction(1, 0, 2, -1, -1, SetBackgroundVisibility("Facebook", false), SetBackgroundVisibility("Facebook", true), Click_Facebook);
        cursorMenu.AddCursorAction(2, 1, 3, -1, -1, SetBackgroundVisibility("Forum", false), SetBackgroundVisibility("Forum", true), Click_Forum);
        cursorMenu.AddCursorAction(3, 2, 4, -1, -1, SetBackgroundVisibility("Website", false), SetBackgroundVisibility("Website", true), Click_Website);
        cursorMenu.AddCursorAction(4, 3, 0, -1, -1, SetBackgroundVisibility("Art", false), SetBackgroundVisibility("Art", true), Click_Art);
        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();
    }

    private void OnDestroy() {
        Localization.onChangeLanguage -= onChangeLanguage;
    }

    private void Update() {
        cursorMenu.Update();
        
        // Back returns to the main menu window; Update only runs while Show has the object active.
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back))
            MainMenuHandler.ActiveWindow_Static(MainMenuHandler.WindowType.Main);
    }

    private void Click_Twitter() {
        // Each Click_ method opens one fixed page through the Steam overlay.
        SteamFriends.ActivateGameOverlayToWebPage("https://twitter.com/PixelForgeGames");
    }

    private void Click_Facebook() {
        SteamFriends.ActivateGameOverlayToWebPage("https://www.facebook.com/PixelForgeGames");
    }

    private void Click_Art() {
        SteamFriends.ActivateGameOverlayToWebPage("http://artist-portfolio.example/");
    }

    private void Click_Forum() {
        SteamFriends.ActivateGameOverlayToWebPage("http://steamcommunity.com/app/YOUR_STEAM_APP_ID/discussions/0/");
    }

    private void Click_Website() {
        SteamFriends.ActivateGameOverlayToWebPage("http://www.pixelforgegames.example/");
    }

    /// <summary>
    /// Returns a closure over the name and flag. The child is looked up by name each time the
    /// closure runs, so the entry and its Background child must exist then.
    /// </summary>
    private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
        return delegate {
            if (visibility)
                MyUtils.LeanTweenBubble(transform.Find(transformName).gameObject);
            else
                MyUtils.LeanTweenOut(transform.Find(transformName).gameObject);
            transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
        };
    }

    public void Show() {
        gameObject.SetActive(true);
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

}
