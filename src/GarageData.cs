/// <summary>
/// Static store for the car name, defaulting to "AirdromeCar".
/// </summary>
public static class GarageData
{
	public static string CarName = "AirdromeCar";
}
