/*
 * Reads player input to move the overmap marker, pick the simulation speed state and open the
 * overmap windows. Update recomputes overmapSimState before checking isEnabled, so the state stays
 * current even while input is off. After that check it reads movement and buttons. Moving clears
 * the active building. Each window-opening button sets isEnabled to false, so input stays off
 * until other code turns it back on.
 */
using UnityEngine;
using Pathfinding;

public static class OvermapControls {

    public static bool isEnabled = false;


    public static OvermapSceneHandler.OvermapSimState overmapSimState;



	/// <summary>
	/// This is a static class rather than a MonoBehaviour, so it runs only when a caller invokes
	/// it. Movement is scaled by Time.deltaTime, so it expects one call per frame.
	/// </summary>
	public static void Update () {
        if (OvermapSceneHandler.activeBuilding != null) {
            overmapSimState = OvermapSceneHandler.OvermapSimState.Building;
        } else {
            overmapSimState = OvermapSceneHandler.OvermapSimState.Paused;
        }

        if (!isEnabled) { return; }
        // Movement
        Vector2 movementVector = InputHandler.GetMovementVectorNormalized();

        // Holding RunOvermapSim takes priority over movement: the state becomes Fast and the
        // active building is kept, though the marker still moves below.
        if (InputHandler.GetButton(InputHandler.ButtonAction.RunOvermapSim)) {
            overmapSimState = OvermapSceneHandler.OvermapSimState.Fast;
        } else if (movementVector != Vector2.zero) {
            // Move
            OvermapSceneHandler.SetActiveBuilding(null);
            Window_BuildingInfo.CancelBuilding();
            overmapSimState = OvermapSceneHandler.OvermapSimState.Normal;
        } else if (OvermapSceneHandler.activeBuilding != null) {
            overmapSimState = OvermapSceneHandler.OvermapSimState.Building;
        }



        if (movementVector != Vector2.zero) {
            // Deep in enemy territory the step drops to 65 percent. With speed 10, deltaTime 0.02
            // and sim speed 1, the step is 0.2 outside and 0.13 inside.
            if (Region.IsPositionDeepInEnemyTerritory(Overmap.overmapPlayer.position)) {

                // The ray length equals this frame's step, so the marker moves only if nothing on
                // the mask lies within that step. A hit cancels the whole move instead of moving
                // up to the obstacle.
                RaycastHit2D hit = TestRaycast(Overmap.overmapPlayer.position, movementVector, GameState.overmapUpgrades.GetSpeed() * .65f * Time.deltaTime * OvermapSceneHandler.GetOvermapSimSpeed_Static());
                if (hit.collider == null) {
                    Overmap.overmapPlayer.position += movementVector * GameState.overmapUpgrades.GetSpeed() * .65f * Time.deltaTime * OvermapSceneHandler.GetOvermapSimSpeed_Static();
                }
            } else {
                RaycastHit2D hit = TestRaycast(Overmap.overmapPlayer.position, movementVector, GameState.overmapUpgrades.GetSpeed() * Time.deltaTime * OvermapSceneHandler.GetOvermapSimSpeed_Static());
                if (hit.collider == null) {
                    Overmap.overmapPlayer.position += movementVector * GameState.overmapUpgrades.GetSpeed() * Time.deltaTime * OvermapSceneHandler.GetOvermapSimSpeed_Static();
                }
            }
        }


        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Select)) {
            OvermapHandler.PlayerButtonPress(Player.GamepadButton.A);
        }
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Action_1)) {
            OvermapHandler.PlayerButtonPress(Player.GamepadButton.X);
        }
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Action_2)) {
            OvermapHandler.PlayerButtonPress(Player.GamepadButton.Y);
        }
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Prev)) {
            if (GameState.CanBuildOvermapBuildings()) {
                // Show Window_OvermapBuilding
                isEnabled = false;
                Window_OvermapBuilding.Show();
            }
        }
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.SelectButton)) {
            isEnabled = false;
            Sound_Manager.PlaySound(myNameSpace.Sound.Open_Map);
            Window_PlayerUpgrades_2.Show();
        }
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.StartButton)) {
            isEnabled = false;
            Window_OvermapMenu.Show();
        }
    }

    /// <summary>
    /// Casts along dir using GameHandler.layerMaskExceptObjects. The Vector3 arguments convert to
    /// Vector2, dropping z.
    /// </summary>
    private static RaycastHit2D TestRaycast(Vector3 from, Vector3 dir, float distance) {
        return Physics2D.Raycast(from, dir, distance, GameHandler.layerMaskExceptObjects);
    }
}
