/// <summary>
/// Status effects on players and units. UI_Status.statuses is indexed by the value, so its array
/// follows this order (None included at 0). None = 0 is the unset value of ammo and unit assets.
/// </summary>
public enum StatusEffect
{
	None = 0,
	Poison,
	Burning,
	Bleeding,
	IceSlow,
	IronSkin,
	MagicIronSkin,
	Regen,
	Haste,
	PotionBlock,
	MedKitBlock
}
