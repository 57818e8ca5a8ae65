/*
 * Builds one piece of equipment's stats from its template plus a few per-item values. An item
 * travels as the short comma-joined code from ToCode; RecoverFromCode parses it, and MakeUp then
 * reloads name, class, position, level, material, icon, suit and comment from GearDao by GearID.
 * MakeUp also recomputes attack, speed, skill, HP, defence, stamina and dex. Those stats start
 * from GetGearPower (level plus class bonus), are scaled by the enhance level and by per-stat
 * rates taken from Type, Type2, position and material, and may get a jewel bonus. GetBaseVersion
 * and the screen-name helpers read the same fields.
 */
using System;
using System.Security;
public class Gear{
	/// <summary>
	/// Indexes into the rates array built in MakeUp; each slot holds the fraction of gear power
	/// given to one stat.
	/// </summary>
	private const int RateAtk = 0;
	private const int RateSpeed = 1;
	private const int RateSkill = 2;
	private const int RateHp = 3;
	private const int RateDef = 4;
	private const int RateMinDex = 5;
	private const int RateMaxDex = 6;
	
	private int guid;
	public int Limit {	get {return limit;}	set {limit = value;}}
	private string enhance;
	private string icon;
	private GameUtils.Material material;
	private int gearID;
	private string gearName;
	private int gearlv;
	private GameUtils.GearPostion postion;
	private int type;
	private int type2;
	private GameUtils.GearClass gearClass;
	private int limit;
	private int minDex;
	private int maxDex;
	private int hp;
	private int atk;
	private int speed;
	private int skill;
	private int def;
	private int crit;
	private int dodge;
	private int hit;
	private int pvp;
	private int stamina;
	private int suit;
	private string comment;
	private int jewellery;
	
	public Gear(){
	}
	
	/// <summary>
	/// Passes this item's material to the static lookup below.
	/// </summary>
	public string GetMaterialScreemName(){
		return GetMaterialScreemName( material);
	}
	
	/// <summary>
	/// Maps each listed material to a fixed display label; Qita and any unlisted value give an
	/// empty string.
	/// </summary>
	public static string GetMaterialScreemName(GameUtils.Material m){
		switch(m){
		case GameUtils.Material.Bujia:return ("布甲");
		case GameUtils.Material.Kaijia:return ("铠甲");
		case GameUtils.Material.Pijia:return ("皮甲");
		case GameUtils.Material.Qita:return (string.Empty);
		case GameUtils.Material.Fabao :return ("法宝");
		case GameUtils.Material.Xiancao:return ("仙草");
		case GameUtils.Material.Danyao:return ("丹药");
		case GameUtils.Material.Baoshi:return ("仙石");
		default:return (string.Empty);
		}
	}
	
	
	public string GetPostionScreemName(){
		return GetPostionScreemName( postion);
	}
	
	/// <summary>
	/// Maps each listed position to a fixed display label; any other value gives an empty string.
	/// </summary>
	public static string GetPostionScreemName(GameUtils.GearPostion postion){
		switch(postion){
		case GameUtils.GearPostion.Dunpai:return ("盾牌");
		case GameUtils.GearPostion.Jianbang :return ("挂件");
		case GameUtils.GearPostion.Jiezhi :return ("戒指");
		case GameUtils.GearPostion.Kuzi :return ("下装");
		case GameUtils.GearPostion.Shou :return ("护腕");
		case GameUtils.GearPostion.Shouwan :return ("手腕");
		case GameUtils.GearPostion.Tou :return ("头盔");
		case GameUtils.GearPostion.Wuqi :return ("武器");
		case GameUtils.GearPostion.Xiangliang :return ("配饰");
		case GameUtils.GearPostion.Xiezi :return ("鞋子");
		case GameUtils.GearPostion.Xiong :return ("上衣");
		case GameUtils.GearPostion.Yaodai :return ("腰带");
		case GameUtils.GearPostion.Fabao :return ("法宝");
		default:return (string.Empty);
		}
	}
	
	/// <summary>
	/// The enhance level is held as text; ToCode and MakeUp turn it into a number through
	/// StringUtils.GetIntValue.
	/// </summary>
	public string Enhance{
		
		get {
			return this.enhance;
		}
		
		set {
			this.enhance = value;
		}
	}
	
	public int GearID{
		
		get {
			return this.gearID;
		}
		
		set {
			this.gearID = value;
		}
	}
	
	public string GearName{
		
		get {
			return this.gearName;
		}
		
		set {
			this.gearName = value;
		}
	}
	
	public int Gearlv{
		
		get {
			return this.gearlv;
		}
		
		set {
			this.gearlv = value;
		}
	}
	
	public GameUtils.GearClass GearClass{
		
		get {
			return this.gearClass;
		}
		
		set {
			this.gearClass = value;
		}
	}
	
	public GameUtils.GearPostion Postion{
		
		get {
			return this.postion;
		}
		
		set {
			this.postion = value;
		}
	}
	
	public int Type{
		
		get {
			return this.type;
		}
		
		set {
			this.type = value;
		}
	}
	
	public int MinDex{
		
		get {
			return this.minDex;
		}
		
		set {
			this.minDex = value;
		}
	}
	
	public int MaxDex{
		
		get {
			return this.maxDex;
		}
		
		set {
			this.maxDex = value;
		}
	}
	
	public int Hp{
		
		get {
			return this.hp;
		}
		
		set {
			this.hp = value;
		}
	}
	
	public int Atk{
		
		get {
			return this.atk;
		}
		
		set {
			this.atk = value;
		}
	}
	
	public int Speed{
		
		get {
			return this.speed;
		}
		
		set {
			this.speed = value;
		}
	}
	
	public int Skill{
		
		get {
			return this.skill;
		}
		
		set {
			this.skill = value;
		}
	}
	
	public int Def{
		
		get {
			return this.def;
		}
		
		set {
			this.def = value;
		}
	}
	
	public int Crit{
		
		get {
			return this.crit;
		}
		
		set {
			this.crit = value;
		}
	}
	
	public int Dodge{
		
		get {
			return this.dodge;
		}
		
		set {
			this.dodge = value;
		}
	}
	
	public int Hit{
		
		get {
			return this.hit;
		}
		
		set {
			this.hit = value;
		}
	}
	
	public GameUtils.Material Material{
		
		get {
			return this.material;
		}
		
		set {
			this.material = value;
		}
	}
	
	public int Guid{
		
		get {
			return this.guid;
		}
		
		set {
			this.guid = value;
		}
	}
	
	public string Icon{
		
		get {
			return this.icon;
		}
		
		set {
			this.icon = value;
		}
	}
	
	public int Type2{
		
		get {
			return this.type2;
		}
		
		set {
			this.type2 = value;
		}
	}
	
	public int Pvp{
		
		get {
			return this.pvp;
		}
		
		set {
			this.pvp = value;
		}
	}
	
	public int Stamina{
		
		get {
			return this.stamina;
		}
		
		set {
			this.stamina = value;
		}
	}
	
	public int Jewellery{
		
		get {
			return this.jewellery;
		}
		
		set {
			this.jewellery = value;
		}
	}
	
	public string Comment{
		
		get {
			return this.comment;
		}
		
		set {
			this.comment = value;
		}
	}
	public int Suit {	get {return suit;}	set {suit = value;}}
	/// <summary>
	/// Writes only the per-item values, in the fixed order guid, gearID, type, type2, enhance,
	/// jewellery; MakeUp rebuilds everything else from the template on recovery.
	/// </summary>
	public string ToCode(){
		return guid+","+gearID+","+type+","+type2+","+StringUtils.GetIntValue(Enhance)+","+jewellery;
	}
	
	/// <summary>
	/// Reads values by position in the order ToCode writes them. Values past the sixth are ignored,
	/// and with fewer than six the missing fields keep their defaults (0, or null for Enhance).
	/// </summary>
	public static Gear RecoverFromCode(string gearCode){
		int[] g = StringUtils.StringToIntArray(gearCode);
		Gear ga = new Gear();
		for(int i =0;i<g.Length;i++){
			switch(i){
			case 0:
				ga.Guid = g[i];
				break;
			case 1:
				ga.GearID = g[i];
				break;
			case 2:
				ga.Type = g[i];
				break;
			case 3:
				ga.Type2 = g[i];
				break;
			case 4:
				ga.Enhance = g[i].ToString();
				break;
			case 5:
				ga.Jewellery = g[5];
				break;
			default:break;
			}
		}
		// Needed because the code carries no name, template fields or stats.
		ga.MakeUp();
		return ga;
	}
	
	/// <summary>
	/// Copies the identity fields but resets Enhance to "0" and leaves jewellery at 0, so MakeUp
	/// yields the unenhanced stats with no jewel bonus.
	/// </summary>
	public Gear GetBaseVersion(){
		Gear g = new Gear();
		g.GearName = gearName;
		g.GearClass = gearClass;
		g.Postion = postion;
		g.Gearlv = gearlv;
		g.Limit = limit;
		g.Material = material;
		g.Icon = icon;
		g.Comment = comment;
		g.Type = type;
		g.Type2 = type2;
		g.Enhance = "0";
		g.GearID = gearID;
		g.Guid = guid;
		g.MakeUp();
		return g;
	}
	
	/// <summary>
	/// Must run after GearID, Type, Type2, Enhance and jewellery are set, since all output depends
	/// on them. GearName is reset from the template first, so running it again does not stack
	/// prefixes.
	/// </summary>
	public void MakeUp(){
		GearTemplate t = GearDao.GetGearTemplateByID( GearID);
		GearName = t.name;
		GearClass = (GameUtils.GearClass)t.classLevel;
		Postion = (GameUtils.GearPostion)t.postion;
		Gearlv = t.lv;
		Limit = t.limit;
		Material = (GameUtils.Material)t.material;
		Icon = t.icon.ToString();
		Suit = t.suit;
		Comment = t.comment;
		
		// Read after GearClass and Gearlv come from the template, so power reflects the template
		// values.
		float power = GetGearPower();
		
		float[] rates = new float[7];
		// Types 1-5 feed attack, 6-10 speed and 11-15 skill, each step adding 0.15 from 0.3 up to
		// 0.9; any other value adds nothing.
		switch(Type){
		case 1: rates[RateAtk] = 0.3f;break;
		case 2: rates[RateAtk] = 0.45f;break;
		case 3: rates[RateAtk] = 0.6f;break;
		case 4: rates[RateAtk] = 0.75f;break;
		case 5: rates[RateAtk] = 0.9f;break;
		case 6: rates[RateSpeed] = 0.3f;break;
		case 7: rates[RateSpeed] = 0.45f;break;
		case 8: rates[RateSpeed] = 0.6f;break;
		case 9: rates[RateSpeed] = 0.75f;break;
		case 10:rates[RateSpeed] = 0.9f;break;
		case 11:rates[RateSkill] = 0.3f;break;
		case 12:rates[RateSkill] = 0.45f;break;
		case 13:rates[RateSkill] = 0.6f;break;
		case 14:rates[RateSkill] = 0.75f;break;
		case 15:rates[RateSkill] = 0.9f;break;
		default:break;
		}
		// Type2 adds on top of Type, so two attack types sum: Type 3 with Type2 5 gives an attack
		// rate of 0.6 + 0.9 = 1.5.
		switch(Type2){
		case 1: rates[RateAtk] += 0.3f;break;
		case 2: rates[RateAtk] += 0.45f;break;
		case 3: rates[RateAtk] += 0.6f;break;
		case 4: rates[RateAtk] += 0.75f;break;
		case 5: rates[RateAtk] += 0.9f;break;
		case 6: rates[RateSpeed] += 0.3f;break;
		case 7: rates[RateSpeed] += 0.45f;break;
		case 8: rates[RateSpeed] += 0.6f;break;
		case 9: rates[RateSpeed] += 0.75f;break;
		case 10:rates[RateSpeed] += 0.9f;break;
		case 11:rates[RateSkill] += 0.3f;break;
		case 12:rates[RateSkill] += 0.45f;break;
		case 13:rates[RateSkill] += 0.6f;break;
		case 14:rates[RateSkill] += 0.75f;break;
		case 15:rates[RateSkill] += 0.9f;break;
		default:break;
		}
		
		rates[RateMinDex] = 0;
		rates[RateMaxDex] = 0f;
		// Positions numbered below 9 take HP and defence rates from the GameUtils tables indexed
		// by position; all others keep 0.
		if((int)Postion < 9){
			rates[RateHp] = GameUtils.getInstance().GearHpRates[(int)Postion];
			rates[RateDef] = GameUtils.getInstance().GearDefRates[(int)Postion];
		}
		// Material scales the rates already set, so a rate still at 0 stays 0. Kaijia raises
		// attack, HP and defence by 1.2; Pijia raises speed and skill; Bujia raises speed and
		// attack by 1.2 and trims HP and defence to 0.95.
		switch(Material){
		case GameUtils.Material.Kaijia:
			rates[RateAtk] *= 1.2f;
			rates[RateHp] *= 1.2f;
			rates[RateDef] *= 1.2f;
			break;
		case GameUtils.Material.Pijia:
			rates[RateSpeed] *= 1.2f;
			rates[RateSkill] *= 1.2f;
			break;
		case GameUtils.Material.Bujia:
			rates[RateDef] *= 0.95f;
			rates[RateHp] *= 0.95f;
			rates[RateSpeed] *= 1.2f;
			rates[RateAtk] *= 1.2f;
			break;
		default:break;
		}
		// Only Wuqi, Jiezhi and Xiangliang get min/max dex; Jiezhi and Xiangliang also add their
		// position's HP rate on top of any rate set above.
		if(Postion == GameUtils.GearPostion.Wuqi){
			rates[RateMinDex] += 0.3f;
			rates[RateMaxDex] += 0.5f;
		}else if(Postion == GameUtils.GearPostion.Jiezhi || Postion == GameUtils.GearPostion.Xiangliang){
			rates[RateMinDex] += 0.1f;
			rates[RateMaxDex] += 0.1666f;
			rates[RateHp] += GameUtils.getInstance().GearHpRates[(int)Postion];
		}
		
		// Prefixes depend on power and the type value. The Type2 prefix is skipped when the name
		// already starts with it, which avoids a doubled prefix when both types give the same one.
		if(GearClass != GameUtils.GearClass.Chen && Material != GameUtils.Material.Baoshi){
			if(type > 0){
				GearName = GameUtils.GetGearPrefixName(GetGearPower(),type) + GearName;
			}
			if(type2 > 0){
				string gearPrefixName = GameUtils.GetGearPrefixName(GetGearPower(),type2);
				if(!GearName.StartsWith(gearPrefixName)){
				GearName = gearPrefixName + GearName;
				}
			}
		}
		// Enhance is capped at 16 to keep the EnchanceRate index in range. Example: level 20 Lan
		// gear has power 65; if EnchanceRate holds 4 at that level, power becomes 65 x 1.1 = 71.5.
		// With Type 3 and Kaijia the attack rate is 0.6 x 1.2 = 0.72, so Atk = round(51.48) = 51.
		int enhance = StringUtils.GetIntValue(Enhance);
		enhance = enhance > 16?16:enhance;
		power = power * (1+GameUtils.getInstance().EnchanceRate[enhance]*0.025f);
		// Math.Round with no mode rounds halves to the nearest even integer, so 42.5 gives 42.
		Atk = (int)Math.Round(power * rates[RateAtk]);
		Speed = (int) Math.Round(power * rates[RateSpeed]);
		Skill = (int) Math.Round(power * rates[RateSkill]);
		Hp = (int) Math.Round(power * rates[RateHp]);
		Def = (int) Math.Round(power * rates[RateDef]);
		
		// Reset before the jewel bonus, which may add to it.
		Stamina = 0;
		
		MinDex = (int) Math.Round(power * rates[RateMinDex]);
		MaxDex = (int) Math.Round(power * rates[RateMaxDex]);
		// A jewel id above 29999 looks up its own template. Its type picks the stat (1 attack, 2
		// speed, 3 defence, 4 skill, 5 stamina), and ext is added to the value just computed. Any
		// other type, or a missing template, adds nothing.
		if(jewellery > 29999){
			GearTemplate jg = GearDao.GetGearTemplateByID(jewellery);
			if(jg != null){
				switch(jg.type){
				case 1:atk += jg.ext;break;
				case 2:speed += jg.ext;break;
				case 3:def += jg.ext;break;
				case 4:skill += jg.ext;break;
				case 5:stamina += jg.ext;break;
				}
			}
			
			}
	}
	
	/// <summary>
	/// Example: a level 30 Zi item gives 30 + 80 = 110; a class not listed adds nothing.
	/// </summary>
	public int GetGearPower(){
		int p = Gearlv;
		switch(gearClass){
			case GameUtils.GearClass.Bai:p += 10;break;
			case GameUtils.GearClass.Lv:p += 25;break;
			case GameUtils.GearClass.Lan:p += 45;break;
			case GameUtils.GearClass.Zi:p += 80;break;
			case GameUtils.GearClass.Chen:p += 110;break;
			default:break;
		}
		return p;
	}
	
	/// <summary>
	/// Grows with the square of the class number: class number 2 at level 10 gives 3 x 3 x 10 + 40
	/// = 130.
	/// </summary>
	public int Value(){
		return ((int)GearClass + 1 )*((int)GearClass +1)* Gearlv +40;
	}
}
