/// <summary>
/// Settings of a table element's full collider. MagnetOrBoolean is the per-point switch a drag
/// point carries; every caller creates points with it Off.
/// </summary>
public static class FullCollider_Enum
{
	public enum MagnetOrBoolean
	{
		Off,
		On
	}
}
