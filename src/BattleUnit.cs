using UnityEngine;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

/// <summary>
/// One fighter of BattleField ("Player", "Dog", "enemy1".."enemy3"): a fight-time copy of a
/// Character that builds its attacks (MakeAttack) and takes the attacks aimed at it (TakeAttack).
/// Rates are 0..1; the ext values of Buffer are percent of the stat (ExtCrt/ExtHit/ExtDodge/
/// ExtDismiss are percentage points).
/// - Turns: SetupTurn gives an interval of round(sumSpeed / (5 x speed)) steps, 1 to 5. Each step
///   fills a gauge by 100 + ExtSpeed; the unit acts when it holds 100 x interval.
/// - Skills: the unlocked slots of Character.ZhudongSkill in turn (0 = plain attack); no slots
///   (monsters, pet) = plain attack. Jianmoti and a skill whose feature the fighter has each add 10%.
/// - Hit: missed when a roll in 0..1 is above Attack.GetHit(), then dodged when a roll is below the
///   target's dodge rate (+ ExtDodge). Each of Attack.Count blows crits (x1.5) on a roll below
///   Attack.GetCrit().
/// - Damage of a blow: Damage x (1 - def / (def + 100 + 10 x attacker lv)) x (1 - ExtDismiss%),
///   at least 1; between two school characters (PvP) also x (1 + attacker pvp - target pvp),
///   0.5 to 1.5. A DamageFree buffer cancels one attack.
/// - Dot: Normal deals Damage at each of the target's next Round turns; Xuanyun stuns for Round
///   turns with Damage% chance. Buffer: self buff for SelfMagic, else a debuff on each target hit;
///   it lasts Round turns (DefaultRound when not set).
/// - Xixue heals the attacker by Attack.Hp% of the damage; Zhiliao heals Damage% of max hp;
///   Juming costs the attacker a tenth of its hp.
/// - Counter: a unit hit and still standing strikes back with FanjiChance% chance, at FanjiRate% of
///   a plain attack, through BattleField's Fanji; a counter is not countered.
/// </summary>
public class BattleUnit : MonoBehaviour
{
	public enum UnitState { Normal, EmptyUnit, Dead }

	/// <summary>Percent chance to counter when hit.</summary>
	public static int FanjiChance = 10;
	public const int FanjiRate = 60;
	public const int DefaultRound = 2;
	const int FanjiSkillID = 500;
	const int MaxInterval = 5;
	const float CritFactor = 1.5f;

	/// <summary>
	/// The unit that made each Attack, for the drain heal and the PvP rates.
	/// </summary>
	static readonly ConditionalWeakTable<Attack, BattleUnit> Owners = new ConditionalWeakTable<Attack, BattleUnit>();

	class Effect
	{
		public string Name;
		public Dot Dot;
		public Buffer Buffer;
		public int Left;
	}

	private Character _c;
	private List<Effect> _effects = new List<Effect>();
	private string _logName;
	private int _hp;
	private int _maxHp;
	private int _lv;
	private int _interval = 1;
	private int _gauge;
	private int _slot;
	private float _crit;
	private float _dodge;
	private float _hit;
	private float _pvp;
	private bool _hero;

	public UnitState State { get; set; }

	public string Name { get { return _c == null ? string.Empty : _c.Name; } }

	public string LogName
	{
		get { return string.IsNullOrEmpty(_logName) ? Name : _logName; }
		set { _logName = value; }
	}

	public string Lv { get { return _lv.ToString(); } }

	public string Hp { get { return _hp.ToString(); } }

	public string MaxHp { get { return _maxHp.ToString(); } }

	public string Speed { get { return _c == null ? "0" : _c.Speed; } }

	#region rates
	public static float GetCritRate(int skill, int lv)
	{
		return 0.05f + 0.25f * Share(skill, lv);
	}

	public static float GetDodgeRate(int skill, int lv)
	{
		return 0.02f + 0.18f * Share(skill, lv);
	}

	public static float GetPvpRate(int stamina, int lv)
	{
		return 0.3f * Share(stamina, lv);
	}

	/// <summary>
	/// points / (points + 100 x (lv + 1)): 0 without points, 0.5 at 100 points per level, below 1.
	/// </summary>
	static float Share(int points, int lv)
	{
		if (points <= 0)
			return 0f;
		return points / (points + 100f * (System.Math.Max(lv, 0) + 1));
	}
	#endregion

	#region BattleField
	public void Reset(Character character)
	{
		_c = character;
		_lv = StringUtils.GetIntValue(character.Lv);
		_hp = StringUtils.GetIntValue(character.Hp);
		_maxHp = System.Math.Max(_hp, StringUtils.GetIntValue(character.Maxhp));
		_crit = character.GetCritRate();
		_dodge = character.GetDodgeRate();
		_hit = character.GetHitRate();
		_pvp = character.GetPvpRate();
		_hero = character.School >= 1 && character.School <= 3;
		_effects.Clear();
		_logName = null;
		_interval = 1;
		_gauge = 0;
		_slot = 0;
		State = _hp > 0 ? UnitState.Normal : UnitState.Dead;

		transform.Find("Name").GetComponent<UILabel>().text = Name;
		transform.Find("Lv").GetComponent<UILabel>().text = "Lv." + _lv;
		transform.Find("Avator").GetComponent<UI2DSprite>().sprite2D = SpriteUtil.GetSprite("avator/" + character.AvatorID);
		ShowHp();
	}

	public void FloppyAvator(bool flip)
	{
		transform.Find("Avator").localScale = new Vector3(flip ? -1f : 1f, 1f, 1f);
	}

	public void SetupTurn(int sumSpeed)
	{
		int speed = StringUtils.GetIntValue(Speed);
		_interval = speed <= 0 ? MaxInterval : Mathf.Clamp(Mathf.RoundToInt(sumSpeed / (5f * speed)), 1, MaxInterval);
		_gauge = 0;
	}

	public bool IsAttackAble(int step)
	{
		if (State != UnitState.Normal)
			return false;
		int full = 100 * _interval;
		_gauge += System.Math.Max(0, 100 + Ext(b => b.ExtSpeed));
		if (_gauge < full)
			return false;
		_gauge = System.Math.Min(_gauge - full, full);
		return true;
	}

	/// <summary>
	/// The unit's turn: dots tick first (a stun or death ends the turn with null), then the next
	/// skill is built. Self magic and heals act here and hit nobody (Target 0).
	/// </summary>
	public Attack MakeAttack()
	{
		if (State != UnitState.Normal)
			return null;
		bool stunned = TickDots();
		if (State != UnitState.Normal)
			return null;
		if (stunned)
		{
			Log(LogName + "处于眩晕中，无法行动");
			TickBuffers();
			return null;
		}
		Attack att = BuildAttack(NextSkill());
		TickBuffers();
		switch (att.Type)
		{
			case Attack.AttackType.SelfMagic:
				att.Target = 0;
				if (att.Buffer != null)
				{
					int n = AddEffect(att.SkillName, null, att.Buffer);
					Log(LogName + "施展" + att.SkillName + "，效果持续" + n + "回合");
				}
				break;
			case Attack.AttackType.Zhiliao:
				att.Target = 0;
				Log(LogName + "施展" + att.SkillName + "，恢复[00AA00]" + Heal(_maxHp * att.Damage / 100) + "[-]点气血");
				break;
			case Attack.AttackType.Juming:
				int cost = _hp / 10;
				_hp -= cost;
				ShowHp();
				Log(LogName + "耗费[FF0000]" + cost + "[-]点气血，施展" + att.SkillName);
				break;
		}
		return att;
	}

	public void TakeAttack(Attack attack)
	{
		if (State != UnitState.Normal)
			return;
		BattleUnit from;
		Owners.TryGetValue(attack, out from);
		string head = attack.From + "的" + attack.SkillName;
		if (UnityEngine.Random.Range(0f, 1f) > attack.GetHit())
		{
			Log(head + "没有命中" + LogName);
			return;
		}
		if (UnityEngine.Random.Range(0f, 1f) < _dodge + Ext(b => b.ExtDodge) / 100f)
		{
			Log(LogName + "闪避了" + head);
			return;
		}
		if (attack.Damage > 0)
			Hurt(attack, from, head);
		if (State == UnitState.Normal && attack.Dot != null && attack.Dot.Round > 0)
			TakeDot(attack.Dot);
		if (State == UnitState.Normal && attack.Buffer != null)
		{
			int n = AddEffect(attack.SkillName, null, attack.Buffer);
			Log(LogName + "受到" + attack.SkillName + "的影响，持续" + n + "回合");
		}
		if (State == UnitState.Normal && attack.SkillID != FanjiSkillID && !IsStunned()
			&& UnityEngine.Random.Range(0, 100) < FanjiChance)
		{
			Attack fanji = Attack.MakeFanjiAttack(BuildAttack(0), FanjiRate);
			Log(LogName + "奋起反击！");
			SendMessageUpwards("Fanji", new Fanji { Attack = fanji, Target = !name.StartsWith("enemy") }, SendMessageOptions.DontRequireReceiver);
		}
	}
	#endregion

	#region rules
	Attack BuildAttack(int skillID)
	{
		Attack att = new Attack();
		att.From = LogName;
		att.Lv = _lv;
		att.Hp = _hp;
		att.Atk = Buffed(_c.Atk, Ext(b => b.ExtAtk));
		att.Speed = Buffed(_c.Speed, Ext(b => b.ExtSpeed));
		att.Skill = Buffed(_c.Skill, Ext(b => b.ExtSkill));
		att.Stamina = Buffed(_c.Stamina, Ext(b => b.ExtStamina));
		att.MinDex = Buffed(_c.MinDex, Ext(b => b.ExtAtk + b.ExtMinDex));
		att.MaxDex = Buffed(_c.MaxDex, Ext(b => b.ExtAtk + b.ExtMaxDex));
		att.Crt = Mathf.RoundToInt(_crit * 10000f) + 100 * Ext(b => b.ExtCrt);
		att.Hit = Mathf.RoundToInt(_hit * 10000f) + 100 * Ext(b => b.ExtHit);

		Skill sk = skillID > 0 ? SkillDao.GetSkill(skillID) : null;
		if (sk == null)
			skillID = 0;
		Attack.MakeAttactWithSkill(att, skillID);
		att.SkillID = skillID;

		if (att.Type != Attack.AttackType.Zhiliao)
		{
			float bonus = 1f;
			if (_c.Features.Contains(Skill.Feature.Jianmoti))
				bonus += 0.1f;
			if (sk != null && sk.feature != 0 && _c.Features.Contains(sk.feature))
				bonus += 0.1f;
			att.Damage = Mathf.RoundToInt(att.Damage * bonus);
		}
		Owners.Add(att, this);
		return att;
	}

	int NextSkill()
	{
		int[] slots = _c.ZhudongSkill;
		if (slots == null)
			return 0;
		for (int i = 0; i < slots.Length; i++)
		{
			int at = (_slot + i) % slots.Length;
			if (slots[at] >= 0)
			{
				_slot = at + 1;
				return slots[at];
			}
		}
		return 0;
	}

	void Hurt(Attack attack, BattleUnit from, string head)
	{
		Effect free = _effects.Find(e => e.Buffer != null && e.Buffer.BuffFeature == Skill.Feature.DamageFree);
		if (free != null)
		{
			_effects.Remove(free);
			Log(LogName + "的" + free.Name + "化解了" + head);
			return;
		}
		int def = Buffed(_c.Def, Ext(b => b.ExtDef));
		float rate = 1f - System.Math.Max(0, def) / (System.Math.Max(0, def) + 100f + 10f * attack.Lv);
		rate *= 1f - System.Math.Min(80, System.Math.Max(-100, Ext(b => b.ExtDismiss))) / 100f;
		if (from != null && from._hero && _hero)
			rate *= System.Math.Min(1.5f, System.Math.Max(0.5f, 1f + from._pvp - _pvp));

		int count = System.Math.Max(1, attack.Count);
		int total = 0;
		int crits = 0;
		for (int i = 0; i < count; i++)
		{
			float blow = attack.Damage * rate;
			if (UnityEngine.Random.Range(0f, 1f) < attack.GetCrit())
			{
				blow *= CritFactor;
				crits++;
			}
			total += System.Math.Max(1, Mathf.RoundToInt(blow));
		}
		_hp -= total;
		string line = head + (count > 1 ? "连击" + count + "次，" : "") + "对" + LogName + "造成[FF0000]" + total + "[-]点伤害";
		if (crits > 0)
			line += crits > 1 ? "（暴击" + crits + "次）" : "（暴击）";
		Log(line);
		if (attack.Type == Attack.AttackType.Xixue && from != null && from.State == UnitState.Normal)
		{
			int drained = from.Heal(total * attack.Hp / 100);
			if (drained > 0)
				Log(attack.From + "吸取了[00AA00]" + drained + "[-]点气血");
		}
		CheckDeath();
	}

	void TakeDot(Dot dot)
	{
		if (dot.Type == Dot.DotType.Xuanyun)
		{
			if (!IsStunned() && UnityEngine.Random.Range(0, 100) < dot.Damage)
			{
				AddEffect(dot.SkillName, dot, null);
				Log(LogName + "被" + dot.SkillName + "击晕，" + dot.Round + "回合无法行动");
			}
		}
		else if (dot.Damage > 0)
		{
			AddEffect(dot.SkillName, dot, null);
			Log(LogName + "中了" + dot.SkillName + "，" + dot.Round + "回合内每回合损失[FF0000]" + dot.Damage + "[-]点气血");
		}
	}

	/// <summary>
	/// Counts the dots down at the start of the unit's turn; true when a stun holds it.
	/// </summary>
	bool TickDots()
	{
		bool stunned = false;
		foreach (Effect e in _effects.ToArray())
		{
			if (e.Dot == null)
				continue;
			if (e.Dot.Type == Dot.DotType.Xuanyun)
			{
				stunned = true;
			}
			else
			{
				_hp -= e.Dot.Damage;
				Log(LogName + "受到" + e.Name + "的持续伤害[FF0000]" + e.Dot.Damage + "[-]点");
			}
			if (--e.Left <= 0)
				_effects.Remove(e);
		}
		CheckDeath();
		return stunned;
	}

	/// <summary>
	/// Counts the buffers down after the unit's turn; a buffer ends after Round turns.
	/// </summary>
	void TickBuffers()
	{
		foreach (Effect e in _effects.ToArray())
		{
			if (e.Buffer != null && --e.Left <= 0)
			{
				_effects.Remove(e);
				Log(LogName + "身上" + e.Name + "的效果消失了");
			}
		}
	}

	int AddEffect(string skillName, Dot dot, Buffer buffer)
	{
		int round = dot != null ? dot.Round : buffer.Round;
		if (round <= 0)
			round = DefaultRound;
		_effects.Add(new Effect { Name = skillName, Dot = dot, Buffer = buffer, Left = round });
		return round;
	}

	bool IsStunned()
	{
		return _effects.Exists(e => e.Dot != null && e.Dot.Type == Dot.DotType.Xuanyun);
	}

	int Ext(System.Func<Buffer, int> value)
	{
		int sum = 0;
		foreach (Effect e in _effects)
		{
			if (e.Buffer != null)
				sum += value(e.Buffer);
		}
		return sum;
	}

	static int Buffed(string stat, int percent)
	{
		return Mathf.RoundToInt(StringUtils.GetIntValue(stat) * (100 + percent) / 100f);
	}

	int Heal(int amount)
	{
		amount = System.Math.Max(0, System.Math.Min(amount, _maxHp - _hp));
		_hp += amount;
		ShowHp();
		return amount;
	}

	void CheckDeath()
	{
		if (_hp <= 0 && State == UnitState.Normal)
		{
			_hp = 0;
			State = UnitState.Dead;
			_effects.Clear();
			Log(LogName + "倒下了");
		}
		ShowHp();
	}
	#endregion

	void ShowHp()
	{
		transform.Find("Hp").GetComponent<UILabel>().text = _hp + "/" + _maxHp;
	}

	void Log(string line)
	{
		SendMessageUpwards("AddBattleLog", "[000000]" + line + "[-]", SendMessageOptions.DontRequireReceiver);
	}
}
