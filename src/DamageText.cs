using TMPro;
using UnityEngine;

/// <summary>
/// Floating damage number on the pooled prefab (pool Definitions.kDmgTextPoolId): shows the amount
/// at a position (following `follow` when given) in the enemy or player colour, bigger with a "!"
/// on a critical hit, rises and fades for `duration` seconds, then returns to its pool.
/// </summary>
public class DamageText : MonoBehaviour
{
	public TextMeshPro text;
	public float duration = 0.8f;
	public float rise = 0.8f;

	Transform myTransform;
	Transform follow;
	Vector3 offset;
	Vector3 start;
	Color color;
	float elapsed;
	bool showing;

	void Awake()
	{
		myTransform = transform;
	}

	public void SetDamage(int damage, Transform follow, bool crit, Vector3 pos)
	{
		Show(damage, follow, crit, pos, Definitions.EnemyDamageCol);
	}

	public void SetPlayerDamage(int damage, Transform follow, bool crit, Vector3 pos)
	{
		Show(damage, follow, crit, pos, Definitions.PlayerDamageCol);
	}

	void Show(int damage, Transform follow, bool crit, Vector3 pos, Color col)
	{
		if (myTransform == null) myTransform = transform;
		this.follow = follow;
		offset = follow != null ? pos - follow.position : Vector3.zero;
		start = pos;
		color = col;
		elapsed = 0f;
		showing = true;
		myTransform.position = pos;
		myTransform.localScale = crit ? Vector3.one * 1.5f : Vector3.one;
		if (text != null)
		{
			text.text = crit ? damage + "!" : damage.ToString();
			text.color = col;
		}
	}

	public bool Showing { get { return showing; } }

	void Update()
	{
		if (!showing) return;
		elapsed += Time.deltaTime;
		float t = Mathf.Clamp01(elapsed / duration);
		Vector3 basePos = follow != null ? follow.position + offset : start;
		myTransform.position = basePos + Vector3.up * rise * t;
		if (text != null)
		{
			Color c = color;
			c.a = 1f - t;
			text.color = c;
		}
		if (t >= 1f)
		{
			showing = false;
			follow = null;
			FastPoolManager.GetPool(Definitions.kDmgTextPoolId).FastDestroy(gameObject);
		}
	}
}
