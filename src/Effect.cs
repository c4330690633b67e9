/// <summary>
/// Effect prefab id: a FastPool pool id (values above 10000 are spawned), None = no effect.
/// </summary>
public enum Effect
{
	None = 0
}
