using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The cloud copy of the options: its field order, and older copies with fewer fields; the input hub's Init.
/// </summary>
public class OptionsTests {

	public OptionsTests() {
		InputHandler.Init();
	}

	[Fact]
	public void SaveStringRoundTripsBindingsAndOlderCopiesArePadded() {
		Options.K_Menu_Back = KeyCode.Backspace;
		Options.b_NewGamePlusUnlocked = true;
		string save = Options.GetSaveString();
		Options.K_Menu_Back = KeyCode.Z;
		Options.LoadSaveString(save);
		Assert.Equal(KeyCode.Backspace, Options.K_Menu_Back);
		Assert.True(Options.IsNewGamePlusUnlocked());

		// A copy written before language and NG+ existed has 31 fields: English, NG+ locked.
		string[] fields = save.Split(new string[] { "|:|" }, StringSplitOptions.None);
		Options.LoadSaveString(string.Join("|:|", fields, 0, 31));
		Assert.Equal(Localization.Language.English, Options.language);
		Assert.False(Options.IsNewGamePlusUnlocked());
	}

	[Fact]
	public void InitAgainHooksTheFrameStepsOnce() {
		int hooks = Dont_Destroy_Creator.updateFunc.GetInvocationList().Length;
		InputHandler.Init();
		Assert.Equal(hooks, Dont_Destroy_Creator.updateFunc.GetInvocationList().Length);
	}
}
