using System.Collections.Generic;

/// <summary>
/// Keyboard and pad cursor over a menu's entries. Each entry names its up, down, left and right
/// neighbours by index, -1 for none; the cursor moves with the menu directions, Menu_Select runs
/// the entry's click and Menu_Action_1/2 its two actions.
/// </summary>
public class CursorMenu {

	public class Single {
		public int index;
		public int upIndex, downIndex, leftIndex, rightIndex;
		public Single up, down, left, right;
		public MyUtils.DelVoid onDeselect;
		public MyUtils.DelVoid onSelect;
		public MyUtils.DelVoid onClick;
		public MyUtils.DelVoid onAction1;
		public MyUtils.DelVoid onAction2;
	}

	private List<Single> singleList = new List<Single>();
	private Single selected;

	public Single AddCursorAction(int index, int upIndex, int downIndex, int leftIndex, int rightIndex, MyUtils.DelVoid onDeselect, MyUtils.DelVoid onSelect, MyUtils.DelVoid onClick, MyUtils.DelVoid onAction1 = null) {
		Single single = new Single {
			index = index, upIndex = upIndex, downIndex = downIndex, leftIndex = leftIndex, rightIndex = rightIndex,
			onDeselect = onDeselect, onSelect = onSelect, onClick = onClick, onAction1 = onAction1
		};
		singleList.Add(single);
		return single;
	}

	/// <summary>
	/// The next index and no neighbours; the caller links the returned entry before SetupDirections.
	/// </summary>
	public Single AddCursorAction(MyUtils.DelVoid onDeselect, MyUtils.DelVoid onSelect, MyUtils.DelVoid onClick, MyUtils.DelVoid onAction1, MyUtils.DelVoid onAction2) {
		Single single = AddCursorAction(singleList.Count, -1, -1, -1, -1, onDeselect, onSelect, onClick, onAction1);
		single.onAction2 = onAction2;
		return single;
	}

	/// <summary>
	/// Links each entry to its neighbours once all entries are added.
	/// </summary>
	public void SetupDirections() {
		foreach (Single single in singleList) {
			single.up = GetSingle(single.upIndex);
			single.down = GetSingle(single.downIndex);
			single.left = GetSingle(single.leftIndex);
			single.right = GetSingle(single.rightIndex);
		}
	}

	private Single GetSingle(int index) {
		foreach (Single single in singleList) {
			if (single.index == index) return single;
		}
		return null;
	}

	/// <summary>
	/// Deselects every entry and selects index 0, so exactly one highlight shows.
	/// </summary>
	public void SelectFirstAction() {
		foreach (Single single in singleList) {
			if (single.onDeselect != null) single.onDeselect();
		}
		selected = GetSingle(0);
		if (selected != null && selected.onSelect != null) selected.onSelect();
	}

	/// <summary>
	/// Deselects the current entry but remembers it for SelectPreviouslySelectedIndex.
	/// </summary>
	public void TriggerDeselectFunc() {
		if (selected != null && selected.onDeselect != null) selected.onDeselect();
	}

	public void SelectPreviouslySelectedIndex() {
		if (selected != null && selected.onSelect != null) selected.onSelect();
	}

	private void Select(Single single) {
		if (single == null) return;
		if (selected != null && selected.onDeselect != null) selected.onDeselect();
		selected = single;
		if (selected.onSelect != null) selected.onSelect();
	}

	public void Update() {
		if (selected == null) return;
		if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Up)) {
			Select(selected.up);
		} else if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Down)) {
			Select(selected.down);
		} else if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Left)) {
			Select(selected.left);
		} else if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Right)) {
			Select(selected.right);
		} else if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Select)) {
			if (selected.onClick != null) selected.onClick();
		} else if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Action_1)) {
			if (selected.onAction1 != null) selected.onAction1();
		} else if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Action_2)) {
			if (selected.onAction2 != null) selected.onAction2();
		}
	}
}
