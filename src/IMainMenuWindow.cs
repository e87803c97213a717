/// <summary>
/// A window of the main menu, shown and hidden by MainMenuHandler.
/// </summary>
public interface IMainMenuWindow {
	void Show();
	void Hide();
}
