using UnityEngine;

/// <summary>
/// On the battle's UI canvas: gives the camera that draws the canvas to the windows that turn world
/// positions into canvas positions.
/// </summary>
public class UICanvas : MonoBehaviour {

	public static Camera uiCamera;

	public Camera m_UICamera;

	private void Awake() {
		uiCamera = m_UICamera;
	}
}
