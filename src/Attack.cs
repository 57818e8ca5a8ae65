/*
 * Builds the attack record that combat works with. A caller fills an Attack with the attacker's
 * stats, then one of the static factories rewrites its damage, target, hit count, type and
 * attached Dot or Buffer in place and returns that same object. MakeAttactWithSkill rolls a base
 * damage from the MinDex/MaxDex range, then scales it or replaces it with an effect according to
 * the skill's id. MakeFanjiAttack turns an existing attack into a single-hit, percentage-scaled
 * strike. Crit and hit are stored as integers over 10000.
 */
using UnityEngine;

public class Attack {
	
	public enum AttackType{
		Normal = 0,
		SelfMagic = 1,
		Xixue = 2,
		Zhiliao = 3,
		Juming = 4
	}
	

	private int turn;
	private int skillID;
	private int minDex;
	private int maxDex;
	private int hp;
	private int atk;
	private int skill;
	private int speed;
	private int stamina;
	private string from;
	private string skillName;
	private int crt;
	private int hit;
	private int lv;
	private int dodge;
	private int dismiss;
	private int damage;
	private int target;
	private int count;
	private Dot dot;
	private Buffer buffer;
	private AttackType type;
	private int fxID;
	
	public Attack(){}
	
	/// <summary>
	/// Mutates and returns the passed attack rather than a copy, so the caller's object changes
	/// too. Any Dot or Buffer is cleared, while Type and FxID are kept as they were.
	/// </summary>
	public static Attack MakeFanjiAttack(Attack att,int rate){
		att.skillID = 500;
		att.skillName = "反击";
		att.Target = 1;
		att.Count=1;
		// Integer math truncates: with Damage 85 and rate 50, the result is 4250/100 = 42.
		att.Damage=rate*att.Damage/100;
		att.Dot=null;
		att.Buffer=null;
		return att;
	}
	
	/// <summary>
	/// Always resets Type, Target and Count before the switch. Dot, Buffer and Hp are only assigned
	/// by the cases that set them, so other cases keep whatever the object already held.
	/// </summary>
	public static Attack MakeAttactWithSkill(Attack att,int skillID){		
		Skill sk; 
		if(skillID>0){
			sk = SkillDao.LoadSkill(skillID);
			sk.name = "[CC0000]"+sk.name+"[-]";
		}
		else{
			sk = new Skill();
			sk.name = "普通攻击";
			sk.fxid = 9999;
		}
		// The base roll must come first, because every GetDamage call in the switch scales this
		// stored value.
		att.Damage = att.GetAverageDamage();
		att.Type = AttackType.Normal;
		att.Target=1;
		att.Count=1;
				
		att.SkillName=sk.name;
		att.FxID=sk.fxid;
		// The switch uses the id of the loaded skill, not the skillID argument. The default branch
		// logs the argument.
		switch(sk.id){
			
		case 0:
			break;
		case 2:
			att.Type=AttackType.SelfMagic;
			Buffer b2 = new Buffer();
			b2.ExtDismiss=30;
			b2.Round=3;
			att.Buffer=b2;
			break;
		case 1:
			att.Damage = att.GetDamage(1.5f);
			break;
		case 3:
			att.target=3;
			att.Damage=0;
			Buffer b3 = new Buffer();
			b3.ExtMinDex=-30;
			b3.ExtMaxDex=-30;
			b3.Round=3;
			att.Buffer=b3;
			break;
		case 4:
			att.Target=2;
			att.Damage=att.GetDamage(1.3f);
			break;
			
		case 5:
			att.Target=2;
			att.Damage=att.GetDamage(1f);
			att.Dot = Dot.MakeDot(Dot.DotType.Xuanyun,50,3,sk.name);
			break;
			
		case 6:
			// With a base Damage of 100 and Atk 40, this gives 80 + 20 = 100.
			att.Damage=att.GetDamage(0.8f)+Mathf.RoundToInt(0.5f*att.Atk);
			break;
		case 7:
			att.Type=AttackType.SelfMagic;
			Buffer b7 = new Buffer();
			b7.BuffFeature=global::Skill.Feature.DamageFree;
			att.Buffer=b7;
			break;
			
		case 8:
			att.Damage=att.GetDamage(1.7f);
			// The Dot amount is read after Damage was scaled. With a base of 100, Damage becomes
			// 170 and the Dot becomes 34.
			att.Dot=Dot.MakeDot(Dot.DotType.Normal,Mathf.RoundToInt(0.2f*att.Damage),2,sk.name);
			break;
		case 9:
			att.Type=AttackType.SelfMagic;
			Buffer b9 = new Buffer();
			b9.ExtSpeed=20;
			b9.ExtAtk=20;
			b9.Round=3;
			att.buffer=b9;
			break;
		case 10:
			att.Target=3;
			att.Damage=att.GetDamage(2f);
			break;
			
		case 15:
			att.Target=3;
			att.Damage=att.GetDamage(1.5f);
			break;
			
		case 16:	//zhiliao
			att.Type=AttackType.Zhiliao;
			att.Damage=20;
			att.Dot=new Dot();
			break;
		case 17:
			att.Target=1;
			att.Damage=0;
			Buffer b17 = new Buffer();
			b17.ExtSpeed=-30;
			b17.Round=3;
			att.Buffer=b17;
			break;
		case 18:
			att.Target=1;
			att.Damage=att.GetDamage(1.8f);
			break;
		case 19:
			att.Target=2;
			att.Damage=att.GetDamage(1f);
			att.Dot = Dot.MakeDot(Dot.DotType.Xuanyun,50,3,sk.name);
			break;
		case 20:
			att.Damage=att.GetDamage(0.8f)+Mathf.RoundToInt(0.5f*att.Stamina);
			break;
		case 21:
			att.Damage=att.GetDamage(0.8f);
			att.Dot = Dot.MakeDot(Dot.DotType.Xuanyun,50,3,sk.name);
			break;
		case 22:
			att.Damage=att.GetDamage(1.4f);
			Buffer b22 = new Buffer();
			b22.ExtDismiss=-15;
			att.Buffer=b22;
			break;
			
		case 23:
			att.Type=AttackType.SelfMagic;
			Buffer b23 = new Buffer();
			b23.ExtSkill=10;
			b23.ExtSpeed=10;
			b23.ExtAtk=10;
			att.Buffer=b23;
			break;
		case 24:
			att.Damage=att.GetDamage(2.5f);
			break;
			
		case 29:
			att.Damage=att.GetDamage(1.5f);
			break;
		case 30:
			att.Damage=att.GetDamage(0f);
			Buffer b30 = new Buffer();
			b30.ExtDismiss=-30;
			att.Buffer=b30;
			break;
		case 31:
			att.Dot=Dot.MakeDot(Dot.DotType.Normal,att.GetDamage(0.2f),3,sk.name);
			Buffer b31 = new Buffer();
			b31.ExtDef=-30;
			att.Buffer=b31;
			break;
			
		case 32:
			att.Type=AttackType.Xixue;
			att.Damage=att.GetDamage(0.8f);
			att.Hp=10;
			break;
		case 33:
			att.Damage=att.GetDamage(1.5f);
			att.Dot=Dot.MakeDot(Dot.DotType.Xuanyun,100,1,sk.name);
			break;
			
		case 34:
			att.Damage=att.GetDamage(0.8f)+Mathf.RoundToInt(0.5f*att.Speed);
			break;
		case 35:
			att.Type=AttackType.SelfMagic;
			Buffer b35 = new Buffer();
			b35.ExtDodge=30;
			att.Buffer=b35;
			break;
			
		case 36:
			att.Count=5;
			att.Damage=att.GetDamage(0.9f);
			break;
			
		case 37:
			att.Type=AttackType.SelfMagic;
			Buffer b37 = new Buffer();
			b37.ExtSkill=20;
			b37.ExtAtk=20;
			att.Buffer=b37;
			break;
			
		case 38://juming
			att.Type=AttackType.Juming;
			att.Damage=att.GetDamage(3f);
			// The Dot is sized from the Hp already stored on the attack, randomised by ±10%, and
			// lasts for 1 round.
			att.Dot=Dot.MakeDot(Dot.DotType.Normal,Mathf.RoundToInt(Random.Range(0.9f,1.1f)*att.hp),1,sk.name);
			break;
		default:
			LoggerHelper.Log("Findout an undefined skill : " + skillID);
			break;
		}
		
		return att;
	}
	
	
	
	
	
	/// <summary>
	/// Multiplies the current Damage by p, so the result depends on what was assigned before the
	/// call. For example, 1.5 × 90 = 135.
	/// </summary>
	public int GetDamage(float p){
		return Mathf.RoundToInt(p*Damage);
	}
	
	public int GetAverageDamage(){
		// The integer overload of Random.Range excludes its upper bound, so the roll is in the
		// range minDex to maxDex − 1. When both bounds are equal, it returns minDex.
		int damage = Random.Range(minDex,maxDex);
		// A jitter of 0.9 to 1.1 is applied to the roll. For example, a roll of 110 × 1.05 = 115.5
		// rounds to 116.
		damage = Mathf.RoundToInt(Random.Range(0.9f,1.1f)*damage);
		return damage;
	}
	
	public int Target{
		get{ return target; }
		set{ target = value;}
	}
	
	public int Count{
		get{ return count;}
		set{count = value;}
	}
	
	public int Turn{
		get{ return turn;}
		set{ turn = value;}
	}
	
	public int Atk{
		get{ return atk;}
		set{ atk = value;}
	}
		
	public string From{
		get{ return from; }
		set{ from = value;}
	}
	
	public string SkillName{
		get{ return skillName;}
		set{ skillName = value;}
	}
	
	public int Crt{
		get{ return crt;}
		set{ crt = value;}
	}
	
	public int Hit{
		get{ return hit;}
		set{ hit = value;}
	}
	
	public int Skill{
		get{ return skill;}
		set{ skill = value;}
	}
	
	public int Damage{
		get{ return damage; }
		set{ damage = value;}
	}
	
	public int Lv{
		get{ return lv;}
		set{ lv = value;}
	}
	
	public int MinDex{
		get{ return minDex;}
		set{ minDex = value;}
	}
	
	public int MaxDex{
		get{ return maxDex;}
		set{ maxDex = value;}
	}
	
	public Dot Dot{
		get{ return dot;}
		set{ dot = value;}
	}
	
	public int Dismiss{
		get{ return dismiss;}
		set{ dismiss = value;}
	}
	
	public Buffer Buffer{
		get{ return buffer;}
		set{buffer = value;}
	}
	
	public int Speed{
		get{ return speed;}
		set{ speed = value;}
	}
	
	public int Stamina{
		get{ return stamina;}
		set{ stamina = value;}
	}
	
	public int Dodge{
		get{ return dodge;}
		set{ dodge = value;}
	}
	
	public AttackType Type{
		get{return type;}
		set{type = value;}
	}
	
	public int Hp{
		get{ return hp;}
		set{hp = value;}
	}
	
	public int SkillID{
		get{ return skillID;}
		set{skillID = value;}
	}

	public int FxID{
		get{return fxID;}
		set{ fxID = value;}
	}

	
	
	/// <summary>
	/// Crt is stored in hundredths of a percent, so a value of 2500 gives 0.25. GetHit uses the
	/// same scale.
	/// </summary>
	public float GetCrit(){
		return 1f*Crt/10000f;
	}
	public float GetHit(){
		return 1f*Hit/10000f;
	}
	
}
