using System;
using UnityEngine;

/// <summary>
/// Effect prefab id: a FastPool pool id, 0 = none; only values above 10000 are spawned.
/// A value type with enum-like named values that converts implicitly to int, because callers use
/// it both with casts ((int)effect) and as a plain int (StatsController, MapController).
/// </summary>
[Serializable]
public struct Effect
{
	[SerializeField]
	private int value;

	public Effect(int value)
	{
		this.value = value;
	}

	public static readonly Effect None = new Effect(0);
	public static readonly Effect Blood = new Effect(30004);
	public static readonly Effect Smoke = new Effect(30006);
	public static readonly Effect Dust = new Effect(30007);
	public static readonly Effect Leaves = new Effect(30008);
	public static readonly Effect Rocks = new Effect(30009);
	public static readonly Effect Splash = new Effect(30010);
	public static readonly Effect Burning = new Effect(30011);
	public static readonly Effect Poison = new Effect(30012);
	public static readonly Effect Sparkle = new Effect(30013);
	public static readonly Effect Ice = new Effect(30014);
	public static readonly Effect Summon = new Effect(30015);
	public static readonly Effect Hit = new Effect(30016);

	public static implicit operator int(Effect e)
	{
		return e.value;
	}

	public static explicit operator Effect(int value)
	{
		return new Effect(value);
	}

	public override bool Equals(object obj)
	{
		return obj is Effect && ((Effect)obj).value == value;
	}

	public override int GetHashCode()
	{
		return value;
	}

	public override string ToString()
	{
		return value.ToString();
	}
}
