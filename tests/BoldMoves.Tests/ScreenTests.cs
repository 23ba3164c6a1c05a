using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BoldMoves.Tests
{
	public class ScreenTests : EngineTest
	{
		public override void Dispose()
		{
			// Back to the game's own resources for later tests.
			Environment.SetEnvironmentVariable(Resources.kResourcesSetting, null);
			base.Dispose();
		}

		/// Resources of the test's own (pairs of path and text), read in place of the game's until the test ends.
		void OwnResources(params string[] pathsAndTexts)
		{
			string root = Path.Combine(DataFolder, "Resources");
			// Pairs of path and text, so steps of 2; an odd count would index past the end.
			for (int i = 0; i < pathsAndTexts.Length; i += 2)
			{
				// Subfolders such as Dialogs/Sub must exist before writing.
				Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(root, pathsAndTexts[i])));
				File.WriteAllText(Path.Combine(root, pathsAndTexts[i]), pathsAndTexts[i + 1]);
			}
			Environment.SetEnvironmentVariable(Resources.kResourcesSetting, root);
		}

		// S2: a dialog opens from its prefab, its button hides it back to the pool, it shows again
		// as the same object, and Remove destroys it.
		[Fact]
		public void DialogOpensFromItsPrefabHidesToThePoolAndIsRemoved()
		{
			Transform ui = MakeCanvases();
			bool closed = false;
			// The callback fills the dialog before it shows; its button calls the given action.
			var dialog = DialogManager.Instance.Show<GenericDialogController>("GenericDialog", d => d.SetData("Hello", () => closed = true));

			Assert.True(dialog.IsEntered);
			Assert.Same(ui, dialog.transform.parent);
			Assert.Equal("Hello", dialog.Message.text);
			Assert.True(DialogManager.Instance.ModalActive);

			dialog.GetComponentsInChildren<Button>().Single().Press();
			Assert.True(closed);
			// Hidden, not destroyed: the object stays pooled for the next Show.
			Assert.False(dialog.gameObject.activeSelf);
			Assert.False(DialogManager.Instance.IsActiveUI("GenericDialog"));
			Assert.False(DialogManager.Instance.ModalActive);

			// Showing again returns the pooled instance, not a new one.
			Assert.Same(dialog, DialogManager.Instance.Show("GenericDialog"));
			Assert.True(dialog.gameObject.activeSelf);
			Assert.True(DialogManager.Instance.ModalActive);

			bool removed = false;
			DialogManager.Instance.Remove("GenericDialog", () => removed = true);
			// Unity destroys objects at the end of the frame, so one frame passes before the
			// check.
			FrameLoop.Step(FrameLoop.kFrameTime);
			Assert.True(removed);
			// Unity's `==` reports a destroyed object as null; Assert.Null would not.
			Assert.True(dialog == null);
			Assert.Null(DialogManager.Instance.GetActiveDialog("GenericDialog"));
		}

		// A dialog and a module kept in a subfolder open by their path.
		[Fact]
		public void DialogAndModuleInASubfolderOpenByTheirPath()
		{
			MakeCanvases();
			// Prefabs here are JSON text, found by their path under Dialogs.
			OwnResources("Dialogs/Sub/Box.prefab", "{ \"name\": \"Box\", \"components\": [ { \"type\": \"DialogController\" } ] }",
				"Dialogs/Sub/Part.prefab", "{ \"name\": \"Part\", \"components\": [ { \"type\": \"DialogModule\" } ] }");

			DialogController box = DialogManager.Instance.Show("Sub/Box");
			Assert.True(DialogManager.Instance.IsActiveUI("Sub/Box"));
			Assert.NotNull(box.AddModule("Sub/Part", box.gameObject, Vector2.zero));
		}

		// A dialog never shown is made, inactive, on the dialogs' canvas; Show brings that one up.
		[Fact]
		public void ForceGetDialogMakesADialogNeverLoaded()
		{
			Transform ui = MakeCanvases();
			// Made inactive on the dialogs' canvas, without showing it.
			DialogController dialog = DialogManager.Instance.ForceGetDialog("GenericDialog");
			Assert.False(dialog.gameObject.activeSelf);
			Assert.Same(dialog, DialogManager.Instance.Show("GenericDialog"));
			Assert.Same(ui, dialog.transform.parent);
		}

		// HideAll puts every dialog back in the pool; a modal one no longer counts.
		[Fact]
		public void HideAllPutsTheDialogsBackInThePool()
		{
			MakeCanvases();
			DialogManager.Instance.Show("GenericDialog");
			DialogManager.Instance.HideAll();
			Assert.False(DialogManager.Instance.IsActiveUI("GenericDialog"));
			Assert.False(DialogManager.Instance.ModalActive);
		}

		[Fact]
		public void ShowingAnUnknownDialogGivesNothing()
		{
			MakeCanvases();
			Assert.Null(DialogManager.Instance.Show("NoSuchDialog"));
			// An unknown name leaves nothing in the active list.
			Assert.Empty(DialogManager.Instance.mActiveDialogs);
		}

		// A dialog hidden while it is still fading in finishes entering first, then exits.
		[Fact]
		public void HidingADialogThatIsEnteringWaitsUntilItHasEntered()
		{
			MakeCanvases();
			DialogController dialog = DialogManager.Instance.Show("DarkenDialog");
			Image darken = dialog.transform.Find("Darken").GetComponent<Image>();
			bool hidden = false;

			// Hidden while still entering: it stays active until the fade-in is over.
			DialogManager.Instance.Hide("DarkenDialog", () => hidden = true);
			Assert.True(dialog.IsEntering);
			Assert.True(dialog.gameObject.activeSelf);

			// By the time it starts exiting, the darken has reached its full 0.75 alpha.
			Assert.True(FrameLoop.RunUntil(() => dialog.IsExiting, 1.1f));
			Assert.Equal(0.75f, darken.color.a, 2);

			// The exit fades the darken to 0 and only then hides the object.
			FrameLoop.Run(1.1f);
			Assert.True(hidden);
			Assert.Equal(0f, darken.color.a, 2);
			Assert.False(dialog.gameObject.activeSelf);
		}

		// Q3's line modules are added to a dialog's panel, laid out, and destroyed when taken out.
		[Fact]
		public void ModuleIsAddedToAPanelAndRemoved()
		{
			MakeCanvases();
			var dialog = DialogManager.Instance.Show<GenericDialogController>("GenericDialog");
			GameObject panel = dialog.transform.Find("Panel").gameObject;

			var line = (QuoteCardLineModuleController)DialogManager.Instance.AddModuleOld("QuoteCardLineModule", dialog, panel);
			line.SetUp("Be bold.", 80f);

			Assert.Same(panel.transform, line.transform.parent);
			Assert.Same(dialog, line.ModuleParent);
			Assert.Contains(line, dialog.ModulesOld);
			Assert.Equal("Be bold.", line.Line.text);
			Assert.Equal(-80f, line.Rect.anchoredPosition.y);

			DialogManager.Instance.RemoveModuleOld(line, dialog);
			FrameLoop.Step(FrameLoop.kFrameTime);
			// Removal destroys the module at the end of the frame.
			Assert.True(line == null);
			Assert.Empty(dialog.ModulesOld);
		}

		// S7: labels show the copy of their key, upper-cased where asked; an unknown key says so.
		[Fact]
		public void LabelsShowTheTranslatedCopyOfTheirKey()
		{
			var item = new GameObject("Level").AddComponent<ParserItem>();
			item.mKey = "ui_level";
			var quit = new GameObject("Quit").AddComponent<Text>();
			quit.text = "ui_quit";
			quit.gameObject.AddComponent<TextTranslator>().ToUpperCase = true;
			var unknown = new GameObject("Unknown").AddComponent<Text>();
			unknown.text = "no_such_key";
			unknown.gameObject.AddComponent<TextTranslator>();

			// Labels are translated on start, which takes one frame.
			FrameLoop.Step(FrameLoop.kFrameTime);

			Assert.Equal("Level", item.GetText());
			Assert.Equal("QUIT", quit.text);
			Assert.Equal("#Missing Key#", unknown.text);
		}

		// A blank line in the translation CSV is passed over.
		[Fact]
		public void TranslationCsvWithABlankLineLoads()
		{
			// The second line is blank.
			OwnResources("Lines.csv", "Language,English\n\nui_quit,Quit\n");
			var parser = new DataParser("Lines");
			Assert.True(parser.LoadCSV());
			parser.Language = "English";
			Assert.Equal("Quit", parser.TokenFromKey("ui_quit"));
		}

		// S8: a binding copies a property of its dialog into the UI, on start and on refresh.
		[Fact]
		public void BindingCopiesItsDialogsPropertyIntoTheUI()
		{
			MakeCanvases();
			var dialog = DialogManager.Instance.Show<GenericDialogController>("GenericDialog");
			var line = DialogManager.Instance.AddModuleOld("QuoteCardLineModule", dialog, dialog.gameObject);
			var bound = line.transform.Find("Line").gameObject.AddComponent<BindingComponent>();
			bound.DataBinding = "Height";
			bound.UIProperty = "RectTransform.Height";

			FrameLoop.Step(FrameLoop.kFrameTime);

			// The line module's Height (40) is copied to the RectTransform; GetValue gives it as
			// the text "40".
			Assert.Equal(40f, bound.GetComponent<RectTransform>().sizeDelta.y);
			Assert.Contains(bound, UIBindings.Instance.BindingsList);
			Assert.Equal("40", bound.GetValue());
		}
	}
}
