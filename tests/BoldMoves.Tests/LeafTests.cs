using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BoldMoves.Tests
{
	public class LeafTests : EngineTest
	{
		// S6: a pool of the GameTile prefab parks its copies, hands them out, takes them back and
		// grows when all are out.
		[Fact]
		public void PoolHandsOutTakesBackAndGrows()
		{
			// The holder must exist before the Pool is made, because the pool parks its copies
			// under the object of this name.
			var holder = new GameObject("ResourcePool");
			var prefab = (GameObject)Resources.Load("Game/Objects/GameTile");
			var pool = new Pool(prefab, "GameTile", 2);

			Assert.Equal(2, pool.PoolSize);
			Assert.All(pool.PooledObjects, go => Assert.False(go.activeSelf));
			Assert.All(pool.PooledObjects, go => Assert.Same(holder.transform, go.transform.parent));

			GameObject first = pool.GetItem();
			GameObject second = pool.GetItem();
			// Both tiles are out, so the third GetItem grows the pool to 3.
			GameObject third = pool.GetItem();
			Assert.Equal(3, pool.PoolSize);
			Assert.Equal(3, new[] { first, second, third }.Distinct().Count());
			Assert.True(third.activeSelf);
			// Handed-out copies carry the pool's name, not Instantiate's "(Clone)" name.
			Assert.Equal("GameTile", third.name);

			pool.FreeItem(second);
			Assert.False(second.activeSelf);
			Assert.True(pool.IsAvailable(1));
			Assert.Same(second, pool.GetItem());
			Assert.False(pool.IsAvailable(5));

			pool.ClearPool();
			// Destruction takes effect one frame later; `first == null` is Unity's null check for
			// a destroyed object.
			FrameLoop.Step(FrameLoop.kFrameTime);
			Assert.Equal(0, pool.PoolSize);
			Assert.True(first == null);
		}

		// A pool handed an object it did not make destroys it; one without a prefab hands out nothing.
		[Fact]
		public void PoolRejectsStrangersAndNeedsAPrefab()
		{
			var pool = new Pool((GameObject)Resources.Load("Game/Objects/GameTile"), "GameTile", 1);
			var stranger = new GameObject("GameTile");
			// An object the pool did not make is destroyed, and the pool's size does not change.
			pool.FreeItem(stranger);
			FrameLoop.Step(FrameLoop.kFrameTime);
			Assert.True(stranger == null);
			Assert.Equal(1, pool.PoolSize);

			var empty = new Pool(null, "Missing", 3);
			Assert.Equal(0, empty.PoolSize);
			Assert.Null(empty.GetItem());
		}

		// S5: the light loading dialog opens from its prefab with its translated label and shows progress.
		[Fact]
		public void LoadingDialogShowsTextAndProgress()
		{
			MakeCanvases();
			var loading = DialogManager.Instance.Show<LoadingController>("LoadingLightDialog");
			// One frame, so the dialog's Start fills in the translated label.
			FrameLoop.Step(FrameLoop.kFrameTime);
			Assert.Equal("LOADING", loading.Label.text);
			Assert.Equal(0f, loading.ProgressBar.fillAmount);

			// 1.5 is clamped to a full bar.
			loading.Progress(1.5f);
			loading.SetText("Quote cards");
			Assert.Equal(1f, loading.ProgressBar.fillAmount);
			Assert.Equal("Quote cards", loading.Label.text);
		}

		// T1: the chapter editor's info dialog edits the chapter's AreaData in place and closes.
		[Fact]
		public void EditChapterInfoSavesIntoTheChapter()
		{
			MakeCanvases();
			var area = new AreaData { Name = "Beginnings", Map = "Map1", Environment = "Forest", HexRingColor = "FF0000" };
			// Index 0 shows as "Chapter 1".
			var dialog = DialogManager.Instance.Show<EditChapterInfoController>("EditChapterInfoDialog", d => d.PopulateFields(0, area));
			Assert.Equal("Chapter 1", dialog.Title.text);
			Assert.Equal("Forest", dialog.EnvironmentInput.text);

			dialog.NameInput.text = "New Beginnings";
			// The surrounding spaces are trimmed on save. Fields the test does not edit keep their
			// values.
			dialog.ColorInput.text = " 00FF00 ";
			dialog.transform.Find("Panel/SaveButton").GetComponent<Button>().Press();
			// One second gives the dialog time to close.
			FrameLoop.Run(1f);

			Assert.Equal("New Beginnings", area.Name);
			Assert.Equal("00FF00", area.HexRingColor);
			Assert.Equal("Map1", area.Map);
			Assert.Null(DialogManager.Instance.GetActiveDialog("EditChapterInfoDialog"));
		}

		// T2/T3: the enum drop-down lists the enum's names, shows the value set, and sends the item picked.
		[Fact]
		public void EnumDropDownListsPicksAndIgnoresUnknownItems()
		{
			var root = new GameObject("PayloadTypeDropDown");
			var dropDown = root.AddComponent<DropDownEnumListController>();
			dropDown.EnumName = "DispenseType";
			dropDown.ListPanel = new GameObject("ListPanel");
			dropDown.ListPanel.transform.SetParent(root.transform, false);
			// The list starts hidden, so ToggleList opens it.
			dropDown.ListPanel.SetActive(false);
			dropDown.ItemTemplate = new GameObject("ItemTemplate");
			dropDown.ItemTemplate.AddComponent<Button>();
			new GameObject("Label").AddComponent<Text>().transform.SetParent(dropDown.ItemTemplate.transform, false);
			var box = new GameObject("ActiveDropDown");
			box.AddComponent<Text>();
			var picked = new List<string>();
			dropDown.OnSelectionChanged.AddListener(picked.Add);
			// One frame, so Start fills the list from the enum.
			FrameLoop.Step(FrameLoop.kFrameTime);

			// SetSelection shows the value without raising OnSelectionChanged.
			dropDown.SetSelection("RedNormal", box);
			Assert.Equal("RedNormal", box.GetComponent<Text>().text);
			Assert.Empty(picked);

			dropDown.ToggleList();
			Assert.True(dropDown.ListPanel.activeSelf);
			Assert.Equal(System.Enum.GetNames(typeof(DispenseType)), dropDown.ListPanel.GetComponentsInChildren<Text>().Select(t => t.text));
			// List items are named after the enum names.
			dropDown.ListPanel.transform.Find("BlueNormal").GetComponent<Button>().Press();

			Assert.False(dropDown.ListPanel.activeSelf);
			Assert.Equal(new[] { "BlueNormal" }, picked);
			Assert.Equal("BlueNormal", box.GetComponent<Text>().text);

			// A name that is not in the enum changes nothing and sends nothing.
			dropDown.Select("NoSuchPayload");
			Assert.Equal("BlueNormal", box.GetComponent<Text>().text);
			Assert.Single(picked);
		}

		// M4: a parallax layer's sprites draw in its group's band, nearer layers above farther ones.
		[Fact]
		public void ParallaxLayerSortsItsSpritesInItsGroup()
		{
			var layer = new GameObject("Trees").AddComponent<ParallaxObjectController>();
			layer.Distance = 30;
			layer.SpriteGroup = SpriteOrderGroup.Midground;
			var sprite = new GameObject("Tree").AddComponent<SpriteRenderer>();
			sprite.transform.SetParent(layer.transform, false);

			Assert.True(layer.Initialize(100f, 1f));
			// 70 = 100 − 30: a layer at Distance 30, with 100 as the first argument, sorts 70
			// above its group's base.
			Assert.Equal((int)SpriteOrderGroup.Midground + 70, sprite.sortingOrder);
		}
	}
}
