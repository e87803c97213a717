using System.Collections.Generic;

/// <summary>
/// Keyboard and pad cursor over a menu's entries. Each entry names its up, down, left and right
/// neighbours by index, -1 for none; the cursor moves with the menu directions and Menu_Select runs
/// the entry's click.
/// </summary>
public class CursorMenu {

	public class Single {
		public int index;
		public int upIndex, downIndex, leftIndex, rightIndex;
		public Single up, down, left, right;
		public MyUtils.DelVoid onDeselect;
		public MyUtils.DelVoid onSelect;
		public MyUtils.DelVoid onClick;
	}

	private List<Single> singleList = new List<Single>();
	private Single selected;

	public Single AddCursorAction(int index, int upIndex, int downIndex, int leftIndex, int rightIndex, MyUtils.DelVoid onDeselect, MyUtils.DelVoid onSelect, MyUtils.DelVoid onClick) {
		Single single = new Single {
			index = index, upIndex = upIndex, downIndex = downIndex, leftIndex = leftIndex, rightIndex = rightIndex,
			onDeselect = onDeselect, onSelect = onSelect, onClick = onClick
		};
		singleList.Add(single);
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
		}
	}
}
