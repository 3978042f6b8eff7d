/*
 * Checks the card collection screen, starting from a saved manual user and a local cards.json of
 * one sword and two potions. It covers the table merged with the server's counts or left local
 * without a server, the details panel opening and closing, and names that follow the language.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class CardsTests : MenuTest {
	public CardsTests(){
		SaveUser(1, "anna", "Manual");
		// xUnit builds a new instance for each test, so every test starts from this user and this
		// file.
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "cards.json"), "{'sword': 1, 'potion': 2}");
	}

	// The cards of the table: a name and count, or "?" for an unknown one.
	private string[] Cards(){
		Transform table = menu.cardsTable.transform;
		return Enumerable.Range(0, table.childCount).Select(i => table.GetChild(i).GetComponent<CardUIController>())
			.Select(c => c == null ? "?" : c.nameTxt.text + " " + c.CardView.FoundCount).ToArray();
	}

	[Fact]
	public void CollectionMergedWithTheServerAndDetailsOpenAndClose(){
		// The server's sword count of 3 wins over the local 1, while the local potion count of 2
		// stays.
		StartServer(Users + ", 'cards': {'1': {'sword': 3}}");
		Start();
		Do("ShowCards");
		Assert.Equal(new[]{ "Sword 3", "?", "Potion 2" }, Cards());

		Do("card 3");
		Assert.True(menu.cardDetailsPanel.gameObject.activeSelf);
		Assert.Equal("Potion", menu.CurrentCardDetails.nameTxt.text);
		Assert.Equal(0.78f, menu.cardDetailsPanelImage.color.a, 2);
		Assert.True(menu.cardDetailsPanel.GetComponent<UnityEngine.UI.Button>().enabled);

		Do("HideCardDetails");
		Assert.False(menu.cardDetailsPanel.gameObject.activeSelf);
		Assert.Equal(0f, menu.cardDetailsPanelImage.color.a);
		Assert.False(menu.cardDetailsPanelImage.enabled);
	}

	[Fact]
	public void ServerDownShowsTheLocalCollection(){
		Start();
		Do("ShowCards");
		Assert.Equal(new[]{ "Sword 1", "?", "Potion 2" }, Cards());
	}

	[Fact]
	public void CardsFollowTheLanguage(){
		Start();
		Do("ShowSettingsContainer");
		Do("OnNextLanguageClicked");
		Do("HideSettingsContainer");
		Do("ShowCards");
		Assert.Equal(new[]{ "Schwert 1", "?", "Trank 2" }, Cards());
	}
}
