namespace BRIMELIN
{
	/// <summary>
	/// What a plant grows: field crops (the foodstuffs that are not seafood) or fish in cages.
	/// The value is the index of the plant condition; Foods is another name for Crops.
	/// </summary>
	public enum PlantType
	{
		Crops = 0,
		Fishes = 1,
		Foods = Crops,
	}
}
