/*
 * Holds one buff's stat increases as plain integer fields, plus a Skill.Feature and a round count,
 * each read and written through a matching public property. The class does no arithmetic; it only
 * stores what callers set.
 */
using UnityEngine;

public class Buffer {
//Buffer(増減) : 増加値
	private int extAtk;
	private int extSpeed;
	private int extSkill;
	private int extDef;
	private int extCrt;
	private int extHit;
	private int extDodge;
	/// <summary>
	/// Min and max are stored separately and never checked against each other, so a min above the
	/// max, or negative amounts, are kept as given.
	/// </summary>
	private int extMinDex;
	private int extMaxDex;
	private int extMaxHp;
	private int extStamina;
	private int extDismiss;
	private Skill.Feature buffFeature;
	private int round;
//ゲッターsゲッター
	public int ExtStamina{
		get{return extStamina;}set{extStamina = value;}}
	public int ExtHit{
		get{return extHit;}set{extHit = value;}}
	public int ExtAtk{
		get{return extAtk;}set{extAtk = value;}}
	public int ExtSpeed{
		get{return extSpeed;}set{extSpeed = value;}}
	public int ExtSkill{
		get{return extSkill;}set{extSkill = value;}}
	public int ExtDef{
		get{return extDef;}set{extDef = value;}}
	public int ExtCrt{
		get{return extCrt;}set{extCrt = value;}}
	public int ExtMinDex{
		get{return extMinDex;}set{extMinDex = value;}}
	public int ExtMaxDex{
		get{return extMaxDex;}set{extMaxDex = value;}}
	public int ExtMaxHp{
		get{return extMaxHp;}set{extMaxHp = value;}}
	public int ExtDodge{
		get{return extDodge;}set{extDodge = value;}}
	public int ExtDismiss{
		get{return extDismiss;}set{extDismiss = value;}}
	public Skill.Feature BuffFeature{
		get{return buffFeature;}set{buffFeature = value;}}
	/// <summary>
	/// Only the setter changes Round; nothing in this class counts it down.
	/// </summary>
	public int Round{
		get{return round;}set{round = value;}}
}
