/// <summary>
/// The three pickup kinds; Scenes.Road builds one road piece for each.
/// </summary>
public enum PickupType
{
	Money,
	Landmine,
	Ice
}
