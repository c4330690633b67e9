/// <summary>
/// Sound effect ids; each name is the audio item name that SoundController plays. Values must stay
/// distinct (SfxExtensions builds a dictionary). None = 0 is "no sound" for RpcAttack and
/// PlayerWeapon; only `none` is skipped by SoundController.PlaySfx.
/// </summary>
public enum Sfx
{
	None = 0,
	none = 1,
	click,
	purchase,
	trash,
	loot,
	coin,
	camera,
	emote,
	footsteps,
	gameover,
	inventoryToggle,
	openTreasure,
	questComplete,
	summon,
	swordSwing,
	hit,
	chop,
	mine,
	dig,
	eat,
	plant,
	bake
}
