/// <summary>
/// What a scroll item does when used on another item.
/// </summary>
public enum ScrollProperty
{
	None = 0,
	Enchant,
	FireEnchant,
	PoisonEnchant,
	BleedEnchant,
	IceEnchant,
	PVPEnchant,
	SealEnchant
}
