/// <summary>
/// Ammo compares its StatusEffect field with StatusEffectType.None, so None here is the
/// StatusEffect value that means "no status effect".
/// </summary>
public static class StatusEffectType
{
	public const StatusEffect None = StatusEffect.None;
}
