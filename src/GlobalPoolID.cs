/// <summary>
/// FastPool ids of the scene's preconfigured global pools (the first four mirror Definitions).
/// Effect ids (Effect) and asset ids must not reuse these numbers.
/// </summary>
public enum GlobalPoolID
{
	UIMessage = 29999,
	Message = 30000,
	LootAnimation = 30001,
	DamageText = 30002,
	Fireworks = 30003,
	Slash = 30005
}
