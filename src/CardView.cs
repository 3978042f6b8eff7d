/// <summary>
/// A droppable item shown as a card, with a fixed ID, name and description, plus how often it was
/// found.
/// </summary>
public class CardView {
	public CardView(string id, string name, string description){
		ID = id;
		Name = name;
		Description = description;
	}

	public string ID { get; private set; }
	public string Name { get; private set; }
	public string Description { get; private set; }
	public int FoundCount { get; set; }
}
