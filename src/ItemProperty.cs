/// <summary>
/// Equipment passives, weapon enchants and follow lures. None must be 0: slots test
/// `property == 0` for "no enchant".
/// </summary>
public enum ItemProperty
{
	None = 0,
	HPRegen,
	ChickenFollow,
	DropProtect,
	ImmunePoison,
	ImmuneFire,
	ImmuneBleed,
	FireEnchanted,
	PoisonEnchanted,
	BleedEnchanted,
	IceEnchanted,
	PVPEnchanted,
	MoveSpeed,
	EnchantSeal,
	PetFollow
}
