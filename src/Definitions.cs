/*
 * Game-wide constants and small helpers: obscured version strings, object-pool ids, layer numbers,
 * inventory sizes, tile keys, sorting orders, shake settings, Animator parameter hashes, ES2 save
 * paths, UI colors, status-effect numbers, a random-word picker and rich-text wrappers. Everything
 * is static and read through the class name. Apart from the readonly Animator hashes and the
 * getter-only properties, these are plain public static fields, so assigning one at runtime
 * changes it for every later reader.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class Definitions
{
    /// <summary>
    /// ObscuredString, from the anti-cheat library, keeps these version texts masked in memory, and
    /// a string literal converts to it implicitly.
    /// </summary>
    public static ObscuredString PUNServerVersion = ".02";
    public static ObscuredString AppBuildVersion = ".67";

    public static int kUIMessagePoolId = 29999;
	public static int kMessagePoolId = 30000;
    public static int kLootAnimationPoolId = 30001;
    public static int kDmgTextPoolId = 30002;

    /// <summary>
    /// Unity layer indices; WorldStateController compares gameObject.layer against kPetLayer to
    /// leave pets out of the saved world, so each value must equal the layer index the objects
    /// actually use.
    /// </summary>
    public static int kPlayerLayer = 8;
    public static int kEnemyLayer = 9;
    public static int kNPCLayer = 10;
    public static int kPetLayer = 11;

    public static int kMap = 12;
    public static int kFOV = 13;
    public static int kItemLayer = 14;
    public static int kWeaponLayer = 15;
    public static int kAttackableObjectLayer = 16;
    public static int kAmmoLayer = 19;

	public static int kDefaultFOV = 3;

    public static int MAXSLOTS = 36;
    public static int MAXCOL = 6;
    public static int MAXHOTKEY = 9;
    public static int kDiscoverySlots = 5;

    public static Vector2 kQuaterVector = new Vector2(0.25f, 0.25f);
    public static Vector2 kHalfVector = new Vector2(0.5f, 0.5f);

    /// <summary>
    /// String keys kept in one place so every lookup uses the same spelling; a misspelt key would
    /// compile without error.
    /// </summary>
    public static string kTileHoe = "digTo";
    public static string kTilePick = "pickTo";
    public static string kTileAxe = "axeTo";
    public static string kTileInteract = "brushTo";
    public static string kTileToAsset = "objectAsset";
    public static string kTileWalkable = "walkable";

    /// <summary>
    /// In Unity a higher sorting order draws on top, so placed objects (-5) sit under machine
    /// status icons (-4), which sit under loot (-3).
    /// </summary>
    public static int kPlacedSortingOrder = -5;
    public static int kMachineStatusIconSortingOrder = -4;
    public static int kLootSortingOrder = -3;
    public static float kWeaponStatusEffectPerc = .1f;

    public static float kShakeSpeed = .15f;
    public static float kShakePower = .15f;
    public static Vector3 kShiverPower = new Vector3(0, 0, 5);
    public static float kShiverDuration = 1;

    /// <summary>
    /// Animator.StringToHash runs once, when the class is initialised, so Animator calls can pass
    /// these ints instead of hashing a name each time; the names must match the Animator parameters
    /// exactly, including case.
    /// </summary>
    public readonly static int anim_Direction = Animator.StringToHash("Direction");
    public readonly static int anim_Move = Animator.StringToHash("Move");
    public readonly static int anim_Idle = Animator.StringToHash("Idle");
    public readonly static int anim_Attack = Animator.StringToHash("Attack");
    public readonly static int anim_Moving = Animator.StringToHash("Moving");
    public readonly static int anim_Idling = Animator.StringToHash("Idling");

    /// <summary>
    /// This is the save path for raw data for all characters in a slot
    /// </summary>
    public static string kSavePath_Raw { get { return "raw.es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER"; } }
    /// <summary>
    /// Each path is a file name followed by ES2 settings after '?', and further settings join with
    /// '&amp;', as WorldStateController's Tag does with '&amp;tag=...'. Each getter returns the
    /// same literal on every call.
    /// </summary>
    public static string kSavePath_Raw2 { get { return "raw2.es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER"; } }
    public static string kSavePath_Raw3 { get { return "raw3.es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER"; } }

    /// <summary>
    /// This is the save path that holds all the global data. e.g. Skills, Achievements..
    /// </summary>
    public static string kSavePath_g { get { return "psg3.es?encrypt=true&password=GLOBAL_SAVE_PASSWORD_PLACEHOLDER"; } }

    /// <summary>
    /// This is the save path where all the character chests live
    /// </summary>
    public static string kSavePath { get { return "d.es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER"; } }
    public static string kSavePath_2 { get { return "d2.es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER"; } }
    public static string kSavePath_3 { get { return "d3.es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER"; } }
    public static string kTmp { get { return "tmp.es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER"; } }
    /// <summary>
    /// Same file name as kTmp, tmp.es, but with the password setting that kSavePath_g uses rather
    /// than the one the slot paths use.
    /// </summary>
    public static string kTmp2 { get { return "tmp.es?encrypt=true&password=GLOBAL_SAVE_PASSWORD_PLACEHOLDER"; } }

    public static string kDummy1 { get { return "b1.es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER"; } }
    public static string kDummy2 { get { return "b2.es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER"; } }
    public static string kDummy3 { get { return "b3.es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER"; } }
    public static string kDummy4 { get { return "c1.es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER"; } }
    public static string kDummy5 { get { return "c2.es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER"; } }
    public static string kDummy6 { get { return "c3.es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER"; } }

    /// <summary>
    /// A three-argument Color gets alpha 1 and is opaque; DisabledCol (alpha .4) and FadeColor
    /// (black, alpha 0) are the only ones that are not.
    /// </summary>
    public static Color CursedCol = new Color(.56078434f, .25882354f, .25882354f);
	public static Color DiscoverCol = new Color(.9647059f, .8f, .30588236f);
    public static Color LockedCol = new Color(.19607843f, .19607843f, .19607843f);
    public static Color SlotCol = new Color(.3f, .3f, .3f);
    public static Color DisabledCol = new Color(1f, 1f, 1f, .4f);

    public static Color PlayerDamageCol = new Color(.85f, .22f, .22f);
    public static Color EnemyDamageCol = new Color(.85f, .73f, .36f);

    public static Color FadeColor = new Color(0, 0, 0, 0);

    public static int kHandsDamage
    {
        get
        {
            return 1;
        }
    }

    public static float kHungerRate
    {
        get
        {
            return 1.75f;
        }
    }

    /// <summary>
    /// Each status effect pairs a duration getter with a damage getter; ice pairs its duration with
    /// IceSlow instead.
    /// </summary>
    public static int BurningDuration
    {
        get
        {
            return 5;
        }
    }
    public static int BurningDamage
    {
        get
        {
            return 3;
        }
    }
    public static int PoisonDuration
    {
        get
        {
            return 15;
        }
    }
    public static int PoisonDamage
    {
        get
        {
            return 1;
        }
    }
    public static int BleedDuration
    {
        get
        {
            return 10;
        }
    }
    public static int BleedDamage
    {
        get
        {
            return 1;
        }
    }
    public static int IceDuration
    {
        get
        {
            return 5;
        }
    }
    public static int IceSlow
    {
        get
        {
            return 2;
        }
    }

    public static string[] RandomWord = new string[]
    {
        "Loving",
        "Extroverted",
        "Needy",
        "Witty",
        "Hard",
        "Soft",
        "Jealous",
        "Denomination",
        "Convictious",
        "Worship",
        "Altrusitic",
        "Kind",
        "Fliratious",
        "Waffling",
        "Shallow",
        "Smoking",
        "Prudent",
        "Evangelism",
        "Classic",
        "Fanatic",
        "Wealth",
        "Education"
    };

    /// <summary>
    /// Integer Random.Range excludes its upper bound, so the index runs from 0 to Length - 1, which
    /// is 0 to 21 for the 22 words here. On an empty array Range(0, 0) returns 0 and the indexing
    /// throws IndexOutOfRangeException.
    /// </summary>
    public static string GetRandomWord()
    {
        return RandomWord[Random.Range(0, RandomWord.Length)];
    }

    /// <summary>
    /// Wraps s in a color tag: ColorString("5", "red") gives &lt;color=red&gt;5&lt;/color&gt;. The
    /// color is inserted unchecked, so a malformed value makes a malformed tag.
    /// </summary>
    public static string ColorString(string s, string color)
    {
        return "<color=" + color + ">" + s + "</color>";
    }

    /// <summary>
    /// Produces the same text as EnemyColor; both hard-code red.
    /// </summary>
    public static string DamageColor(string s)
    {
        return "<color=red>" + s + "</color>";
    }

    public static string HeroColor(string s)
    {
        return "<#3CA6B5FF>" + s + "</color>";
    }

    public static string EnemyColor(string s)
    {
        return "<color=red>" + s + "</color>";
    }

	public static string ItemColor(string s)
	{
		return "<color=yellow>" + s + "</color>";
	}
    public static string PoisonColor(string s)
    {
        return "<color=purple>" + s + "</color>";
    }

    /// <summary>
    /// Appends a yellow G after the amount: CoinText("10") gives 10
    /// &lt;color=yellow&gt;G&lt;/color&gt;.
    /// </summary>
    public static string CoinText(string s)
    {
        return s + " <color=yellow>G</color>";
    }

    public static string GemText(string s)
    {
        return s;
    }

    public static void Log(string s)
    {
    }
}
