/*
 * Projectile item data: damage, lifetime, speed, whether it dies on collision, and an optional
 * status effect with its chance, duration and value. Values are stored as ObscuredTypes and read
 * back as plain numbers through properties, and Damage overrides the ObjectAsset member.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[CreateAssetMenu(fileName = "Ammo.", menuName = "Assets/AmmoAsset")]
public class AmmoAsset : ObjectAsset {
    public ObscuredInt damage;
    public ObscuredFloat duration;
    public ObscuredFloat speed;
    public ObscuredBool deathOnCollision;
    public StatusEffect statusEffect;
    [SerializeField]
    private ObscuredFloat statusChance;
    [SerializeField]
    private ObscuredInt statusDuration;
    [SerializeField]
    private ObscuredInt statusValue;
    public int StatusDuration {
        get {
            return statusDuration;
        }
    }
    public int StatusValue {
        get {
            return statusValue;
        }
    }
    public float StatusChance {
        get {
            return statusChance;
        }
    }
    public float Speed {
        get {
            return speed;
        }
    }
	public float Duration {
		get {
			return duration;
		}
	}
    public override int Damage {
        get {
            return damage;
        }
    }
}
