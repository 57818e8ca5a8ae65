/*
 * Turns an enemy's stat ranges into a Character through Character.InitEnemy, using either the
 * maximum hp and attack or values rolled within their ranges.
 */
using System;
using System.Security;

public class StageEnemy{
	public int cid;
	public int avatorID;
	public string name;
	public int hp;
	public int maxhp;
	public int atk;
	public int maxatk;
	public int def;
	public int lv;
	public int speed;
	public int arm;
	public int stamina;
	public Character ToFixedCharacter(){
		return Character.InitEnemy(0,lv,name,avatorID,0,0,maxhp,def,maxatk,stamina,speed);
	}
	
	/// <summary>
	/// Integer Random.Range excludes its max, so hp lands in hp to maxhp-1 and attack in atk to
	/// maxatk-1.
	/// </summary>
	public Character ToCharacter(){
		return Character.InitEnemy(0,lv,name,avatorID,0,0,UnityEngine.Random.Range(hp,maxhp),def,UnityEngine.Random.Range(atk,maxatk),stamina,speed);
	}
}
