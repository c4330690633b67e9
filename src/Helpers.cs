/*
 * Gathers stateless helpers for the UI: unix time conversion against a UTC epoch, an MD5 hex
 * digest, and string builders for stats, counts and timers. Builders that show fixed words fetch
 * them through T, which asks LanguageController for the current language, so their output follows
 * a language switch. UpdateStatsText builds the item tooltip by checking the item's asset types
 * and appending one translated line per non-zero stat through Line.
 */
using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Time conversions, hashing and the UI text formatters. Format strings are translated first;
/// unix times are UTC seconds.
/// </summary>
public static class Helpers
{
	static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// Goes through the singleton, which creates a LanguageController if the scene has none.
	/// </summary>
	static string T(string key)
	{
		return LanguageController.instance.Translate(key);
	}

	public static double GetTimeStamp()
	{
		return ConvertToUnixTimestamp(DateTime.UtcNow);
	}

	/// <summary>
	/// A local time is converted to UTC first; an unspecified time counts as UTC.
	/// </summary>
	public static double ConvertToUnixTimestamp(DateTime date)
	{
		if (date.Kind == DateTimeKind.Local)
		{
			date = date.ToUniversalTime();
		}
		// For example, 1970-01-01 00:01:30 UTC gives 90, and earlier times give negative seconds.
		return (date - epoch).TotalSeconds;
	}

	public static DateTime ConvertFromUnixTimestamp(double timestamp)
	{
		// The result keeps the epoch's UTC kind, so callers convert to local time themselves.
		return epoch.AddSeconds(timestamp);
	}

	/// <summary>
	/// Lower-case hex MD5 of the UTF-8 text.
	/// </summary>
	public static string Md5Sum(string strToEncrypt)
	{
		using (MD5 md5 = MD5.Create())
		{
			// A null input hashes like an empty string.
			byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(strToEncrypt ?? string.Empty));
			StringBuilder sb = new StringBuilder(hash.Length * 2);
			for (int i = 0; i < hash.Length; i++)
			{
				// Two digits per byte, so the 16-byte digest becomes 32 characters.
				sb.Append(hash[i].ToString("x2"));
			}
			return sb.ToString();
		}
	}

	public static string HPString(int current, int max)
	{
		return current + "/" + max;
	}

	public static string HungerString(int current, int max)
	{
		return current + "/" + max;
	}

	public static string Exp(int exp)
	{
		return "+" + exp + " EXP";
	}

	public static string QuantityString(int qty)
	{
		return "x" + qty;
	}

	public static string GemText(int gems)
	{
		return gems + " Gems";
	}

	/// <summary>
	/// Whole hours left as "2d 5h" or "5h".
	/// </summary>
	public static string TimeRemaining(double hours)
	{
		// The cast truncates toward zero and negatives clamp to 0. For example, 53.9 hours gives
		// 53, shown as 2d 5h.
		int h = Math.Max(0, (int)hours);
		string left = h >= 24 ? (h / 24) + "d " + (h % 24) + "h" : h + "h";
		return T(Translations.kTimeLeft) + ": " + left;
	}

	/// <summary>
	/// Fills {0} of a translated text with a value, or appends the value when there is no slot.
	/// </summary>
	public static string ConcatString(string text, string value)
	{
		// For example, "Delete {0}?" with "Sword" gives "Delete Sword?", while "Delete " gives
		// "Delete Sword".
		return text.Contains("{0}") ? string.Format(text, value) : text + value;
	}

	public static string ConfirmDelete(string key, string title)
	{
		return ConcatString(T(key), title);
	}

	public static string PortalText(string key, int minLevel, int maxLevel)
	{
		// The translated text needs {0} and {1} placeholders for the two levels.
		return string.Format(T(key), minLevel, maxLevel);
	}

	public static string LevelRequired(int level)
	{
		return T(Translations.kLevelRequirement) + ": " + level;
	}

	public static string NumberOfWaves(int waves)
	{
		return T(Translations.kNumberOfWaves) + ": " + waves;
	}

	public static string UserAidText(string uid, string aid)
	{
		// The AID part is left out when the account id is null or empty.
		return "UID: " + uid + (string.IsNullOrEmpty(aid) ? string.Empty : "  AID: " + aid);
	}

	public static string SurvivalGames(int survival, int pvp)
	{
		return survival + " (" + pvp + " PVP)";
	}

	public static string ArenaGames(int count)
	{
		return count.ToString();
	}

	public static string DungeonGames(int count)
	{
		return count.ToString();
	}

	public static string PVPArenaGames(int count)
	{
		return count.ToString();
	}

	/// <summary>
	/// The translated title in its rarity colour.
	/// </summary>
	public static string ItemTitleString(ObjectAsset item)
	{
		if (item == null)
		{
			return string.Empty;
		}
		return "<color=" + item.TitleColor + ">" + item.Title + "</color>";
	}

	/// <summary>
	/// Description plus one line per stat of the item, with the enchant added to power and
	/// defence, and the item property (or the given enchant property) named.
	/// </summary>
	public static string UpdateStatsText(ObjectAsset item, int enchant, ItemProperty property)
	{
		if (item == null)
		{
			return string.Empty;
		}
		StringBuilder sb = new StringBuilder(item.Desc);
		// Only the power and defence lines show the enchant bonus; other stats are printed as
		// stored.
		string plus = enchant > 0 ? " (+" + enchant + ")" : string.Empty;

		WeaponAsset weapon = item as WeaponAsset;
		ToolAsset tool = item as ToolAsset;
		EquipmentAsset equipment = item as EquipmentAsset;
		FoodAsset food = item as FoodAsset;
		if (weapon != null)
		{
			Line(sb, Translations.kPower, weapon.Power + plus);
			// A property passed in wins. Otherwise the weapon's default enchant is used, then the
			// equipment's own property, and once one is set the later fallback leaves it alone.
			if (property == ItemProperty.None) property = weapon.defaultEnchant;
		}
		else if (tool != null)
		{
			Line(sb, Translations.kPower, tool.Power + plus);
		}
		// The weapon or tool choice is exclusive, but equipment and food are checked separately,
		// so an asset matching several types gets all their lines.
		if (equipment != null)
		{
			if (equipment.Defense != 0) Line(sb, Translations.kDefense, equipment.Defense + plus);
			if (equipment.MagicDefense != 0) Line(sb, Translations.kMagicDefense, equipment.MagicDefense.ToString());
			if (equipment.HP != 0) Line(sb, "HP", equipment.HP.ToString());
			// Move speed is a fraction shown as a percentage, so 0.15 becomes +15%.
			if (equipment.MoveSpeed != 0) Line(sb, Translations.kMoveSpeed, "+" + Math.Round(equipment.MoveSpeed * 100) + "%");
			if (property == ItemProperty.None) property = equipment.itemProperty;
		}
		if (food != null)
		{
			if (food.HungerRecover != 0) Line(sb, Translations.kHunger, "+" + food.HungerRecover);
			if (food.HPRecover != 0) Line(sb, "HP", "+" + food.HPRecover);
			if (food.Duration > 0) Line(sb, Translations.kDuration, food.Duration + "s");
			StatsFoodAsset stats = food as StatsFoodAsset;
			if (stats != null && stats.PermaHP > 0) sb.Append("\n").Append(T(Translations.kPermentHP)).Append(" ").Append(stats.PermaHP);
		}
		if (item.HP > 0 && (item.Tool || item.Weapon))
		{
			Line(sb, "HP", item.HP.ToString());
		}

		// None and unlisted properties map to null, so no property line is added.
		string prop = PropertyText(property);
		if (prop != null)
		{
			sb.Append("\n").Append(T(prop));
		}
		return sb.ToString();
	}

	static void Line(StringBuilder sb, string key, string value)
	{
		sb.Append("\n").Append(T(key)).Append(": ").Append(value);
	}

	static string PropertyText(ItemProperty property)
	{
		switch (property)
		{
			case ItemProperty.HPRegen: return Translations.kHPRegen;
			case ItemProperty.ImmunePoison: return Translations.kImmunePoison;
			case ItemProperty.ImmuneFire: return Translations.kImmuneFire;
			case ItemProperty.ImmuneBleed: return Translations.kImmuneBleed;
			case ItemProperty.FireEnchanted: return Translations.kFireEnchanted;
			case ItemProperty.PoisonEnchanted: return Translations.kPoisonEnchanted;
			case ItemProperty.BleedEnchanted: return Translations.kBleedEnchanted;
			case ItemProperty.IceEnchanted: return Translations.kIceEnchanted;
			case ItemProperty.PVPEnchanted: return Translations.kPVPEnchanted;
			case ItemProperty.EnchantSeal: return Translations.kSealEnchanted;
			default: return null;
		}
	}
}
